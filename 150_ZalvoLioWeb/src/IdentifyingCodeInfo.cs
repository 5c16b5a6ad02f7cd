/*
 * Captcha value object. The constructor picks four distinct symbols from a fixed 28-symbol set
 * using a cryptographic random source, and sets the expiry to construction time plus Validity
 * minutes. ToImage renders the code as a 75×29 GIF with random lines and pixels over it. IsExpired
 * compares the current time with the stored expiry.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
//必须引入的名字空间
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;

namespace ZalvoLio.Web {
    /// <summary>
    /// 验证码类
    /// </summary>
    [Serializable]
    public class IdentifyingCodeInfo {

        /// <summary>
        /// Validity must be set before BuildCode, which reads it to compute the expiry; changing
        /// Validity afterwards does not move ExpiredTime.
        /// </summary>
        public IdentifyingCodeInfo() {           
            Validity = 1;
            _code = BuildCode();
        }

        private static string[] _map = new string[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "k",
                                                            "m", "n", "r", "s", "t", "u", "v", "w", "x", "z",
                                                                "1", "2", "3", "4", "5", "6", "7", "8" };

        private String _code = String.Empty;
        /// <summary>
        /// This initial value is overwritten by BuildCode during construction.
        /// </summary>
        private DateTime _expiredTime = DateTime.Now;

        /// <summary>
        /// 获取验证码
        /// </summary>
        public string Code {
            get { return _code; }
        }

        /// <summary>
        ///验证码有效期，单位：分钟
        ///缺省值为1，即1分钟
        /// </summary>
        public int Validity {
            get;
            set;
        }

        /// <summary>
        /// 是否过期
        /// </summary>
        public bool IsExpired {
            // True from the expiry instant onward; with the default Validity of 1, a code built at
            // 10:00:00 expires at 10:01:00.
            get { return DateTime.Now >= _expiredTime; }
        }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiredTime {
            get { return _expiredTime; }
        }

        /// <summary>
        /// 把验证码转换为图片
        /// </summary>
        /// <returns></returns>
        public byte[] ToImage() {
            Random rn;
            var img = new Bitmap(75, 29);
            var g = Graphics.FromImage(img);
            try {
                rn = new Random();
                //背景色
                g.Clear(Color.White);
                //噪点
                for (int i = 0; i < 15; i++) {
                    int x1 = rn.Next(img.Width);
                    int x2 = rn.Next(img.Width);
                    int y1 = rn.Next(img.Height);
                    int y2 = rn.Next(img.Height);
                    g.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }
                //验证码
                var font = new Font("Comic Sans MS", 18, FontStyle.Bold);
                // The gradient runs from light blue to dark blue across the whole image rectangle,
                // at an angle of 1.2 degrees.
                var brush = new LinearGradientBrush(new Rectangle(0, 0, img.Width, img.Height),
                                        Color.FromArgb(102, 204, 255), Color.FromArgb(0, 51, 102), 1.2f, true);
                g.DrawString(_code, font, brush, 3, -7);
                //干扰点
                for (int i = 0; i < 100; i++) {
                    int x = rn.Next(img.Width);
                    int y = rn.Next(img.Height);
                    // rn.Next() is never negative, so the top bit of the ARGB value is clear and
                    // each pixel's alpha falls between 0 and 127.
                    img.SetPixel(x, y, Color.FromArgb(rn.Next()));
                }
                var stream = new MemoryStream();
                img.Save(stream, ImageFormat.Gif);
                return stream.ToArray();
            }
            finally {
                // The Graphics and Bitmap are released even if drawing or saving throws; the
                // returned array is the separate copy made by ToArray.
                g.Dispose();
                img.Dispose();
            }
           
        }

        /// <summary>
        /// 创建验证码
        /// </summary>
        /// <remarks>
        /// 验证码长度为4，不使用[0O,1lL]之类容易混淆的字母和数字组合
        /// </remarks>
        private String BuildCode() {
            int codeLength = 4;
            var code = new System.Text.StringBuilder(codeLength);
            using (var rn = RandomNumberGenerator.Create()) {
                Hashtable ht = new Hashtable();
                int count = codeLength;
                // Loops until four distinct symbols are collected. A repeated draw is rejected
                // through the Hashtable and another is made, so no code contains the same symbol
                // twice.
                while( count > 0 ) {
                    int index = NextIndex(rn, _map.Length);
                    String c = _map[index];
                    if( !ht.ContainsKey(c) ) {
                        code.Append(c);
                        ht.Add(c, c);
                        count--;
                    }
                }
            }
            _expiredTime = DateTime.Now.AddMinutes(Validity);
            return code.ToString();
        }

        /// <summary>
        /// 取0到max之间（不含max）的随机索引
        /// </summary>
        private static int NextIndex(RandomNumberGenerator rn, int max) {
            var bytes = new byte[4];
            rn.GetBytes(bytes);
            // Reduces the 32-bit random value into the range 0 to max-1; for example 30 % 28 = 2,
            // which selects "c".
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }

    }
}
