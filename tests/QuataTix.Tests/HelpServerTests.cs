using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using QuataTix.Help;
using Xunit;

namespace QuataTix.Tests
{
    public class HelpServerTests
    {
        /// <summary>
        /// Help is clicked again and again: the server keeps its address, and serves each
        /// language's page, shipped beside the program, on loopback.
        /// </summary>
        [Fact]
        public async Task Start_ServesEachLanguagesPageOnLoopback_AndStartsOnce()
        {
            var server = new HelpServer();
            server.Start();
            var address = server.Address;
            server.Start();
            try
            {
                Assert.Equal(address, server.Address);
                Assert.StartsWith("http://127.0.0.1:", address);
                using var client = new HttpClient();
                foreach (var culture in new[] { "en-US", "ru-RU", "zh-CN" })
                {
                    var response = await client.GetAsync(address + culture + "/");
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.Contains($"lang=\"{culture}\"", await response.Content.ReadAsStringAsync());
                }
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(address + "xx-XX/")).StatusCode);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
