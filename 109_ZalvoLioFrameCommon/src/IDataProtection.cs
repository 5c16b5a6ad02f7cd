using System;
using System.Runtime.InteropServices;

namespace ZalvoLio.Frame.Common
{
    /// <summary>
    /// ComputeHash needs no key, while Encrypt and Decrypt depend on the key given to Init.
    /// </summary>
    [ComVisible(false)]
    interface IDataProtection : IDisposable
    {
        /// <summary>
        /// 初始化密钥
        /// </summary>
        void Init(byte[] pwd);

        /// <summary>
        /// 加密
        /// </summary>
        byte[] Encrypt(byte[] plainText);

        /// <summary>
        /// 解密
        /// </summary>
        byte[] Decrypt(byte[] cipherText);

        /// <summary>
        /// hash
        /// </summary>
        byte[] ComputeHash(byte[] plainText);
    }
}
