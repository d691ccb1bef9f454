/*
 * Encrypts and decrypts ASCII strings to and from Base64 with TripleDES in ECB mode. The fixed key
 * is built from the MD5 hash of a constant. Both methods rebuild the same key through
 * GetHashedGlobalSystemPassword on every call, so text from EncryptString can only be read back by
 * DecryptString using the same constant.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ModelsMobileCore
{
    public class ObfuscationUtil
    {
        private const string PERMANENTHASH = "PLACEHOLDER_PERMANENT_KEY";

        public ObfuscationUtil()
        {
        }

        private byte[] GetHashedGlobalSystemPassword()
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hashedBytes = md5.ComputeHash(Encoding.ASCII.GetBytes(PERMANENTHASH));
            md5 = null;
            //24 byte key: the 16 byte hash followed by its first eight bytes
            byte[] paddedHashedBytes = new byte[24];
            Buffer.BlockCopy(hashedBytes, 0, paddedHashedBytes, 0, 16);
            // Copying bytes 0-7 to the end makes the third 8-byte subkey equal to the first, which
            // gives two-key TripleDES.
            Buffer.BlockCopy(hashedBytes, 0, paddedHashedBytes, 16, 8);
            return paddedHashedBytes;
        }

        internal string EncryptString(string pstrStringToEncrypt)
        {
            string toReturnString;
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            byte[] key = GetHashedGlobalSystemPassword();
            des.Key = key;
            //Using ECB instead of CBC
            des.Mode = CipherMode.ECB;
            // ASCII encoding turns every non-ASCII character into '?', so such characters do not
            // survive the round trip.
            byte[] output = Encoding.ASCII.GetBytes(pstrStringToEncrypt);
            // The provider's default PKCS7 padding rounds the output up to the next 8-byte block:
            // 5 bytes become 8, which is 12 Base64 characters.
            toReturnString = Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(output, 0, output.Length));
            des = null;
            return toReturnString;
        }

        internal string DecryptString(string pstrStringToDecrypt)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            string toReturnString;
            byte[] key = GetHashedGlobalSystemPassword();
            des.Key = key;
            //Using ECB instead of CBC
            des.Mode = CipherMode.ECB;
            byte[] input = Convert.FromBase64String(pstrStringToDecrypt);
            // Text that is not valid Base64 throws a FormatException, and ciphertext made with
            // another key usually fails its padding check.
            toReturnString = Encoding.ASCII.GetString(des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
            des = null;
            return toReturnString;
        }

    }
}
