using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalvoLio.Frame.Common
{
    /// <summary>
    /// 框架公用函数
    /// </summary>
    public static class FunCommon
    {
        /// <summary>
        /// MD5哈希: 32 lowercase hex digits of the UTF-8 bytes of the value's text (ToString()),
        /// so equal text gives the same hash in every run; an object without its own ToString is
        /// hashed by its type's full name. Null is hashed as empty text.
        /// </summary>
        public static string GetMd5Hash(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 按字节截取: the value's text cut so that it takes at most <paramref name="length"/> bytes
        /// in GB2312/GBK (the ERP databases' varchar columns, where a Chinese character takes 2
        /// bytes), never splitting a character. Null and DBNull give empty text; text that fits is
        /// returned as it is.
        /// </summary>
        public static string GetByteString(object value, int length)
        {
            string text = (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
            Encoding gbk = Encoding.GetEncoding("GB2312");
            if (gbk.GetByteCount(text) <= length)
            {
                return text;
            }
            StringBuilder sb = new StringBuilder();
            int count = 0;
            foreach (char c in text)
            {
                int size = gbk.GetByteCount(c.ToString());
                if (count + size > length)
                {
                    break;
                }
                sb.Append(c);
                count += size;
            }
            return sb.ToString();
        }
    }
}
