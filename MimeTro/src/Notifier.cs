/*
 * Emails a notice about an uploaded file, giving the file name, the server's current local date
 * and time, and the user name. It does this only when enterprise features are enabled and a
 * notification address is stored. Sending goes through Mailer.NotifyByEmail, and any exception is
 * logged by the "Log Only Policy" rather than rethrown, so an email failure never reaches the
 * caller.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace MimeTro
{
    public class Notifier
    {
        public static void Notify(string FileName, string UserName)
        {
            // Only do this if enterprise features are enabled
            if (!BrivoLix.EnterpriseFeaturesEnabled)
            {
                return;
            }

            // An empty or missing address turns notifications off. The email settings control
            // stores an empty address whenever its checkbox is unchecked.
            if (ZenbeTro.GetValue("NotificationEmailAddress") != "" && ZenbeTro.GetValue("NotificationEmailAddress") != null)
            {
                string subject;
                string message;

                subject = "Kestrel Transfer Services Notification";
                message = "This is an automatically generated notification \n";
                message += "A file has been successfully uploaded to Kestrel Transfer Services Server. \n";
                message += "Details: \n";

                message += "File Name " + FileName + "\n";
                message += "Date and Time: " + System.DateTime.Now.ToLongDateString() + " : " + System.DateTime.Now.ToLongTimeString() + "\n";
                message += "User: " + UserName + "\n";
                message += "Thank you for using Kestrel Transfer Services!";

                try
                {
                    Mailer.NotifyByEmail(subject, message);
                }
                catch (Exception ex)
                {
                    ExceptionPolicy.HandleException(ex, "Log Only Policy");
                }

            }
        }
    }
}
