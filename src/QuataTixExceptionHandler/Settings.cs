/*
 * Process-wide mutable configuration, filled by UIException.Start and read by the mail sender and
 * controller; every value stays unset until Start runs.
 */
namespace QuataTix.ExceptionHandler
{
    public static class Settings
    {
        public static string ServerSMTP { get; set; }
        public static int PortSMTP { get; set; }
        public static string PasswordSMTP { get; set; }
        public static string UserSMTP { get; set; }
        public static string ProgrammerEmail { get; set; }
        public static string FromEmail { get; set; }
        public static string ExceptionSubject { get; set; }
    }
}
