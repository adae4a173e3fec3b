/*
 * Drives ActivationForm with the licence state forced to a named value. Unchecked must show the
 * expired-evaluation wording and refuse any key. Activate must store the key under HKLM and then
 * read back Invalid. Each gate state must have its own wording and key box text. The licence
 * library always reports a not-found status and zero days, and these assertions rest on that.
 */
using System.Windows.Forms;
using JalviBex;
using Microsoft.Win32;
using Xunit;

namespace ElmeZa.Tests
{
    public class ActivationFormTests
    {
        /// <summary>
        /// Full type name, looked up by reflection in the form's assembly.
        /// </summary>
        const string Brivo = "JalviBex.BrivoLix";

        [Fact]
        public void RefusedLicenceShowsExpiredEvaluationAndRefusesUpdateKey()
        {
            Ui.SetLicenceState(typeof(ActivationForm).Assembly, Brivo, "Unchecked");
            using (ActivationForm form = new ActivationForm())
            {
                form.Show();
                Assert.Equal("Veltrax Transfer Services Licensing", form.Text);
                string info = Ui.Text(form, "InfoLabel");
                Assert.StartsWith("This evaluation version has now expired.", info);
                Assert.Equal("", Ui.Text(form, "SerialNumberTextBox"));

                Ui.Control(form, "SerialNumberTextBox").Text = "AAAA-BBBB-CCCC";
                // The expected result is one refusal text, with the form still visible and its
                // info text unchanged.
                var messages = Ui.Answer(() => Ui.Click(form, "RegisterLicenseButton"), DialogResult.OK);

                Assert.Equal(new[] { "You have entered an invalid license key.\nIf you believe that you are receiving this message in error,\nplease contact support@veltrax.example" }, messages);
                Assert.True(form.Visible);
                Assert.Equal(info, Ui.Text(form, "InfoLabel"));

                Ui.Click(form, "CancelDialogButton");
                // Cancel must close with Abort and hide the form.
                Assert.Equal(DialogResult.Abort, form.DialogResult);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void ActivateStoresTheKeyMachineWideAndChecksAgain()
        {
            var type = typeof(ActivationForm).Assembly.GetType(Brivo);
            Ui.SetLicenceState(type.Assembly, Brivo, "Enterprise");
            try
            {
                Ui.Call(type, "Activate", "AAAA-BBBB-CCCC");
                // Reading HKLM needs a registry that the test run can write to.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Blade\TransferServicesLIC\Generic"))
                {
                    Assert.Equal("AAAA-BBBB-CCCC", key.GetValue("BladeRT"));
                }
                // Storing the key is not enough: the recheck goes to the licence library, which
                // refuses every key.
                Assert.Equal("Invalid", Ui.Get(type, "CurrentLicenseState").ToString());
            }
            finally
            {
                // Runs even when an assertion fails. False means a missing key does not throw, so
                // no stored key leaks into other tests.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Blade\TransferServicesLIC", false);
            }
        }

        /// <summary>
        /// TrialNotExpired reads 0 days because the licence library's DaysLeft is always 0.
        /// </summary>
        [Theory]
        [InlineData("Enterprise", "This copy is currently registered with an Enterprise License.", "YOUR-EMBEDDED-PRODUCT-KEY")]
        [InlineData("TrialNotExpired", "This evaluation version expires in 0 days.", "")]
        public void WordingFollowsTheLicenceStateBehindTheGate(string state, string wording, string key)
        {
            Ui.SetLicenceState(typeof(ActivationForm).Assembly, Brivo, state);
            using (ActivationForm form = new ActivationForm())
            {
                form.Show();
                Assert.StartsWith(wording, Ui.Text(form, "InfoLabel"));
                Assert.Equal(key, Ui.Text(form, "SerialNumberTextBox"));
            }
        }
    }
}
