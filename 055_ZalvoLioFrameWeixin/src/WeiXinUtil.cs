/*
 * Hashes a string's UTF-8 bytes with SHA-1 and returns the 20-byte digest as 40 lowercase hex
 * characters; null is hashed as an empty string.
 */
namespace ZalvoLio.Frame.Weixin
{
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// 公众号接口的公用方法
    /// </summary>
    public static class WeiXinUtil
    {
        /// <summary>
        /// SHA1 摘要的小写十六进制（UTF-8），用于核对微信的签名
        /// </summary>
        public static string SHA1Encrypt(string str)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
                StringBuilder sb = new StringBuilder(digest.Length * 2);
                // The x2 format keeps leading zeros, so byte 10 becomes 0a.
                foreach (byte b in digest)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
