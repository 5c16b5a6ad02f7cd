/*
 * Wraps Cryptography for the WeiXin callback flow, holding the Token, EncodingAESKey and receiver
 * id given at construction. VerifyURL checks the signature over the encrypted echostr, then
 * decrypts it and matches the receiver id. EncryptMsg encrypts a reply, signs the cipher text and
 * wraps both with the timestamp and nonce in XML. These methods and the static VerifySignature
 * report failures as WXBizMsgCryptErrorCode values cast to int, and all share GenerateSignature
 * for the SHA1 step.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Tencent
{
    /// <summary>
    /// 微信回调消息的签名校验与加解密（微信公布的方案）：
    /// 签名 = SHA1(按字典序排列后拼接的 token、timestamp、nonce、密文)，小写十六进制；
    /// 密文的加解密见 Cryptography。
    /// </summary>
    public class WXBizMsgCrypt
    {
        /// <summary>
        /// These are set once in the constructor without checks; the key length is checked in each
        /// call instead.
        /// </summary>
        private readonly string m_sToken;
        private readonly string m_sEncodingAESKey;
        private readonly string m_sReceiveId;

        /// <summary>
        /// 返回码
        /// </summary>
        public enum WXBizMsgCryptErrorCode
        {
            /// <summary>
            /// Only success is 0 and every error code is negative, so callers can test ret != 0.
            /// </summary>
            WXBizMsgCrypt_OK = 0,
            WXBizMsgCrypt_ValidateSignature_Error = -40001,
            WXBizMsgCrypt_ParseXml_Error = -40002,
            WXBizMsgCrypt_ComputeSignature_Error = -40003,
            WXBizMsgCrypt_IllegalAesKey = -40004,
            WXBizMsgCrypt_ValidateCorpid_Error = -40005,
            WXBizMsgCrypt_EncryptAES_Error = -40006,
            WXBizMsgCrypt_DecryptAES_Error = -40007,
            WXBizMsgCrypt_IllegalBuffer = -40008,
            WXBizMsgCrypt_EncodeBase64_Error = -40009,
            WXBizMsgCrypt_DecodeBase64_Error = -40010
        }

        /// <summary>
        /// </summary>
        /// <param name="sToken">回调设置的 Token</param>
        /// <param name="sEncodingAESKey">回调设置的 EncodingAESKey（43位）</param>
        /// <param name="sReceiveId">接收方ID：企业号为 CorpID，服务号为 AppID</param>
        public WXBizMsgCrypt(string sToken, string sEncodingAESKey, string sReceiveId)
        {
            m_sToken = sToken;
            m_sEncodingAESKey = sEncodingAESKey;
            m_sReceiveId = sReceiveId;
        }

        /// <summary>
        /// 验证回调URL：校验签名，解密 echostr
        /// </summary>
        /// <param name="sMsgSignature">msg_signature</param>
        /// <param name="sTimeStamp">timestamp</param>
        /// <param name="sNonce">nonce</param>
        /// <param name="sEchoStr">echostr（密文）</param>
        /// <param name="sReplyEchoStr">解密后的 echostr，应原样回给微信</param>
        /// <returns>0 成功，否则为 WXBizMsgCryptErrorCode</returns>
        public int VerifyURL(string sMsgSignature, string sTimeStamp, string sNonce, string sEchoStr, ref string sReplyEchoStr)
        {
            // This early check makes a bad key report IllegalAesKey; otherwise Cryptography's
            // throw would be caught below as a decrypt error.
            if (m_sEncodingAESKey == null || m_sEncodingAESKey.Length != 43)
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_IllegalAesKey;
            // The signature is checked over the cipher echostr before decryption, so a mismatch
            // returns -40001 without using the key.
            int ret = VerifySignature(m_sToken, sTimeStamp, sNonce, sEchoStr, sMsgSignature);
            if (ret != 0)
                return ret;

            string receiveId = "";
            try
            {
                // sReplyEchoStr changes only when decryption succeeds; on failure it keeps the
                // caller's value.
                sReplyEchoStr = Cryptography.AES_decrypt(sEchoStr, m_sEncodingAESKey, ref receiveId);
            }
            catch (FormatException)
            {
                // FormatException must be caught before the general handler, which turns every
                // other failure, including the length checks, into -40007.
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_DecodeBase64_Error;
            }
            catch (Exception)
            {
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_DecryptAES_Error;
            }
            // The id can only be compared after decryption because it lies inside the plaintext,
            // so on a mismatch sReplyEchoStr is already set.
            if (receiveId != m_sReceiveId)
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_ValidateCorpid_Error;
            return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_OK;
        }

        /// <summary>
        /// 加密要回给微信的消息，得到带 Encrypt、MsgSignature、TimeStamp、Nonce 的 xml
        /// </summary>
        /// <param name="sReplyMsg">明文消息（xml）</param>
        /// <param name="sTimeStamp">时间戳</param>
        /// <param name="sNonce">随机串</param>
        /// <param name="sEncryptMsg">加密后的 xml</param>
        /// <returns>0 成功，否则为 WXBizMsgCryptErrorCode</returns>
        public int EncryptMsg(string sReplyMsg, string sTimeStamp, string sNonce, ref string sEncryptMsg)
        {
            if (m_sEncodingAESKey == null || m_sEncodingAESKey.Length != 43)
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_IllegalAesKey;
            string raw;
            try
            {
                // The reply carries this instance's receiver id, which the receiving side can
                // compare after decrypting.
                raw = Cryptography.AES_encrypt(sReplyMsg, m_sEncodingAESKey, m_sReceiveId);
            }
            catch (Exception)
            {
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_EncryptAES_Error;
            }

            string signature = "";
            // The signature covers the Base64 cipher text, not the plain reply.
            int ret = GenerateSignature(m_sToken, sTimeStamp, sNonce, raw, ref signature);
            if (ret != 0)
                return ret;

            // sEncryptMsg is assigned only on this success path.
            sEncryptMsg = "<xml><Encrypt><![CDATA[" + raw + "]]></Encrypt>"
                + "<MsgSignature><![CDATA[" + signature + "]]></MsgSignature>"
                + "<TimeStamp><![CDATA[" + sTimeStamp + "]]></TimeStamp>"
                + "<Nonce><![CDATA[" + sNonce + "]]></Nonce></xml>";
            return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_OK;
        }

        /// <summary>
        /// 校验签名
        /// </summary>
        /// <returns>0 签名相符，否则为 WXBizMsgCryptErrorCode</returns>
        public static int VerifySignature(string sToken, string sTimeStamp, string sNonce, string sMsgEncrypt, string sSigture)
        {
            string hash = "";
            int ret = GenerateSignature(sToken, sTimeStamp, sNonce, sMsgEncrypt, ref hash);
            if (ret != 0)
                return ret;
            // The comparison is exact and case-sensitive, so the incoming signature must be
            // lowercase hex like the computed one.
            if (hash == sSigture)
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_OK;
            return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_ValidateSignature_Error;
        }

        /// <summary>
        /// 计算签名：四个串按字典序排列后拼接，取 SHA1 的小写十六进制
        /// </summary>
        private static int GenerateSignature(string sToken, string sTimeStamp, string sNonce, string sMsgEncrypt, ref string sMsgSignature)
        {
            // 按字节序（ordinal）排序，前缀较短的串在前
            string[] list = new string[] { sToken ?? "", sTimeStamp ?? "", sNonce ?? "", sMsgEncrypt ?? "" };
            // An ordinal sort compares UTF-16 code units: "1409", "abc" and "xyz" keep that order
            // because '1' is 0x31 and 'a' 0x61.
            Array.Sort(list, StringComparer.Ordinal);
            // The sorted strings are joined with no separator.
            string raw = string.Concat(list);
            try
            {
                using (SHA1 sha = SHA1.Create())
                {
                    byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                    StringBuilder hex = new StringBuilder();
                    foreach (byte b in digest)
                        hex.Append(b.ToString("x2"));
                    sMsgSignature = hex.ToString();
                }
            }
            catch (Exception)
            {
                // On this path sMsgSignature keeps its previous value.
                return (int)WXBizMsgCryptErrorCode.WXBizMsgCrypt_ComputeSignature_Error;
            }
            return 0;
        }
    }
}
