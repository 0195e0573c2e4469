/*
 * Builds the hex MD5 digest of a uid, a fresh 10-character random string and
 * Server.Instance.cryptoKey, joined in that order. The random string is left in the static field
 * number. A caller that needs it must read number after GenerateMD5 returns and before the next
 * call replaces it.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace com.ixnenor.mazemilitia
{
    public class Cryptography : MonoBehaviour
    {
        /// <summary>
        /// Overwritten on every GenerateMD5 call and shared by all callers.
        /// </summary>
        public static string number = string.Empty;
        static RandomNumberGenerator random = RandomNumberGenerator.Create();

        public static string GenerateMD5(string uid)
        {
            MD5 md5Hash = MD5.Create();
            number = RandomString(10);
            string md5String = uid + number + Server.Instance.cryptoKey;
            string hashCode = string.Empty;

            hashCode = GetMd5Hash(md5Hash, md5String);
            return hashCode;
        }

        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                
                // The "x2" format gives two lowercase hex digits per byte, so the 16-byte MD5
                // digest becomes 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            string hashOfInput = GetMd5Hash(md5Hash, input);

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so an uppercase hex string matches the lowercase output
            // of GetMd5Hash.
            if (comparer.Compare(hashOfInput, hash) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        private static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            byte[] buffer = new byte[length];
            random.GetBytes(buffer);
            // Each random byte is reduced modulo 36 to pick an uppercase letter or digit. For
            // example, byte 40 gives index 4, which is 'E'.
            return new string(buffer.Select(b => chars[b % chars.Length]).ToArray());
        }
    }

}
