/*
 * Provides SHA-1 hashing helpers and AES string encryption (Rijndael with its default 128-bit
 * block, CBC mode and PKCS7 padding). Results are returned as lowercase hex or Base64. The
 * single-argument encrypt and decrypt calls share the static Key and IV, which
 * GenerateUniqueKeysWhenNecessary checks and, if needed, loads or creates from PlayerPrefs before
 * each use. Decryption failures return an empty string rather than throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace KingdomsClient
{
    public static class Encryption
    {
        private static string Key = "BASE64_ENCRYPTION_KEY_PLACEHOLDER";
        private static string IV = "BASE64_ENCRYPTION_IV_PLACEHOLDER";

        public static string HashString(string s)
        {
            HashAlgorithm hashAlgorithm = new SHA1Managed();
            // The input is doubled around a bar, so "abc" is hashed as "abc|abc" in UTF-8.
            s = s + "|" + s;
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            byte[] hash = hashAlgorithm.ComputeHash(bytes);

            // Now SHA1 it 8192 times.
            for (int i = 1; i < 8192; i++)
            {
                hash = hashAlgorithm.ComputeHash(hash);
            }

            // Returns the 20-byte digest as 40 lowercase hex characters.
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }

        public static string EncryptString(string s, byte[] key, byte[] iv)
        {
            // Encrypt the string,
            using (RijndaelManaged cryptor = new RijndaelManaged {Key = key, IV = iv})
            {
                // The key length sets the AES variant; with the 32-byte keys made below it is
                // AES-256. The IV must be 16 bytes to match the block size.
                ICryptoTransform encryptor = cryptor.CreateEncryptor(cryptor.Key, cryptor.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(s);
                        }
                    }
                    // This runs only after the writer and crypto stream are disposed, which
                    // flushes the final padded block. Read any earlier and the last block would be
                    // missing.
                    byte[] encrypted = msEncrypt.ToArray();

                    // Turn it into a base64 string.
                    return Convert.ToBase64String(encrypted);
                }
            }
        }

        public static string EncryptString(string s, string key, string iv)
        {
            // Both strings must be valid Base64, or Convert throws a FormatException.
            byte[] keyBytes = Convert.FromBase64String(key);
            byte[] ivBytes = Convert.FromBase64String(iv);

            return EncryptString(s, keyBytes, ivBytes);
        }

        public static string EncryptString(string s)
        {
            // Data encrypted here can only be decrypted with the same stored pair. If PlayerPrefs
            // lose the pair, a new one is generated and older values decrypt to an empty string.
            GenerateUniqueKeysWhenNecessary();
            return EncryptString(s, Convert.FromBase64String(Key), Convert.FromBase64String(IV));
        }

        public static string DecryptString(string s)
        {
            // Decrypt the string,
            try
            {
                // Bad Base64, a wrong key and bad padding all land in the catch. So an empty
                // result cannot be told apart from an empty plaintext.
                GenerateUniqueKeysWhenNecessary();
                using (RijndaelManaged cryptor = new RijndaelManaged {Key = Convert.FromBase64String(Key), IV = Convert.FromBase64String(IV)})
                {
                    ICryptoTransform decryptor = cryptor.CreateDecryptor(cryptor.Key, cryptor.IV);
                    byte[] cypherText = Convert.FromBase64String(s);
                    using (MemoryStream msDecrypt = new MemoryStream(cypherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                string plainText = srDecrypt.ReadToEnd();
                                return plainText;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failed decryption can mean the key is invalid or the value is corrupted.
                return string.Empty;
            }
        }

        public static string HashPasswordHashWithSalt(string passwordHashHex, string saltHex)
        {
            HashAlgorithm hashAlgorithm = new SHA1Managed();

            // Both inputs are hex text. The digest is taken over the raw password-hash bytes
            // followed by the salt bytes, so "ab" and "cd" hash the two bytes 0xAB, 0xCD.
            byte[] passwordHashBytes = ConvertHexStringToByteArray(passwordHashHex);
            byte[] saltHexBytes = ConvertHexStringToByteArray(saltHex);

            byte[] concatenatedHashAndSaltBytes = new byte[passwordHashBytes.Length + saltHexBytes.Length];
            Array.Copy(passwordHashBytes, concatenatedHashAndSaltBytes, passwordHashBytes.Length);
            Array.Copy(saltHexBytes, 0, concatenatedHashAndSaltBytes, passwordHashBytes.Length, saltHexBytes.Length);

            byte[] hashBytes = hashAlgorithm.ComputeHash(concatenatedHashAndSaltBytes);

            var hashHex = new StringBuilder();
            foreach (byte t in hashBytes)
            {
                hashHex.Append(t.ToString("x2").ToLower());
            }

            return hashHex.ToString();
        }

        private static byte[] ConvertHexStringToByteArray(string hexString)
        {
            hexString = hexString ?? "";
            // A null string becomes zero bytes, and an odd length is rejected. A non-hex pair
            // makes byte.Parse throw a FormatException.
            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                string hex = hexString.Substring(i * 2, 2);
                // Each two-character pair is one byte, so "0aFF" gives 0x0A, 0xFF.
                bytes[i] = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        /// <summary>
        /// Unless Key and IV hold a usable key (32 bytes) and IV (16 bytes), they are taken from
        /// this install's PlayerPrefs, or made at random and kept there the first time, so that
        /// what was encrypted earlier decrypts.
        /// </summary>
        private static void GenerateUniqueKeysWhenNecessary()
        {
            // Once valid values are held in memory, later calls return here without reading
            // PlayerPrefs.
            if (IsBase64OfLength(Key, 32) && IsBase64OfLength(IV, 16))
            {
                return;
            }

            Key = UnityEngine.PlayerPrefs.GetString("Encryption.Key", string.Empty);
            IV = UnityEngine.PlayerPrefs.GetString("Encryption.IV", string.Empty);
            // If either stored value is unusable, both are replaced together, so a stored key is
            // never paired with a new IV.
            if (!IsBase64OfLength(Key, 32) || !IsBase64OfLength(IV, 16))
            {
                Key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                IV = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
                UnityEngine.PlayerPrefs.SetString("Encryption.Key", Key);
                UnityEngine.PlayerPrefs.SetString("Encryption.IV", IV);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        private static bool IsBase64OfLength(string s, int length)
        {
            // The buffer is exactly the wanted size. A longer decode fails to fit and a shorter
            // one fails the count, so only an exact byte length passes: 44 Base64 characters for
            // 32 bytes, 24 for 16.
            byte[] bytes = new byte[length];
            int written;
            return Convert.TryFromBase64String(s, bytes, out written) && written == length;
        }
    }
}
