/*
 * Encrypts and decrypts WeiXin message bodies. Both directions share GetAesKey and CreateAes, so
 * the same 43-character key text yields the same key and IV. AES_encrypt assembles the plaintext,
 * pads it with Pkcs7Pad and Base64-encodes the cipher. AES_decrypt undoes the cipher, strips
 * padding with Pkcs7UnpaddedLength, reads the length field and splits the message from the
 * receiver id. The overload taking corpid wraps the ref overload and throws when the id differs.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Tencent
{
    /// <summary>
    /// 微信消息体加解密（微信公布的方案）：
    /// 明文 = 16字节随机数 + 4字节消息长度（网络字节序） + 消息（UTF-8） + 接收方ID（企业号为CorpID，服务号为AppID）；
    /// 按32字节块做 PKCS#7 补位，AES-256-CBC 加密，密钥为 EncodingAESKey+"=" 的 Base64 解码（32字节），IV 为密钥前16字节；结果 Base64 编码。
    /// </summary>
    public class Cryptography
    {
        /// <summary>
        /// 补位的块长度
        /// </summary>
        private const int PadBlockSize = 32;

        private static byte[] GetAesKey(string EncodingAESKey)
        {
            // 43 characters plus '=' make 44 Base64 characters, 11 groups of four with one pad,
            // which decode to 11×3−1 = 32 bytes. Characters outside Base64 make FromBase64String
            // throw FormatException.
            if (EncodingAESKey == null || EncodingAESKey.Length != 43)
                throw new CryptographicException("EncodingAESKey 不合法");
            byte[] key = Convert.FromBase64String(EncodingAESKey + "=");
            if (key.Length != 32)
                throw new CryptographicException("EncodingAESKey 不合法");
            return key;
        }

        private static RijndaelManaged CreateAes(byte[] key)
        {
            var aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            // The cipher's own padding is off because the 32-byte PKCS#7 padding is applied by
            // hand. Inputs must then be multiples of 16 bytes, which multiples of 32 are.
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            byte[] iv = new byte[16];
            // The IV is the first 16 of the 32 key bytes, so decryption needs nothing but the key
            // text.
            Array.Copy(key, iv, 16);
            aes.IV = iv;
            return aes;
        }

        /// <summary>
        /// 加密消息
        /// </summary>
        /// <param name="Input">明文消息</param>
        /// <param name="EncodingAESKey">43位的 EncodingAESKey</param>
        /// <param name="receiveid">接收方ID（CorpID 或 AppID）</param>
        /// <returns>Base64 密文</returns>
        public static string AES_encrypt(string Input, string EncodingAESKey, string receiveid)
        {
            byte[] key = GetAesKey(EncodingAESKey);
            byte[] random = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(random);
            }
            byte[] msg = Encoding.UTF8.GetBytes(Input ?? "");
            // This is the UTF-8 byte count, not the character count, written big-endian: 300
            // becomes 00 00 01 2C.
            byte[] len = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(msg.Length));
            byte[] id = Encoding.UTF8.GetBytes(receiveid ?? "");

            byte[] plain;
            using (var ms = new MemoryStream())
            {
                ms.Write(random, 0, random.Length);
                ms.Write(len, 0, len.Length);
                ms.Write(msg, 0, msg.Length);
                ms.Write(id, 0, id.Length);
                // For example, 16+4+100+18 = 138 bytes gets 22 bytes of value 22 to reach 160.
                plain = Pkcs7Pad(ms.ToArray());
            }

            using (var aes = CreateAes(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(cipher);
            }
        }

        /// <summary>
        /// 解密消息，并检查消息里的接收方ID与给出的相同
        /// </summary>
        /// <param name="Input">Base64 密文</param>
        /// <param name="EncodingAESKey">43位的 EncodingAESKey</param>
        /// <param name="corpid">应有的接收方ID</param>
        /// <returns>明文消息</returns>
        public static string AES_decrypt(string Input, string EncodingAESKey, string corpid)
        {
            string receiveid = null;
            // receiveid starts null and is overwritten by the ref overload. The != test is ordinal
            // and case-sensitive.
            string msg = AES_decrypt(Input, EncodingAESKey, ref receiveid);
            if (receiveid != corpid)
                throw new CryptographicException("消息的接收方ID不符");
            return msg;
        }

        /// <summary>
        /// 解密消息
        /// </summary>
        /// <param name="Input">Base64 密文</param>
        /// <param name="EncodingAESKey">43位的 EncodingAESKey</param>
        /// <param name="appid">返回消息里的接收方ID</param>
        /// <returns>明文消息</returns>
        public static string AES_decrypt(string Input, string EncodingAESKey, ref string appid)
        {
            byte[] key = GetAesKey(EncodingAESKey);
            // Bad Base64 surfaces here as FormatException, which WXBizMsgCrypt.VerifyURL maps to
            // its own code.
            byte[] cipher = Convert.FromBase64String(Input);
            byte[] plain;
            using (var aes = CreateAes(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                // With padding off, a cipher length that is not a multiple of 16 makes this throw
                // CryptographicException.
                plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
            int length = Pkcs7UnpaddedLength(plain);
            // 20 is the 16 random bytes plus the 4 length bytes, the smallest valid plaintext: an
            // empty message with an empty id.
            if (length < 20)
                throw new CryptographicException("消息长度不合法");
            int msgLen = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(plain, 16));
            // A negative msgLen comes from a set high bit. The second test rejects lengths past
            // the unpadded data: length 138 allows msgLen up to 118.
            if (msgLen < 0 || 20 + msgLen > length)
                throw new CryptographicException("消息长度不合法");
            string msg = Encoding.UTF8.GetString(plain, 20, msgLen);
            // The receiver id is everything between the message and the padding.
            appid = Encoding.UTF8.GetString(plain, 20 + msgLen, length - 20 - msgLen);
            return msg;
        }

        /// <summary>
        /// PKCS#7 补位到32字节的整数倍，补位字节的值为补位的个数（1到32）
        /// </summary>
        private static byte[] Pkcs7Pad(byte[] data)
        {
            // Exact multiples still get a full block: 64 bytes gets 32 bytes of value 32, so the
            // last byte is between 1 and 32.
            int pad = PadBlockSize - (data.Length % PadBlockSize);
            byte[] result = new byte[data.Length + pad];
            Array.Copy(data, result, data.Length);
            for (int i = data.Length; i < result.Length; i++)
                result[i] = (byte)pad;
            return result;
        }

        /// <summary>
        /// 去掉补位后的长度；最后一个字节不在1到32之间时视为没有补位
        /// </summary>
        private static int Pkcs7UnpaddedLength(byte[] data)
        {
            if (data.Length == 0)
                return 0;
            int pad = data[data.Length - 1];
            // An out-of-range last byte leaves the data unstripped instead of throwing. The pad >
            // data.Length test guards buffers shorter than the claimed pad.
            if (pad < 1 || pad > PadBlockSize || pad > data.Length)
                pad = 0;
            return data.Length - pad;
        }
    }
}
