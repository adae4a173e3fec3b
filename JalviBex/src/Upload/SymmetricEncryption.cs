using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalviBex.Upload
{
    /// <summary>
    /// Symmetric encryption of a Data with a key Data. The key's bytes, zero-padded or cut to the
    /// algorithm's largest key size, are the key; each encryption draws a random IV and writes it
    /// before the cipher text, where Decrypt reads it back.
    /// </summary>
    public class SymmetricEncryption
    {
        public enum Provider
        {
            Rijndael
        }

        private readonly SymmetricAlgorithm _algorithm;

        public SymmetricEncryption(Provider provider)
        {
            _algorithm = Rijndael.Create();
        }

        public Data Encrypt(Data data, Data key)
        {
            _algorithm.Key = KeyBytes(key);
            _algorithm.GenerateIV();
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(_algorithm.IV, 0, _algorithm.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, _algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data.Bytes, 0, data.Bytes.Length);
                }
                return new Data(output.ToArray());
            }
        }

        public Data Decrypt(Data encrypted, Data key)
        {
            _algorithm.Key = KeyBytes(key);
            byte[] iv = new byte[_algorithm.BlockSize / 8];
            Array.Copy(encrypted.Bytes, iv, iv.Length);
            _algorithm.IV = iv;
            using (MemoryStream input = new MemoryStream(encrypted.Bytes, iv.Length, encrypted.Bytes.Length - iv.Length))
            using (CryptoStream crypto = new CryptoStream(input, _algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            using (MemoryStream output = new MemoryStream())
            {
                crypto.CopyTo(output);
                return new Data(output.ToArray());
            }
        }

        private byte[] KeyBytes(Data key)
        {
            byte[] bytes = new byte[_algorithm.LegalKeySizes[0].MaxSize / 8];
            Array.Copy(key.Bytes, bytes, Math.Min(key.Bytes.Length, bytes.Length));
            return bytes;
        }
    }

    /// <summary>
    /// Bytes to encrypt or decrypt, made from and turned back into UTF-8 text or base64.
    /// </summary>
    public class Data
    {
        public byte[] Bytes = new byte[0];

        public Data()
        {
        }

        public Data(string text)
        {
            Bytes = Encoding.UTF8.GetBytes(text);
        }

        public Data(byte[] bytes)
        {
            Bytes = bytes;
        }

        public string Base64
        {
            get { return ToBase64(); }
            set { Bytes = Convert.FromBase64String(value); }
        }

        public string ToBase64()
        {
            return Convert.ToBase64String(Bytes);
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(Bytes);
        }
    }
}
