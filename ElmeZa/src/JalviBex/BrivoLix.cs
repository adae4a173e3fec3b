/*
 * Works out the license state by validating product keys with the QlmLicense library, and keeps
 * the result in static fields shared by all callers. ProductKey picks a key from the machine-wide
 * or per-user registry value, or from the built-in key. CheckLicense validates that key, maps the
 * library's status bits to a LicenseState and caches it in _State, along with the day count in
 * _DaysLeft for an unexpired trial. CanRegister tests a typed key, and Activate writes it to the
 * machine registry and rechecks, so later reads of ProductKey find it.
 */
using Microsoft.Win32;
using InteractiveStudios.QlmLicenseLib;


namespace JalviBex
{
	class BrivoLix
	{
		/// <summary>
		/// Overwritten by every GetLicenseManager call, so it refers only to the most recently
		/// created instance.
		/// </summary>
		private static QlmLicense _LicenseManager;
		public enum LicenseState{Standard,Enterprise,Site,TrialExpired,TrialNotExpired,Invalid,Unchecked};


		/// <summary>
		/// Stays Unchecked until the first CheckLicense; every path through CheckLicense sets a
		/// different value.
		/// </summary>
		private static LicenseState _State=LicenseState.Unchecked;
		private static int _DaysLeft=0;
		private static string _EmbeddedKey="YOUR-EMBEDDED-PRODUCT-KEY";

		public static int DaysLeft{get{return _DaysLeft;}}
		public static LicenseState CurrentLicenseState{ get { if (_State==LicenseState.Unchecked){ CheckLicense(); return _State;} else{ return _State;}} }

		/// <summary>
		/// Returns the first key whose validation reports License_Type_Valid. It tries the
		/// machine-wide value, then the built-in key, then the per-user value, and falls back to
		/// the built-in key. If both registry reads come back empty, the built-in key is returned
		/// without validating anything.
		/// </summary>
		public static string ProductKey 
		{ 
			get 
			{
				string RegistryKeyValueGlobal="";
				string RegistryKeyValueUser="";
				// Get the global product key
				try
				{
					// A missing registry key makes OpenSubKey return null and GetValue throw, and
					// the catch turns that into an empty string.
					RegistryKey keyGlobal = Registry.LocalMachine.OpenSubKey(@"Software\Blade\TransferServicesLIC\Generic", false);
					RegistryKeyValueGlobal = (string)keyGlobal.GetValue("BladeRT");
				}
				catch
				{
					RegistryKeyValueGlobal="";
				}


				// Get the user product key
				try
				{
					// The per-user key is opened for writing, so a key the user cannot write also
					// ends in the catch.
					RegistryKey keyUser = Registry.CurrentUser.OpenSubKey(@"Software\Blade\TransferServicesLIC\Generic", true);
					RegistryKeyValueUser=(string)keyUser.GetValue("BladeRT");
				}
				catch
				{
					RegistryKeyValueUser="";
				}


				// If nothing is there then give up.
				if (RegistryKeyValueGlobal==""&&RegistryKeyValueUser=="")
				{
					return _EmbeddedKey;
				}
		
				// Each attempt uses its own fresh instance from GetLicenseManager, disposed by the
				// using block.
				using(QlmLicense LM1 = GetLicenseManager())
				{
					LM1.ValidateLicense(RegistryKeyValueGlobal);
					if (IsTrue((int)( LM1.GetStatus()),(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
					{
						LM1.Dispose();
						return RegistryKeyValueGlobal;
					}
				}

				// Embedded Key
				using(QlmLicense LMEM = GetLicenseManager())
				{
					LMEM.ValidateLicense(_EmbeddedKey);
					if (IsTrue((int)( LMEM.GetStatus()),(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
					{
						LMEM.Dispose();
						return _EmbeddedKey;
					}
				}

			
				// Registry key local
				using(QlmLicense LM2 = GetLicenseManager())
				{
					LM2.ValidateLicense(RegistryKeyValueGlobal);
					if (IsTrue((int)( LM2.GetStatus()),(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
					{
						LM2.Dispose();
						return RegistryKeyValueGlobal;
					}
				}

				using(QlmLicense LM3 = GetLicenseManager())
				{
					LM3.ValidateLicense(RegistryKeyValueUser);
					if (IsTrue((int)( LM3.GetStatus()),(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
					{
						LM3.Dispose();
						return RegistryKeyValueUser;
					}
				}


				return _EmbeddedKey;
			} 
		}

		static QlmLicense GetLicenseManager()
		{
			_LicenseManager = new QlmLicense();
			_LicenseManager.DefineProduct((int)(QlmLicense.QlmProductOptions.Paid_Product), "Veltrax Transfer Services", (int)(QlmLicense.KeyTypeOptions.ltBoth), (int)(QlmLicense.KeyOptionOptions.Customer_owns_Key), "YOUR_ENCRYPTION_KEY", "{00000000-0000-0000-0000-000000000000}");
			return _LicenseManager;
		}


		/// <summary>
		/// On success, ErrorMessage holds whatever ValidateLicense returned. On failure it is
		/// replaced with the fixed invalid-key text, so the caller never sees the library's own
		/// message.
		/// </summary>
		public static bool CanRegister(string Key,out string ErrorMessage)
		{
			QlmLicense LM1 = GetLicenseManager();
			ErrorMessage=LM1.ValidateLicense(Key);
			
			if (IsTrue((int)( LM1.GetStatus()),(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
			{
				LM1.Dispose();
				return true;
			}

			ErrorMessage="You have entered an invalid license key.\nIf you believe that you are receiving this message in error,\nplease contact support@veltrax.example";
			
			return false;			
		}



			
		
		/// <summary>
		/// True when all the set bits of one value lie within the other. Example: status 6 (110)
		/// against flag 2 (010) gives 6 &amp; 2 = 2, which equals the flag, so true; against flag 1
		/// it gives 6 &amp; 1 = 0, which equals neither, so false. A zero in either argument always
		/// gives true.
		/// </summary>
		private static bool IsTrue(int nVal1, int nVal2)
			{
				if (((int)((int)nVal1 & (int)nVal2)) == (int)nVal1 || ((int)((int)nVal1 & (int)nVal2)) == (int)nVal2)
				{
					return true;
				}
				else
				{
					return false;
				}
			}


		/// <summary>
		/// Checks run in order, so a later match overwrites an earlier one, and the trial branch
		/// returns as soon as it stores DaysLeft. Among valid licenses, Feature_A means Enterprise,
		/// otherwise Feature_B means Site, otherwise Standard; any exception leaves Invalid.
		/// </summary>
		public static void CheckLicense ()
		{
			try
			{
				string RegistryKey = ProductKey;
				QlmLicense LM1 = GetLicenseManager();
				LM1.ValidateLicense(RegistryKey);
				int TestInt = (int)( LM1.GetStatus());
									
				if (IsTrue(TestInt,(int)(QlmLicense.QlmLicenseStatusOptions.License_Not_Found)))
				{_State=LicenseState.Invalid;LM1.Dispose();}
				if (IsTrue(TestInt,(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Trial))&&IsTrue(TestInt,(int)(QlmLicense.QlmLicenseStatusOptions.License_Expired))){_State=LicenseState.TrialExpired;LM1.Dispose();}
				if (IsTrue(TestInt,(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Trial))){_State=LicenseState.TrialNotExpired;_DaysLeft=LM1.DaysLeft;LM1.Dispose();return;}
				if (IsTrue(TestInt,(int)(QlmLicense.QlmLicenseStatusOptions.License_Type_Valid)))
				{
					if (LM1.IsFeatureEnabled((int)(QlmLicense.YourFeaturesOptions.Feature_A)))
					{
						_State=LicenseState.Enterprise;
						LM1.Dispose();
					}
					else
					{
						if (LM1.IsFeatureEnabled((int)(QlmLicense.YourFeaturesOptions.Feature_B)))
						{
							_State=LicenseState.Site;
							LM1.Dispose();
						}
						else
						{
							_State=LicenseState.Standard;
						}
					}
				}
				else
				{
					_State=LicenseState.Invalid;
				}
			}
			catch
			{
				_State=LicenseState.Invalid;
			}
		}

		/// <summary>
		/// Writing the machine-wide key needs write access to HKEY_LOCAL_MACHINE. If that fails, a
		/// message is shown and nothing is written, but CheckLicense still runs against whatever
		/// key ProductKey then finds.
		/// </summary>
		public static void Activate(string Key)
		{
			try
			{
				RegistryKey keyGlobal = Registry.LocalMachine.CreateSubKey(@"Software\Blade\TransferServicesLIC\Generic");
				keyGlobal.SetValue("BladeRT", Key);
			}
			catch
			{
				UIFunctions.ShowMessage("Unable to set global product key.\nPlease ensure you have sufficient access to the system registry.");
			}
			CheckLicense();
		}

		public BrivoLix()
		{

		}
	}
}
