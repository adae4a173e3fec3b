using System;
using System.Web;
using System.Runtime.InteropServices;
using InteractiveStudios.QlmLicenseLib;

namespace MimeTro
{
    class BrivoLix
    {
        private static QlmLicense _LicenseManager;

        /// <summary>
        /// Unchecked is only the starting value; every path through CheckLicense leaves one of the
        /// other states.
        /// </summary>
        public enum LicenseState
        {
            Standard,
            Enterprise,
            Site,
            TrialExpired,
            TrialNotExpired,
            Invalid,
            Unchecked
        }

        /// <summary>
        /// Static, so one state is shared by every request in the process.
        /// </summary>
        private static LicenseState _State = BrivoLix.LicenseState.Unchecked;
        private static int _DaysLeft = 0;

        private static string _EmbeddedKey = "EMBEDDED_LICENSE_KEY_PLACEHOLDER";

        public static int DaysLeft
        {
            get
            {
                return _DaysLeft;
            }
        }

        public static LicenseState CurrentLicenseState
        {
            get
            {
                // Re-check the license on each request if currently unchecked.
                // This will avoid scenarios where the database is not started at 
                // application start up.
                if (_State == BrivoLix.LicenseState.Unchecked)
                {
                    // After this call the state is never Unchecked again, so the check runs once
                    // unless CheckLicense or Activate is called directly.
                    CheckLicense();
                    return _State;
                }
                else
                {
                    return _State;
                }

            }
        }

        public static string ProductKey
        {
            get
            {
                try
                {
                    // A missing or empty stored key, or any failure reading the store, falls back
                    // to the embedded key.
                    string storedKey = ZenbeTro.GetValue("ProductKey");
                    if (storedKey == null || storedKey == "")
                    {
                        return _EmbeddedKey;
                    }
                    else
                    {
                        return storedKey;
                    }
                }
                catch
                {
                    return _EmbeddedKey;
                }
            }
        }

        private static QlmLicense GetLicenseManager()
        {
            // Builds a fresh instance on every call and overwrites the static field; the caller
            // owns the returned instance and disposes it.
            _LicenseManager = new QlmLicense();
            // Initialize the licensing system.  The last parameter is the product GUID.
            // All clients for this application should use the same GUID.
            //License Manager 7:
            _LicenseManager.DefineProduct(2, "Kestrel Transfer Services", 1, 2, "ENCRYPTION_KEY_PLACEHOLDER", "{00000000-0000-0000-0000-000000000000}");

            
            return _LicenseManager;
        }

        /// <summary>
        /// Validate supplied key, and return a true or
        /// false value indicating whether the key is valid
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static bool CanRegister(string Key, out string ErrorMessage)
        {
            QlmLicense lm = GetLicenseManager();

            // The validation text survives only when the status passes; any other status replaces
            // it with the generic message.
            ErrorMessage = lm.ValidateLicense(Key);
            if (!IsTrue((int)lm.GetStatus(), (int)QlmLicense.LmStatus.Pass))
            {
                ErrorMessage =
                    "You have entered an invalid license key.\nIf you believe that you are receiving this message in error,\nplease contact support@kestrel.example";
                return false;
            }
            lm.Dispose();
            return true;
        }

        /// <summary>
        /// Returns a true value if, NVal1 has any bits which are true 
        /// =that are set in Nval2.
        /// </summary>
        /// <param name="nVal1"></param>
        /// <param name="nVal2"></param>
        /// <returns></returns>
        private static bool IsTrue(int nVal1, int nVal2)
        {
            // True when the bits of either value are all contained in the other. For example 6 and
            // 2 give true, and 5 and 3 give false. A status of zero matches every flag.
            if ((nVal1 & nVal2) == nVal1 || (nVal1 & nVal2) == nVal2)
            {
                return true;
            }
            return false;
        }

        public static void CheckLicense()
        {
            try
            {
                /*
                Licensing system:
                Get the unlockkey stored in 
                config. If empty
                use the embedded key.
                */
                string unLockKey = ProductKey;

                QlmLicense lm = GetLicenseManager();

                lm.ValidateLicense(unLockKey);

                int nLmStatus = (int)lm.GetStatus();
                if (IsTrue(nLmStatus, (int)QlmLicense.LmStatus.Invalid))
                {
                    _State = LicenseState.Invalid;
                    lm.Dispose();
                }
                if (IsTrue(nLmStatus, (int)QlmLicense.LmStatus.Expired) && IsTrue(nLmStatus, (int)QlmLicense.LmStatus.Evaluation))
                {
                    _State = LicenseState.TrialExpired;
                    lm.Dispose();
                }
                // This branch returns, so the Pass test below only runs when the Evaluation flag
                // is absent.
                if (IsTrue(nLmStatus, (int)QlmLicense.LmStatus.Evaluation))
                {
                    _State = LicenseState.TrialNotExpired;
                    _DaysLeft = lm.DaysLeft;
                    lm.Dispose();
                    return;
                }
                if (IsTrue(nLmStatus, (int)QlmLicense.LmStatus.Pass))
                {
                    // Feature 1 is tested first, so a key with both features counts as Enterprise.
                    if (lm.IsFeatureEnabled(1))
                    {
                        _State = LicenseState.Enterprise;
                        lm.Dispose();
                        return;
                    }
                    if (lm.IsFeatureEnabled(2))
                    {
                        _State = BrivoLix.LicenseState.Site;
                        lm.Dispose();
                        return;
                    }
                    _State = BrivoLix.LicenseState.Standard;
                    return;
                }
                else
                {
                    _State = LicenseState.Invalid;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failure reading the store or in the licensing
                // library, leaves the state Invalid rather than Unchecked.
                _State = BrivoLix.LicenseState.Invalid;
                ex.ToString();
            }
        }

        public static void Activate(string Key)
        {
            // The key must be stored first, because CheckLicense reads it back through ProductKey.
            ZenbeTro.SetValue("ProductKey", Key);

            CheckLicense();
        }

        /// <summary>
        /// Check to see if should store/retrieve things from DB.
        /// There are two scenarios, enterprise and site licensed- then
        /// enterprise features are enabled. In the trial period, enterprise
        /// features are also enabled.
        /// </summary>
        public static bool EnterpriseFeaturesEnabled
        {
            get
            {
                // Standard gives false; only trial, Enterprise and Site states enable these
                // features. The first read runs the license check if it has not run yet.
                if (CurrentLicenseState == BrivoLix.LicenseState.TrialNotExpired || 
                    CurrentLicenseState == BrivoLix.LicenseState.Enterprise || 
                    CurrentLicenseState == BrivoLix.LicenseState.Site)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsUnlicensed
        {
            get
            {
                // Unchecked is listed although CurrentLicenseState runs the check first, so the
                // set covers every state without a usable license.
                if (CurrentLicenseState == BrivoLix.LicenseState.TrialExpired || 
                    CurrentLicenseState == BrivoLix.LicenseState.Invalid || 
                    CurrentLicenseState == BrivoLix.LicenseState.Unchecked)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
    }
}
