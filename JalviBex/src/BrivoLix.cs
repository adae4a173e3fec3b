/*
 * Works out the program's license tier from a key validated with the QlmLicense library and caches
 * the result in static state. ProductKey picks the key: a valid key from the LocalMachine registry
 * value, else a valid one from CurrentUser, else the key built into the class. CheckLicense
 * validates that key, maps status flags and features to a LicenseState and, for a running trial,
 * records the days left. CurrentLicenseState runs that check only while the state is Unchecked,
 * and Activate stores a key and re-checks. Every validation gets a fresh manager from
 * GetLicenseManager.
 */
using System;
using System.Windows.Forms;

using InteractiveStudios.QlmLicenseLib;

namespace JalviBex
{
    class BrivoLix
    {
        /// <summary>
        /// Unchecked is the starting value of _State and makes the next read of CurrentLicenseState
        /// run CheckLicense; CheckLicense sets every other value.
        /// </summary>
        public enum LicenseState:int
        {
            Standard,
            Enterprise,
            Site,
            TrialExpired,
            TrialNotExpired,
            Invalid,
            Unchecked
        }

        private static LicenseState _State = LicenseState.Unchecked;
        /// <summary>
        /// Written only when CheckLicense finds a running trial, so it stays 0 until then and
        /// otherwise keeps its last value.
        /// </summary>
        private static int _DaysLeft = 0; 
        private static QlmLicense _LicenseManager;
        private static string _EmbeddedKey = "<EMBEDDED-LICENSE-KEY>";

        public static int DaysLeft
        {
            get
            {
                return _DaysLeft ;
            }
        }

        public static LicenseState CurrentLicenseState
        {
            get
            {
                // The first read runs the registry and license check; later reads return the
                // cached state until CheckLicense or Activate runs again.
                if (_State == LicenseState.Unchecked)
                {
                    CheckLicense();
                    return _State;
                }
                else
                {
                    return _State; 
                }
            }
        }

        /// <summary>
        /// Each read goes to the registry and may validate up to three keys. A read that throws, as
        /// when the subkey is missing or cannot be opened for writing, leaves that key empty; when
        /// both are empty the embedded key is returned without validation.
        /// </summary>
        public static string ProductKey
        {
            get
            {
                string GlobalKey = "";
                string LocalKey = "";
                Microsoft.Win32.RegistryKey licKey;
                try
                {
                    licKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Blade\TransferServicesLIC\Generic", true);
                    GlobalKey = (string)licKey.GetValue("BladeRT");
                }
                catch
                {
                    GlobalKey = ""; 
                }

                Microsoft.Win32.RegistryKey licKeyLocal;
                try
                {
                    licKeyLocal = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Blade\TransferServicesLIC\Generic", true);
                    LocalKey = (string)licKeyLocal.GetValue("BladeRT");
                }
                catch
                {
                    LocalKey = ""; 
                }

                if (GlobalKey == "" && LocalKey == "")
                {
                    return _EmbeddedKey; 
                }
                else
                {
                    // Priority is the LocalMachine key, then the CurrentUser key, then the
                    // embedded key, which is also the result when none validates.
                    QlmLicense LM = GetLicenseManager();
                    LM.ValidateLicense(GlobalKey); 
                    if (IsTrue((int)LM.GetStatus(), (int)QlmLicense._status.LIC_STATUS_VALID) == true)
                    {
                        LM.Dispose(); 
                        return GlobalKey;
                    }
                    else //no global key - return the local key for validation
                    {
                        QlmLicense LM2 = GetLicenseManager();
                        LM2.ValidateLicense(LocalKey);
                        if (IsTrue((int)LM2.GetStatus(), (int)QlmLicense._status.LIC_STATUS_VALID) == true)
                        {
                            LM2.Dispose(); 
                            return LocalKey;
                        }
                        else
                        {
                            //no valid key - return the compiled key for validation
                            QlmLicense LM3 = GetLicenseManager();
                            LM3.ValidateLicense(_EmbeddedKey);
                            if (IsTrue((int)LM3.GetStatus(), (int)QlmLicense._status.LIC_STATUS_VALID) == true)
                            {
                                LM3.Dispose(); 
                                return _EmbeddedKey;
                            }
                        }
                    }
                    return _EmbeddedKey; // No key found. 
                }
            }
        }

        /// <summary>
        /// Each call builds a new manager, defines the product on it with the trial-in-days option
        /// and stores it in _LicenseManager, replacing the previous one.
        /// </summary>
        private static QlmLicense GetLicenseManager()
        {
            _LicenseManager = new QlmLicense(); // do not dispose straight away. 
            _LicenseManager.DefineProduct((int)QlmLicense._typeLic.LIC_TYPE_OEM,
                    "Blade Transfer Services", (int)QlmLicense._version.LIC_VERSION_VER1,
                    (int)QlmLicense._options.LIC_OPTS_TRIALINDAYS, "<ENCRYPTION-KEY>", "<PRODUCT-GUID>");
            return _LicenseManager; 
        }

        /// <summary>
        /// Returns true when the key validates, with ErrorMessage holding the text ValidateLicense
        /// returned; on failure that text is replaced by a fixed support message. The key is not
        /// stored here.
        /// </summary>
        public static bool CanRegister(string Key, out string ErrorMessage)
        {
            QlmLicense LicenseManager = GetLicenseManager(); 

            ErrorMessage = LicenseManager.ValidateLicense(Key);
            if (IsTrue((int)LicenseManager.GetStatus(), (int)QlmLicense._status.LIC_STATUS_VALID) == false)
            {
                ErrorMessage = "You have entered an invalid license key.\n" +
                    "If you believe that you are receiving this message in error,\n" +
                    "please contact support@transfer-service.example";
                return false; 
            }
            else
            {
                LicenseManager.Dispose(); 
                return true;
            }
        }


        /// <summary>
        /// True when either value's bits are a subset of the other's. Status 6 with flag 2: 6 &amp;
        /// 2 is 2, equal to the flag, so true; with flag 1 it is 0, matching neither, so false. A
        /// zero status matches every flag.
        /// </summary>
        private static bool IsTrue(int nVal1, int nVal2)
        {
            if (((nVal1 & nVal2) == nVal1) ||
                ((nVal1 & nVal2) == nVal2))
                return true;

            return false;
        }

        /// <summary>
        /// Tests the status flags in order and sets _State; any exception sets Invalid.
        /// </summary>
        public static void CheckLicense()
        {
            try
            {
                string Key =  ProductKey;
                QlmLicense LicenseManager = GetLicenseManager(); 
                LicenseManager.ValidateLicense(Key);
                int nLicenseStatus = ((int)LicenseManager.GetStatus());

                // This branch and the trial-expired one do not return, so a status that also
                // matches a later flag ends with the later state.
                if (IsTrue(nLicenseStatus, (int)QlmLicense._status.LIC_STATUS_INVALID) == true)
                {
                    _State = LicenseState.Invalid;
                    LicenseManager.Dispose();
                }

                if (IsTrue(nLicenseStatus, (int)QlmLicense._status.LIC_STATUS_TRIAL) &&
                    IsTrue(nLicenseStatus, (int)QlmLicense._status.LIC_STATUS_TRIAL_EXPIRED))
                {
                    _State = LicenseState.TrialExpired;
                    LicenseManager.Dispose();
                }

                if (IsTrue(nLicenseStatus, (int)QlmLicense._status.LIC_STATUS_TRIAL))
                {
                    _State = LicenseState.TrialNotExpired;
                    _DaysLeft = LicenseManager.DaysLeft;
                    LicenseManager.Dispose();
                    return; 
                }

                // FEATURE1 is checked first, so a license with both features reports Enterprise;
                // with neither it is Standard.
                if (IsTrue(nLicenseStatus, (int)QlmLicense._status.LIC_STATUS_VALID))
                {
                    if (LicenseManager.IsFeatureEnabled((int)QlmLicense._features.LIC_FTR_FEATURE1) == true)
                    {
                        _State = LicenseState.Enterprise;
                        LicenseManager.Dispose();
                        return;
                    }
                    if (LicenseManager.IsFeatureEnabled((int)QlmLicense._features.LIC_FTR_FEATURE2) == true)
                    {
                        _State = LicenseState.Site;
                        LicenseManager.Dispose();
                        return; 
                    }

                    _State = LicenseState.Standard;
                    return; 
                }

                _State = LicenseState.Invalid;
            }
            catch (Exception E)
            {
                _State = LicenseState.Invalid;
                E.ToString(); 
            }
        }

        /// <summary>
        /// Writes the key to the CurrentUser value that ProductKey reads second, shows a message if
        /// that fails, and re-checks either way; a valid LocalMachine key still takes priority.
        /// </summary>
        public static void Activate(string Key)
        {
            // Create the license value in the registry
            try
            {
                Microsoft.Win32.RegistryKey licKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Blade\TransferServicesLIC\Generic");
                licKey.SetValue("BladeRT", Key);
            }
            catch
            {
                UIFunctions.ShowMessage("Unable to set global product key.\nPlease ensure you have sufficient access to the system registry."); 
            }
            CheckLicense(); 
        }
    }
}
