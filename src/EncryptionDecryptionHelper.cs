/*
 * Turns strings into Base64 ciphertext and back with Triple DES in ECB mode with PKCS7 padding.
 * Both methods build their key the same way on every call: they take the MD5 hash of the shared
 * static key string. Text encrypted by one method can therefore be read by the other only while
 * that key string stays unchanged. The rest of the program uses these methods for the stored user
 * record and for font files.
 */
using System;
using System.Text;

namespace FontProject
{
    public class EncryptionDecryptionHelper
    {
        /// <summary>
        /// This field is public and mutable. If it changes at runtime, Decrypt can no longer read
        /// anything encrypted before, and returns an empty string for it.
        /// </summary>
        public static string ENCOUNTER_KEY = "<ENCRYPTION_KEY_PLACEHOLDER>";

        public static string Encrypt(string toEncrypt)
        {
            byte[] keyBytes;
            byte[] toEncryptedArray = Encoding.UTF8.GetBytes(toEncrypt);

            System.Security.Cryptography.MD5CryptoServiceProvider hashMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // MD5 always yields 16 bytes, and Triple DES accepts a 16-byte key.
            keyBytes = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(ENCOUNTER_KEY));
            hashMD5.Clear();

            System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            tdes.Key = keyBytes;
            tdes.Mode = System.Security.Cryptography.CipherMode.ECB;
            tdes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            System.Security.Cryptography.ICryptoTransform cTransform = tdes.CreateEncryptor();

            // PKCS7 pads up to the 8-byte block size. A 5-byte input gives 8 bytes of ciphertext,
            // and an 8-byte input gives 16 because a whole padding block is added.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptedArray, 0, toEncryptedArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);

        }

        public static string Decrypt(string cipherString)
        {
            try
            {
                byte[] keyBytes;
                // Bad Base64, a null input, a wrong key and broken padding all throw. Each of them
                // lands in the catch, so callers get an empty string and never an exception.
                byte[] toDecryptArray = Convert.FromBase64String(cipherString);

                System.Security.Cryptography.MD5CryptoServiceProvider hashMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                keyBytes = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(ENCOUNTER_KEY));
                hashMD5.Clear();

                System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                tdes.Key = keyBytes;
                tdes.Mode = System.Security.Cryptography.CipherMode.ECB;
                tdes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

                System.Security.Cryptography.ICryptoTransform cTransform = tdes.CreateDecryptor();

                byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                tdes.Clear();

                return Encoding.UTF8.GetString(resultArray);
            }
            catch
            {
                return string.Empty;
            }
        }

    }
}
