using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace ModelsMobileCore
{
    internal sealed class AES
    {
        public static byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            byte[] encryptedBytes = null;

            // Use the password as the salt
            byte[] saltBytes = passwordBytes;

            // Create a MemoryStream that is going to hold the encrypted bytes 
            using (MemoryStream ms = new MemoryStream())
            {
                // Create a new instance of the RijndaelManaged
                // class.  This generates a new key and initialization 
                // vector (IV).
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;

                    // Use the Password and salt to derive a key using the Rfc2898DeriveBytes class
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8);
                    AES.Mode = CipherMode.CBC;

                    // Create a CryptoStream, pass it the MemoryStream and the rijdael settings created above.
                    // Use it to encrypt mamory stream data.
                    using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        cs.Close();
                    }
                    encryptedBytes = ms.ToArray();
                }
            }
            return encryptedBytes;
        }

        public static byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            byte[] decryptedBytes = null;
            // Use the password as the salt
            byte[] saltBytes = passwordBytes;

            // Create a MemoryStream that is going to hold the decrypted bytes 
            using (MemoryStream ms = new MemoryStream())
            {
                // Create a new instance of the RijndaelManaged
                // class.  This generates a new key and initialization 
                // vector (IV).
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;

                    // Use the Password and salt to derive a key using the Rfc2898DeriveBytes class
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8); //Initialization vector
                    AES.Mode = CipherMode.CBC;

                    // Create a CryptoStream, pass it the MemoryStream and the rijdael settings created above.
                    // Use it to decrypt mamory stream data. 
                    using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        cs.Close();
                    }
                    decryptedBytes = ms.ToArray();
                }
            }
            return decryptedBytes;
        }
        
        public static string Encrypt(string text, byte[] passwordBytes)
        {

            byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(text);
            byte[] encryptedBytes = null;

            // Hash the password with SHA256
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);
            int saltSize = GetSaltSize(passwordBytes);
            byte[] randomSaltBytes = GetRandomBytes(saltSize);

            //prepend a random salt, whose length is derived from the password, to the bytes to be encrypted
            byte[] saltAndBytes = new byte[randomSaltBytes.Length + bytesToBeEncrypted.Length];
            for (int i = 0; i < randomSaltBytes.Length; i++)
            {
                saltAndBytes[i] = randomSaltBytes[i];
            }
            for (int i = 0; i < bytesToBeEncrypted.Length; i++)
            {
                saltAndBytes[i + randomSaltBytes.Length] = bytesToBeEncrypted[i];
            }

            encryptedBytes = AES_Encrypt(saltAndBytes, passwordBytes);

            return Convert.ToBase64String(encryptedBytes);
        }


        public static string Decrypt(string encryptedText, byte[] passwordBytes)
        {
            byte[] bytesToBeDecrypted = Convert.FromBase64String(encryptedText);

            // Hash the password with SHA256
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            byte[] decryptedBytes = AES_Decrypt(bytesToBeDecrypted, passwordBytes);
            int saltSize = GetSaltSize(passwordBytes);
            byte[] finalDecryptedBytes = new byte[decryptedBytes.Length - saltSize];

            for (int i = saltSize; i < decryptedBytes.Length; i++)
            {
                finalDecryptedBytes[i - saltSize] = decryptedBytes[i];
            }

            return Encoding.UTF8.GetString(finalDecryptedBytes);
        }

        public static int GetSaltSize(byte[] passwordBytes)
        {
            //bit of a hack, but it will always provide the same bits as its a deterministic process to give us the same answers, and therefore will find its way back when decrypting
            var deriveBytes = new Rfc2898DeriveBytes(passwordBytes, passwordBytes, 1000);
            byte[] twoInts = deriveBytes.GetBytes(2);
            var sb = new StringBuilder();
            for (int i = 0; i < twoInts.Length; i++)
            {
                sb.Append(Convert.ToInt32(twoInts[i]).ToString());
            }
            int numToReturn = 0;
            string strToWorkThrough = sb.ToString();
            foreach (var character in strToWorkThrough)
            {
                var num = Convert.ToInt32(character.ToString());
                numToReturn = numToReturn + num;
            }
            return numToReturn;
        }

        public static byte[] GetRandomBytes(int length)
        {
            var bytesToReturn = new byte[length];
            RandomNumberGenerator.Create().GetBytes(bytesToReturn);
            return bytesToReturn;
        }

    }

}
