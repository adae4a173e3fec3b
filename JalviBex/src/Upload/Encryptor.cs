/*
 * Turns text into Base64 with a Rijndael SymmetricEncryption and back. Decrypt reverses Encrypt
 * only because both build the same provider and the same Data as second argument.
 */
namespace JalviBex.Upload
{
    class Encryptor
    {
        public static string Encrypt(string PlainText)
        {
            SymmetricEncryption SE = new SymmetricEncryption(SymmetricEncryption.Provider.Rijndael);
            // The same fixed Data is built on every call; Decrypt must build an identical one.
            Data InitVector = new Data("ENCRYPTION_KEY_PLACEHOLDER");
            Data Encrypted = SE.Encrypt(new Data(PlainText), InitVector);
            return Encrypted.ToBase64();
        }

        public static string Decrypt(string EncryptedText)
        {
            SymmetricEncryption SE = new SymmetricEncryption(SymmetricEncryption.Provider.Rijndael);
            Data InitVector = new Data("ENCRYPTION_KEY_PLACEHOLDER");
            Data Encrypted = new Data();
            // The input is set through the Base64 property, the reverse of ToBase64 in Encrypt,
            // and the result is turned back into text with ToString.
            Encrypted.Base64 = EncryptedText;
            Data Result = SE.Decrypt(Encrypted, InitVector);
            return Result.ToString();
        }
    }
}
