/*
 * Encrypts and decrypts strings with a pass phrase. Encrypt draws a fresh 32-byte salt and IV,
 * then derives a 32-byte key from the pass phrase and salt with Rfc2898DeriveBytes (PBKDF2, 1000
 * iterations). It encrypts the UTF-8 bytes with Rijndael using 256-bit blocks, CBC and PKCS7, and
 * returns Base64 of salt, IV and ciphertext joined in that order. Decrypt splits that layout and
 * derives the same key, so both sides need the same pass phrase and constants.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace ThrowIO
{
    public static class StringCipher
    {
        /// <summary>
        /// Used for both the key size and the block size in bits; Keysize / 8 = 32 bytes sets the
        /// salt, IV and key lengths and the split offsets in Decrypt. Changing it makes existing
        /// strings undecryptable.
        /// </summary>
        private const int Keysize = 256;
        private const int DerivationIterations = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // The random salt per call means the same text and pass phrase give different output
            // each time.
            var key = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations).GetBytes(Keysize / 8);
            using (var symmetricKey = new RijndaelManaged())
            {
                // A 256-bit block needs a 32-byte IV, which matches the generator.
                symmetricKey.BlockSize = Keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (var encryptor = symmetricKey.CreateEncryptor(key, ivStringBytes))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            cryptoStream.FlushFinalBlock();
                            // For example, "hi" is 2 bytes and pads to one 32-byte block, so 32 +
                            // 32 + 32 = 96 bytes becomes 128 Base64 characters. Empty text still
                            // gets a full padding block.
                            var cipherTextBytes = saltStringBytes;
                            cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                            cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            // Bytes 0–31 are the salt, 32–63 the IV, and 64 onward the ciphertext.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
            var key = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations).GetBytes(Keysize / 8);
            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.BlockSize = Keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (var decryptor = symmetricKey.CreateDecryptor(key, ivStringBytes))
                {
                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // The buffer is as long as the ciphertext, which is never shorter than
                            // the plaintext because padding only adds bytes. decryptedByteCount
                            // trims the padding.
                            var plainTextBytes = new byte[cipherTextBytes.Length];
                            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }

        private static byte[] Generate256BitsOfRandomEntropy()
        {
            // 32 bytes from the cryptographic random generator, used for both salt and IV.
            var randomBytes = new byte[32];
            new RNGCryptoServiceProvider().GetBytes(randomBytes);
            return randomBytes;
        }
    }
}
