/*
 * Sends a plain email with the given subject and body through the SMTP server named by the stored
 * NotificationSMTPServer value. The stored NotificationEmailAddress is used as both sender and
 * recipient. Both values are read again on every call. Send failures propagate to the caller, and
 * the message and client are disposed even when sending throws.
 */
using System.Net.Mail;
using System.Configuration;
namespace MimeTro
{
    public class Mailer
    {
        public static string SMTPServerName
        {
            get
            {
                return ZenbeTro.GetValue("NotificationSMTPServer");
            }
        }

        public static string NotificationEMailAddress
        {
            get
            {
                return ZenbeTro.GetValue("NotificationEmailAddress");
            }
        }
		
        public static void NotifyByEmail(string Subject, string Message)
        {
            using (System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage(NotificationEMailAddress, NotificationEMailAddress))
            {
                email.Subject = Subject;
                email.Body = Message;
                using (SmtpClient client = new SmtpClient(SMTPServerName))
                {
                    client.Send(email);
                }
            }
        }
    }
}
