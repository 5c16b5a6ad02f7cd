/*
 * Issues short random codes, keeps them in a shared cache keyed by their lower-cased text so
 * lookups ignore case, and can render a code as a noisy GIF. GetNewCode first prunes entries that
 * expired more than five minutes earlier and then adds a fresh one. GetExistCode and Remove look
 * up or drop entries, all under a lock on the same Hashtable. An IdentifyingCodeInfo builds its
 * code and fixes its expiry in its constructor, so setting Validity afterwards does not move
 * ExpiredTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 校验码管理器
    /// </summary>
    public class IdentifyingCodeManager
    {
        /// <summary>
        /// Created lazily by GetInstance and then reused, so every caller shares one cache.
        /// </summary>
        private static IdentifyingCodeManager _instance = null;
        /// <summary>
        /// Maps lower-cased code text to its IdentifyingCodeInfo; every read and write locks on
        /// this table.
        /// </summary>
        private  Hashtable _codeCache = new Hashtable();

        /// <summary>
        /// 构造函数
        /// </summary>
        private IdentifyingCodeManager()
        {
        }
        /// <summary>
        /// 获取校验码管理器实例
        /// </summary>
        /// <returns></returns>
        public static IdentifyingCodeManager GetInstance()
        {
            // Only the first call constructs the manager; later calls return the same object and
            // therefore the same cache.
            if (_instance == null)
            {
                _instance = new IdentifyingCodeManager();
            }
            return _instance;
        }

        /// <summary>
        /// 获得一个最新的校验码
        /// </summary>
        /// <returns>校验码实体对象</returns>
        public IdentifyingCodeInfo GetNewCode()
        {
            DateTime now = DateTime.Now;
            List<string> clearkeys = new List<string>();
            lock (_codeCache)
            {
                foreach (string key in _codeCache.Keys)
                {
                    // GetExistCode takes the same lock again; Monitor locks are re-entrant on one
                    // thread, so this nested call does not block.
                    IdentifyingCodeInfo info = GetExistCode(key);
                    if (info != null && info.IsExpired == true)
                    {
                        // Expired codes are kept for five more minutes; a code expiring at 10:00
                        // is removed by the first GetNewCode call after 10:05.
                        if (info.ExpiredTime.AddMinutes(5) < now)
                        {
                            clearkeys.Add(key);
                        }
                    }
                }
                // Removal happens after the loop because changing a Hashtable while enumerating
                // its Keys throws.
                foreach (string key in clearkeys)
                {
                    _codeCache.Remove(key);
                }

                IdentifyingCodeInfo codeinfo = new IdentifyingCodeInfo();
                // If an entry with the same code is still cached, Hashtable.Add throws
                // ArgumentException and no code is returned.
                _codeCache.Add(codeinfo.Code.ToLower(), codeinfo);
                return codeinfo;
            }
        }

        /// <summary>
        /// 获得一个存在的校验码
        /// </summary>
        /// <param name="inputcode">输入码</param>
        /// <returns>校验码实体对象</returns>
        public IdentifyingCodeInfo GetExistCode(string inputcode)
        {
            // Null, empty or whitespace input is reported as not found.
            if (string.IsNullOrWhiteSpace(inputcode))
            {
                return null;
            }

            // Lower-casing matches the key form used by GetNewCode, so "AB3K" finds "ab3k".
            inputcode = inputcode.ToLower();
            lock (_codeCache)
            if (_codeCache.ContainsKey(inputcode))
            {
                // Expired entries are returned too, so the caller must check IsExpired.
                return (IdentifyingCodeInfo)_codeCache[inputcode];
            }

            return null;
        }

        /// <summary>
        /// 移除存在的校验码
        /// </summary>
        /// <param name="inputcode">输入码</param>
        public void Remove(string inputcode)
        {
            if (string.IsNullOrWhiteSpace(inputcode))
            {
                return;
            }

            // Same lower-casing as the lookup, so Remove ignores the case of the input.
            inputcode = inputcode.ToLower();
            lock (_codeCache)
            if (_codeCache.ContainsKey(inputcode))
            {
                _codeCache.Remove(inputcode);
            }
        }
    }

    /// <summary>
    /// 系统端校验码
    /// </summary>
    [Serializable]
    public class IdentifyingCodeInfo
    {
        /// <summary>
        /// BuildCode overwrites this from Validity during construction.
        /// </summary>
        private string _code = string.Empty;
        private DateTime _expiredTime = DateTime.Now;

        /// <summary>
        /// 构造方法
        /// </summary>
        public IdentifyingCodeInfo()
        {
            // Validity has to be set before BuildCode runs, because BuildCode reads it to compute
            // the expiry; the default of 1 gives one minute.
            Validity = 1;
            _code = BuildCode();
        }

        /// <summary>
        /// 基础字符
        /// </summary>
        private static string[] _map = {
											"a","b","c","d","e","f","g","h","i","k","m","n",
											"r","s","t","u","v","w","x","z","1","2","3","4",
											"5","6","7","8"
				  };
        /// <summary>
        /// 校验码
        /// </summary>
        public string Code { get { return _code; } }

        /// <summary>
        /// 有效期（分钟）
        /// </summary>
        public int Validity { get; set; }

        /// <summary>
        /// 是否过期
        /// </summary>
        public bool IsExpired { get { return DateTime.Now >= _expiredTime; } }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiredTime { get { return _expiredTime; } }

        /// <summary>
        /// 形成图片
        /// </summary>
        /// <returns></returns>
        public byte[] ToImage()
        {
            // The canvas is 75 by 24 pixels; the four characters are drawn in an 18pt bold font
            // starting 3 pixels from the left.
            System.Drawing.Bitmap objBitMap = new System.Drawing.Bitmap(75, 24);
            System.Drawing.Graphics objGraphics = System.Drawing.Graphics.FromImage(objBitMap);
            try
            {
                //生成随机生成器
                Random objRandom = new Random();

                //清除图片背景颜色
                objGraphics.Clear(System.Drawing.Color.White);

                //画图片背景噪音线
                for (int i = 0; i < 15; i++)
                {
                    int x1 = objRandom.Next(objBitMap.Width);
                    int x2 = objRandom.Next(objBitMap.Width);
                    int y1 = objRandom.Next(objBitMap.Height);
                    int y2 = objRandom.Next(objBitMap.Height);
                    objGraphics.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Silver), x1, y1, x2, y2);
                }

                System.Drawing.Font objFont = new System.Drawing.Font("Comic Sans MS", 18, System.Drawing.FontStyle.Bold);
                System.Drawing.Drawing2D.LinearGradientBrush objBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    new System.Drawing.Rectangle(0, 0, objBitMap.Width, objBitMap.Height),
                    System.Drawing.Color.FromArgb(102, 204, 255), System.Drawing.Color.FromArgb(0, 51, 102),
                    1.2f, true);
                // A y offset of -7 moves the text up so that the tall font fits inside the
                // 24-pixel height.
                objGraphics.DrawString(_code, objFont, objBrush, 3, -7);

                //画图片前景噪音点
                for (int i = 0; i < 100; i++)
                {
                    int x = objRandom.Next(objBitMap.Width);
                    int y = objRandom.Next(objBitMap.Height);
                    // Random.Next() returns 0 to int.MaxValue, so the alpha byte of each dot falls
                    // between 0 and 127 and every dot is at least half transparent.
                    objBitMap.SetPixel(x, y, Color.FromArgb(objRandom.Next()));
                }

                //保存图片数据
                MemoryStream objStream = new MemoryStream();
                objBitMap.Save(objStream, System.Drawing.Imaging.ImageFormat.Gif);

                //输出图片流
                return objStream.ToArray();
            }
            finally
            {
                // Runs whether or not drawing or saving throws, releasing the GDI+ graphics and
                // bitmap.
                objGraphics.Dispose();
                objBitMap.Dispose();
            }
        }

        /// <summary>
        /// 生成校验码
        /// </summary>
        /// <returns></returns>
        private string BuildCode()
        {
            // Characters are drawn until four distinct ones are collected; for example, draws of
            // "a", "k", "a", "3" and "x" produce "ak3x".
            int length = 4;
            StringBuilder sbCode = new StringBuilder(length);
            using (RandomNumberGenerator objRandom = new RNGCryptoServiceProvider())
            {
                Hashtable hashMap = new Hashtable();
                int i = length;
                while (i > 0)
                {
                    // NextIndex keeps the index within 0 to 27, the size of _map.
                    string strChar = _map[NextIndex(objRandom, _map.Length)];
                    if (!hashMap.ContainsKey(strChar))
                    {
                        sbCode.Append(strChar);
                        hashMap.Add(strChar, strChar);
                        i--;
                    }
                }
            }
            // The expiry is fixed here from the current time plus Validity minutes.
            _expiredTime = DateTime.Now.AddMinutes(Validity);
            return sbCode.ToString();
        }

        /// <summary>
        /// 取得随机索引
        /// </summary>
        private static int NextIndex(RandomNumberGenerator rng, int max)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            // Takes the unsigned 32-bit value modulo max; for example, 100 with max 28 gives index
            // 16, which is "v". A max of 0 throws DivideByZeroException.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }
    }
}
