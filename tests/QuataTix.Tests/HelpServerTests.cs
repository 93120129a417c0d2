using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using QuataTix.Help;
using Xunit;

namespace QuataTix.Tests
{
    public class HelpServerTests
    {
        /// <summary>
        /// Help is clicked again and again: the server keeps its address, and serves each
        /// language's page, shipped beside the program, on loopback, and nothing outside its folder.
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

                // Sent as it is: HttpClient would drop the "..".
                using var tcp = new TcpClient("127.0.0.1", new Uri(address).Port);
                tcp.GetStream().Write(Encoding.ASCII.GetBytes("GET /../data/InitDatabase.sql HTTP/1.1\r\n\r\n"));
                Assert.Equal("HTTP/1.1 404 Not Found", new StreamReader(tcp.GetStream()).ReadLine());
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
