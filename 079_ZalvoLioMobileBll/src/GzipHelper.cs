/*
 * Converts strings to and from Base64 text holding GZIP-compressed UTF-8 bytes; the public
 * Compress and Decompress are inverses, and null or empty input gives an empty string either way.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZalvoLio.Mobile.Bll
{
    public class GzipHelper
    {
        /// <summary>
        /// 使用GZIP压缩字符串
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        public static string Compress(string rawString)
        {
            if (String.IsNullOrEmpty(rawString))
            {
                return String.Empty;
            }
            return Convert.ToBase64String(Compress(UTF8Encoding.UTF8.GetBytes(rawString)));
        }

        /// <summary>
        /// 使用GZIP压缩字节流
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        private static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms survives the GZipStream; Close must run before ToArray
            // because it flushes the last compressed block and the GZIP footer.
            GZipStream writeStream = new GZipStream(ms, CompressionMode.Compress, true);
            writeStream.Write(rawData, 0, rawData.Length);
            writeStream.Close();

            return ms.ToArray();
        }



        /// <summary>
        /// 使用GZIP解压字符串
        /// </summary>
        /// <param name="zippedString"></param>
        /// <returns></returns>
        public static string Decompress(string zippedString)
        {
            if (String.IsNullOrEmpty(zippedString))
            {
                return String.Empty;
            }

            // Input that isn't valid Base64 or GZIP data throws here or in the read loop; nothing
            // is caught.
            byte[] zippedData = Convert.FromBase64String(zippedString);
            return UTF8Encoding.UTF8.GetString(Decompress(zippedData));
        }

        /// <summary>
        /// 使用GZIP解压字节流
        /// </summary>
        /// <param name="zippedData"></param>
        /// <returns></returns>
        private static byte[] Decompress(byte[] zippedData)
        {
            //使用MEMORYSTREAM来存储压缩的数据
            GZipStream packStream = new GZipStream(new MemoryStream(zippedData), CompressionMode.Decompress);
            MemoryStream minStream = new MemoryStream();
            byte[] stageBuffer = new byte[1024];
            int length;
            //注意这里采用循环的方式来解压缩
            while (true)
            {
                // Read may return fewer bytes than asked, so chunks are copied until it returns 0;
                // e.g. 2500 decompressed bytes arrive as 1024, 1024, 452, then 0.
                length = packStream.Read(stageBuffer, 0, stageBuffer.Length);
                if (length <= 0)
                {
                    break;
                }
                minStream.Write(stageBuffer, 0, length);
            }
            packStream.Close();
            return minStream.ToArray();
        }
    }
}
