// Stand-in for the licence library InteractiveStudios.QlmLicenseLib, which no package registry
// serves. It holds only the members and nested enums that the three parts call, and it always
// refuses: whatever key, product or date, the status is "not found / invalid", which shares no
// bit with the valid, trial or expired flags, no feature is enabled and no days are left.
using System;

namespace InteractiveStudios.QlmLicenseLib
{
    public class QlmLicense : IDisposable
    {
        // One bit layout for the three API versions the parts were written against.
        private const int ValidFlag = 1;
        private const int NotFoundFlag = 2;
        private const int TrialFlag = 4;
        private const int ExpiredFlag = 8;

        // Part 001
        public enum LmStatus { Pass = ValidFlag, Invalid = NotFoundFlag, Evaluation = TrialFlag, Expired = ExpiredFlag }

        // Part 002
        public enum _status { LIC_STATUS_VALID = ValidFlag, LIC_STATUS_INVALID = NotFoundFlag, LIC_STATUS_TRIAL = TrialFlag, LIC_STATUS_TRIAL_EXPIRED = ExpiredFlag }
        public enum _typeLic { LIC_TYPE_OEM = 2 }
        public enum _version { LIC_VERSION_VER1 = 1 }
        public enum _options { LIC_OPTS_TRIALINDAYS = 2 }
        public enum _features { LIC_FTR_FEATURE1 = 1, LIC_FTR_FEATURE2 = 2 }

        // Part 003
        public enum QlmLicenseStatusOptions { License_Type_Valid = ValidFlag, License_Not_Found = NotFoundFlag, License_Type_Trial = TrialFlag, License_Expired = ExpiredFlag }
        public enum QlmProductOptions { Paid_Product = 2 }
        public enum KeyTypeOptions { ltBoth = 1 }
        public enum KeyOptionOptions { Customer_owns_Key = 2 }
        public enum YourFeaturesOptions { Feature_A = 1, Feature_B = 2 }

        public void DefineProduct(int productType, string productName, int keyType, int keyOption, string encryptionKey, string productGuid)
        {
        }

        public string ValidateLicense(string key)
        {
            return "The license key could not be validated.";
        }

        public int GetStatus()
        {
            return NotFoundFlag;
        }

        public int DaysLeft
        {
            get { return 0; }
        }

        public bool IsFeatureEnabled(int feature)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
