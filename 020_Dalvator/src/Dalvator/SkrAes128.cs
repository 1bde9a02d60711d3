/*
 * Encrypts a string to bytes, or decrypts bytes back to a string, with AES-128 in CBC mode and a
 * fixed IV. The constructor picks the direction: the byte-array overloads set only the ciphertext
 * for Decode, and the string overloads set only the plaintext for Encode. Either kind may replace
 * the built-in key with a caller's key. Encode zero-pads to whole 16-byte blocks, while Decode
 * reads without padding and strips trailing NUL chars, so "abc" becomes one 16-byte block and
 * decodes back to "abc".
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Dalvator
{
    internal class SkrAes128
    {
        /// <summary>
        /// Readonly still lets the two key-taking constructors replace this value; its length is
        /// only checked when Decode or Encode runs.
        /// </summary>
        private readonly byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] cipherText;
        private string plainText;

        public SkrAes128(byte[] aes128UserData)
        {
            cipherText = aes128UserData;
        }

        public SkrAes128(byte[] key, byte[] aes128UserData)
        {
            this.key = key;
            cipherText = aes128UserData;
        }

        public SkrAes128(string text)
        {
            plainText = text;
        }

        public SkrAes128(byte[] key, string text)
        {
            this.key = key;
            plainText = text;
        }

        internal string Decode()
        {
            // An instance built from a string has no ciphertext, so decoding is refused.
            if (cipherText == null)
                throw new InvalidOperationException("Initialized for encoding only");

            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            if (key == null || key.Length != 16)
                throw new ArgumentException("Key needs to be 16 bytes for AES128.");

            string plaintext = null;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.KeySize = 128;
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = System.Security.Cryptography.PaddingMode.None;
                // This must equal the IV that Encode sets, or the first 16-byte block of every
                // message decodes wrongly.
                aesAlg.IV = new byte[16];

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (var msDecrypt = new MemoryStream(cipherText))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                    plaintext = srDecrypt.ReadToEnd().TrimEnd((char)0);
            }

            return plaintext;
        }

        public byte[] Encode()
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");

            if (key == null || key.Length != 16)
                throw new ArgumentException("Key needs to be 16 bytes for AES128.", "key");

            byte[] encrypted;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.KeySize = 128;
                aesAlg.Key = key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                aesAlg.IV = new byte[16];


                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (var msEncrypt = new MemoryStream())
                {
                    // Disposing the CryptoStream flushes the final padded block into msEncrypt,
                    // which is why ToArray runs only after this using block ends.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    encrypted = msEncrypt.ToArray();
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }
    }
}
