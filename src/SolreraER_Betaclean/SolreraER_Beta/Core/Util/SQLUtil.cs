using System;
using System.Security.Cryptography;
using System.Text;

namespace SoldeVex.PriveBex.Core.Util
{
    public static class SQLUtil
    {
        //encrypts value with AES (key and IV derived from the passphrase), as Base64: the same value and key give the same text
        public static string SEN(string value, string key)
        {
            using (var aes = Aes.Create())
            {
                var passphrase = Encoding.UTF8.GetBytes(key);
                aes.Key = SHA256.HashData(passphrase);
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), MD5.HashData(passphrase)));
            }
        }
    }
}
