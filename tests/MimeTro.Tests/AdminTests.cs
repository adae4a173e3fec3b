/*
 * Checks the web admin page over HTTP on the shared sites. It reads input values and the notify
 * checkbox out of the returned HTML with regular expressions and compares them with the settings
 * stored in web.config. The gated test seeds settings, then posts the notification form three
 * times from the first GET's page, whose hidden fields carry the postback state: once refused,
 * once saved and once unticked. The refused-site test checks for disabled controls and that a
 * product key is rejected without being stored.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace MimeTro.Tests
{
    [Collection("Sites")]
    public class AdminTests
    {
        const string Page = "WebAdmin/Default.aspx";
        /// <summary>
        /// Name prefixes of the email and product-key user controls' form fields; the suffixes used
        /// below complete each field name.
        /// </summary>
        const string Email = "EmailNotificationsUserControl1$";
        const string Key = "ChangeProductKeyUserControl1$";
        readonly Sites _sites;

        public AdminTests(Sites sites)
        {
            _sites = sites;
        }

        /// <summary>
        /// Reads the value attribute of the input with that name, which must come right before name
        /// in the markup. With no match Groups[1] is empty, so the result is an empty string.
        /// </summary>
        static string Value(string page, string name)
        {
            return Regex.Match(page, "value=\"([^\"]*)\" name=\"" + Regex.Escape(name) + "\"").Groups[1].Value;
        }

        static bool Notify(string page)
        {
            // True only when checked directly follows the checkbox's name attribute.
            return Regex.IsMatch(page, "type=\"checkbox\" name=\"" + Regex.Escape(Email) + "NotifyCheckBox\" checked");
        }

        /// <summary>
        /// Posts the given page's notification form back to the gated site. The checkbox field is
        /// sent only when ticked, because a browser omits an unticked box, and that absence is how
        /// the server sees it cleared.
        /// </summary>
        string Save(string page, bool notify, string address, string server)
        {
            var fields = new Dictionary<string, string>
            {
                { Email + "NotificationEMailAddressTextBox", address },
                { Email + "SMTPServerTextBox", server },
                { Email + "SaveEmailNotificationButton", "Save" }
            };
            if (notify) fields[Email + "NotifyCheckBox"] = "on";
            return Site.Text(_sites.Gated.Post(Page, page, fields));
        }

        [Fact]
        public void EmailNotificationSettingsLoadValidateAndSaveBehindTheGate()
        {
            Site site = _sites.Gated;
            site.SetSettings("NotificationEmailAddress", "ops@example.test", "NotificationSMTPServer", "mail.example.test");
            string page = site.Get(Page);
            Assert.True(Notify(page));
            Assert.Equal("ops@example.test", Value(page, Email + "NotificationEMailAddressTextBox"));
            Assert.Equal("mail.example.test", Value(page, Email + "SMTPServerTextBox"));

            // An empty address is refused, and the stored address keeps its seeded value.
            string refused = Save(page, true, "", "127.0.0.1");
            Assert.Contains("Please enter the e-mail address to notify.", refused);
            Assert.Equal("ops@example.test", site.Setting("NotificationEmailAddress"));

            string saved = Save(page, true, "admin@example.test", "127.0.0.1");
            Assert.Contains("Save successfull.", saved);
            Assert.Equal("admin@example.test", site.Setting("NotificationEmailAddress"));
            Assert.Equal("127.0.0.1", site.Setting("NotificationSMTPServer"));
            Assert.Equal("127.0.0.1", Value(saved, Email + "SMTPServerTextBox"));
            Assert.Equal("admin@example.test", Value(site.Get(Page), Email + "NotificationEMailAddressTextBox"));

            // Leaving the box unticked clears the stored address; ?? folds a key with no value
            // into the same empty string.
            string unticked = Save(page, false, "admin@example.test", "127.0.0.1");
            Assert.False(Notify(unticked));
            Assert.Equal("", site.Setting("NotificationEmailAddress") ?? "");
        }

        [Fact]
        public void RefusedLicenceDisablesNotificationsAndRefusesTheProductKey()
        {
            Site site = _sites.Refused;
            string page = site.Get(Page);
            Assert.Contains("Enterprise features are disabled.", page);
            Assert.Matches("name=\"" + Regex.Escape(Email) + "SaveEmailNotificationButton\"[^>]*disabled=\"disabled\"", page);
            Assert.Contains("This evaluation version has now expired.", page);

            string updated = Site.Text(site.Post(Page, page, new Dictionary<string, string>
            {
                { Key + "ProductKeyTextBox", "AAAA-BBBB-CCCC" },
                { Key + "SaveButton", "Update Key" }
            }));
            Assert.Contains("You have entered an invalid license key.", updated);
            Assert.Equal("", site.Setting("ProductKey") ?? "");
        }
    }
}
