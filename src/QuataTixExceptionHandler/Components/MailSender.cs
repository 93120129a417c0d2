/*
 * Sends one email synchronously over SMTP with SSL, using the host, port and credentials held in
 * Settings and a five-second timeout. The message and client are disposed on return, and any send
 * failure propagates to the caller.
 */
using System.Net;
using System.Net.Mail;


namespace QuataTix.ExceptionHandler.Components
{
    public static class MailSender
    {
        public static void SendEmail(string to, string copy, string from, string body, string subject)
        {
            using var message = new MailMessage(from, to, subject, body);
            using var mailClient = new SmtpClient
            {
                Host = Settings.ServerSMTP,
                Port = Settings.PortSMTP,
                EnableSsl = true,
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential(Settings.ProgrammerEmail, Settings.PasswordSMTP),
                Timeout = 5000
            };
            mailClient.Send(message);
        }
    }
}
