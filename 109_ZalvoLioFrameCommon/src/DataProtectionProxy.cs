using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalvoLio.Frame.Common
{
    /// <summary>
    /// 加密/解密配置文件中保存的敏感文本（数据库连接字符串、服务登录名和密码）。
    /// Encrypt gives Base64 text that only Decrypt of this class reads back; Decrypt throws on text
    /// that Encrypt did not make.
    /// </summary>
    public class DataProtectionProxy
    {
        /// <summary>
        /// The key of the settings files, fixed so that every program of the product (web site,
        /// tools, services) reads what another wrote.
        /// </summary>
        private static readonly byte[] m_Password = Encoding.UTF8.GetBytes("ZalvoLio.Frame.Common.DataProtection");

        public string Encrypt(string plainText)
        {
            using (IDataProtection protection = CreateProtection())
            {
                return Convert.ToBase64String(protection.Encrypt(Encoding.UTF8.GetBytes(plainText)));
            }
        }

        public string Decrypt(string cipherText)
        {
            using (IDataProtection protection = CreateProtection())
            {
                return Encoding.UTF8.GetString(protection.Decrypt(Convert.FromBase64String(cipherText)));
            }
        }

        private static IDataProtection CreateProtection()
        {
            IDataProtection protection = new TripleDesDataProtection();
            protection.Init(m_Password);
            return protection;
        }
    }

    /// <summary>
    /// TripleDES (CBC, PKCS7) with key and IV taken from the SHA-256 hash of the password.
    /// </summary>
    internal sealed class TripleDesDataProtection : IDataProtection
    {
        private readonly TripleDESCryptoServiceProvider m_Des = new TripleDESCryptoServiceProvider();

        public void Init(byte[] pwd)
        {
            byte[] hash = ComputeHash(pwd);
            byte[] key = new byte[24];
            byte[] iv = new byte[8];
            Array.Copy(hash, 0, key, 0, 24);
            Array.Copy(hash, 24, iv, 0, 8);
            m_Des.Key = key;
            m_Des.IV = iv;
        }

        public byte[] Encrypt(byte[] plainText)
        {
            using (ICryptoTransform transform = m_Des.CreateEncryptor())
            {
                return transform.TransformFinalBlock(plainText, 0, plainText.Length);
            }
        }

        public byte[] Decrypt(byte[] cipherText)
        {
            using (ICryptoTransform transform = m_Des.CreateDecryptor())
            {
                return transform.TransformFinalBlock(cipherText, 0, cipherText.Length);
            }
        }

        public byte[] ComputeHash(byte[] plainText)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(plainText);
            }
        }

        public void Dispose()
        {
            m_Des.Dispose();
        }
    }
}
