/*
 * Reads the two data files on the attached HASP key once, inside the constructor, and turns them
 * into display text and per-module flags that the form reads through get-only properties. The
 * read-write file gives registration and usage text. The read-only file gives the serial, the
 * product, the user count and a validation block that crmHaspRunTime.DogValidate checks. Combined
 * with crmHaspRunTime.GetMoreFeatureID, it also gives either per-module licence details or one
 * overall licence. A failed read throws, so no partly filled object is ever handed back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Aladdin.HASP;

namespace AladdinDogCheck
{
    /// <summary>
    /// 狗信息
    /// </summary>
    public class DogInfo
    {
        /// <summary>
        /// 软件狗注册信息
        /// </summary>
        private string m_regIngo;
        /// <summary>
        /// 软件狗使用信息
        /// 激活或者读时间
        /// </summary>
        private string m_useIngo;
        /// <summary>
        /// 序列号
        /// </summary>
        private string m_DogNO;

        /// <summary>
        /// 产品
        /// </summary>
        private string m_Product;

        /// <summary>
        /// 授权用户数
        /// </summary>
        private string m_UserCount;

        /// <summary>
        /// 是否合法的
        /// </summary>
        private bool m_isValidateDog;
        /// <summary>
        /// 模块信息
        /// </summary>
        private bool[] m_MoudleInfo;

        /// <summary>
        /// 模块授权到期是否过期
        /// </summary>
        private bool[] m_MoudleExpired;

        /// <summary>
        /// 模块授权类型
        /// 一直有效、有限制
        /// </summary>
        private string[] m_MoudleLicense_type;

        /// <summary>
        /// 模块授权日期
        /// </summary>
        private string[] m_MoudleExpDate;

        /// <summary>
        /// 每个模块具有用户数
        /// </summary>
        private string[] m_MoudleUser;

        /// <summary>
        /// 是否过期
        /// </summary>
        private bool m_Expired;

        /// <summary>
        /// 授权类型
        /// 一直有效、有限制
        /// </summary>
        private string m_License_type;

        /// <summary>
        /// 授权日期
        /// </summary>
        private string m_ExpDate;

        /// <summary>
        /// 读注册信息
        /// </summary>
        public string RegIngo
        {
            get
            {
                return m_regIngo;
            }
        }

        /// <summary>
        /// 读使用信息
        /// </summary>
        public string UseIngo
        {
            get
            {
                return m_useIngo;
            }
        }

        /// <summary>
        /// 软件狗序列号
        /// </summary>
        public string DogNO
        {
            get
            {
                // First 10 ASCII characters of the read-only file; their first three are the
                // product code that both this class and FrmMain compare against
                // ProdutInfo.ProductinDit.
                return m_DogNO;
            }
        }

        /// <summary>
        /// 产品
        /// </summary>
        public string Product
        {
            get
            {
                // Null when the serial's three-character code is not a value in
                // ProdutInfo.ProductinDit.
                return m_Product;
            }

        }

        /// <summary>
        /// 授权用户数
        /// </summary>
        public string UserCount
        {
            get
            {
                // Decimal text of the four digits at characters 18–21, so leading zeros are
                // dropped: "0050" becomes "50".
                return m_UserCount;
            }
        }


        /// <summary>
        /// 检查软件狗合法性
        /// </summary>
        public bool isValidateDog
        {
            get
            {
                // True only when the 16-byte block at offset 96 of the read-only file decrypts to
                // the id GetHaspKeyID returns.
                return m_isValidateDog;
            }
        }

        /// <summary>
        /// 模块信息
        /// </summary>
        public bool[] MoudleInfo
        {
            get
            {
                // Returns the constructor's array itself, so a caller writing into it changes this
                // object; the other module arrays behave the same way.
                return m_MoudleInfo;
            }
        }

        /// <summary>
        /// 模块授权到期是否过期
        /// </summary>
        public bool[] MoudleExpired
        {
            get
            {
                return m_MoudleExpired;
            }
        }


        /// <summary>
        /// 模块授权类型
        /// </summary>
        public string[] MoudleLicense_type
        {
            get
            {
                return m_MoudleLicense_type;
            }
        }


        /// <summary>
        /// 模块授权日期
        /// </summary>
        public string[] MoudleExpDate
        {
            get
            {
                return m_MoudleExpDate;
            }
        }


        /// <summary>
        /// 每个模块具有用户数
        /// </summary>
        public string[] MoudleUser
        {
            get
            {
                return m_MoudleUser;
            }
        }

        /// <summary>
        /// 是否过期
        /// </summary>
        public bool Expired
        {
            get
            {
                // Set only from feature 60000 for non-module products; otherwise it stays false,
                // which the form shows as valid.
                return m_Expired;
            }
        }


        /// <summary>
        /// 授权类型
        /// </summary>
        public string License_type
        {
            get
            {
                return m_License_type;
            }
        }


        /// <summary>
        /// 授权日期
        /// </summary>
        public string ExpDate
        {
            get
            {
                // Empty unless feature 60000 was found; null if that feature has a perpetual
                // licence, because GetMoreFeatureID fills a date only for expiration licences.
                return m_ExpDate;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public DogInfo()
        {
            // Every per-module array gets one slot per SoftWareMoudle member (13), matching the 13
            // names in ProdutInfo.MoudleName, so feature id n lands at index n - 1.
            m_MoudleInfo =new bool[Enum.GetNames(typeof(SoftWareMoudle)).Length];
            m_MoudleUser = new string[Enum.GetNames(typeof(SoftWareMoudle)).Length];
            m_MoudleExpDate = new string[Enum.GetNames(typeof(SoftWareMoudle)).Length];
            m_MoudleExpired = new bool[Enum.GetNames(typeof(SoftWareMoudle)).Length]; 
            m_MoudleLicense_type=new string[Enum.GetNames(typeof(SoftWareMoudle)).Length]; 
            // Every slot starts as empty or false, so modules not found on the key stay unlicensed
            // with blank text.
            for (int i = 0; i < Enum.GetNames(typeof(SoftWareMoudle)).Length; i++)
            {
                m_MoudleUser[i] = ""; 
                m_MoudleInfo[i] = false;
                m_MoudleExpDate[i] = "";
                m_MoudleExpired[i] = false;
                m_MoudleLicense_type[i] = "";
            }

            m_ExpDate = ""; 
            m_Expired = false;
            m_License_type = "";
            m_DogNO = string.Empty;
  
            byte[] data;

            //**********************  检查软件狗是否被使用过 begin *************************
            string err;
            // The read-write file must hold at least 26 bytes: the usage field fills bytes 0–11
            // and the registration field fills bytes 12–25. A shorter file makes Array.Copy throw
            // out of the constructor.
            if (crmHaspRunTime.Read(HaspFileId.ReadWrite, out data, out err))
            {

                byte[] buffer1 = new byte[14];
                Array.Copy(data, 12, buffer1, 0, buffer1.Length);
                // Decoded with the system's default ANSI code page, unlike the usage field below,
                // which is decoded as UTF-8.
                err = System.Text.Encoding.Default.GetString(buffer1);
                string isRegiter = string.Empty;
                // A "TR" or "RD" prefix, in either case, counts as registered; the time text is
                // taken from character 4, the last 10 of the 14 characters.
                if (err.Substring(0, 2).ToUpper() == "TR" || err.Substring(0, 2).ToUpper() == "RD")
                {
                    isRegiter = "已注册";
                    isRegiter += "，注册时间：" + err.Substring(4);
                }
                else
                {
                    isRegiter = "没有注册";
                }

                m_regIngo = isRegiter;

                //使用日期
                byte[] buffer = new byte[12];
                Array.Copy(data, 0, buffer, 0, buffer.Length);
                // crmHaspRunTime.WriteUseInfo stores "TR" plus a yyyy-MM-dd date here, 2 + 10 = 12
                // bytes, exactly filling this field.
                err = System.Text.Encoding.UTF8.GetString(buffer);
                string inUsed = string.Empty;
                // "TR" or "UD" marks the key as used, and the date text follows directly after the
                // two-character prefix.
                if (err.Substring(0, 2).ToUpper() == "TR" || err.Substring(0, 2).ToUpper() == "UD")
                {
                    inUsed = "已使用";
                    inUsed += "，使用时间：" + err.Substring(2);
                }
                else
                {
                    inUsed = "没有使用";
                }

                m_useIngo = inUsed;
            }
            else
            {
                // Carries crmHaspRunTime.Read's message out of the constructor; FrmMain catches it
                // and shows it in an error box.
                throw new Exception(err);
            }
            //*****************检查软件狗是否被使用过 end***********************

      
            //**********************  检查验证、计算授权用户数和模块  begin **************
            if (crmHaspRunTime.Read(HaspFileId.ReadOnly, out data, out err))
            {

                // The read-only file must hold at least 112 bytes: the 22-byte product record at
                // offset 0, module user counts from offset 22 and the 16-byte validation block at
                // offset 96.
                byte[] buffer1 = new byte[22];//产品注册信息（22字节）
                byte[] buffer2= new byte[16];//加密校验:enctypt(uint64haspkeyid)
                Array.Copy(data, 0, buffer1, 0, buffer1.Length);
                Array.Copy(data, 96, buffer2, 0, buffer2.Length);
                // DogValidate reads its result back from the array it is given, so it works on
                // buffer2, a separate copy of bytes 96–111.
                m_isValidateDog = crmHaspRunTime.DogValidate(buffer2);
                err = System.Text.Encoding.ASCII.GetString(buffer1);
                m_DogNO = err.Substring(0, 10);// 产品序列号 10字节
                // Products are keyed by name with the three-digit code as the value, so the lookup
                // scans values; the codes in the table are distinct, so at most one name matches.
                if (ProdutInfo.ProductinDit.ContainsValue(m_DogNO.Substring(0, 3)))
                {
                    foreach (KeyValuePair<string, string> pairKey in ProdutInfo.ProductinDit)
                    { 
                        if (pairKey.Value == m_DogNO.Substring(0, 3))
                        {
                            m_Product =pairKey.Key;
                        }
                    }
                }
                // Characters 18–21 hold the user count as decimal text; non-numeric text throws
                // FormatException out of the constructor.
                m_UserCount = Convert.ToInt32(err.Substring(18, 4)).ToString();
                

                //T40133 ----------------- begin
                List<featureInfo> fdids = crmHaspRunTime.GetMoreFeatureID();
                // Code 716 selects the per-module layout; any other product uses the single
                // overall licence feature instead.
                if (m_DogNO.Substring(0, 3) == ProdutInfo.ProductinDit["任我行CRM模块产品"])
                {
                    // Two bytes per module: 13 × 2 = 26 bytes copied from offset 22, which are
                    // file bytes 22–47.
                    byte[] buffer3 = new byte[ProdutInfo.MoudleName.Length*2];
                    Array.Copy(data, 22, buffer3, 0, buffer3.Length);
                    foreach (featureInfo info in fdids)
                    {
                        // Feature ids outside 1–13 are skipped, and this bound keeps index
                        // featureid - 1 inside the arrays.
                        if (info.featureid > 0 && info.featureid <= ProdutInfo.MoudleName.Length)
                        {
                            m_MoudleInfo[info.featureid - 1] = true;
                            // Each count is an unsigned 16-bit value in the machine's byte order.
                            // Feature 3, for example, reads buffer3 bytes 4 and 5, which are file
                            // bytes 26 and 27.
                            m_MoudleUser[info.featureid - 1] = BitConverter.ToUInt16(buffer3, (info.featureid - 1) * 2).ToString(); 

                            // For perpetual licences GetMoreFeatureID leaves expired_date null, so
                            // this slot becomes null and prints as blank.
                            m_MoudleExpDate[info.featureid - 1] = info.expired_date;
                            m_MoudleExpired[info.featureid - 1] = info.expired;
                            // Any licence type other than these two leaves the slot's type text
                            // empty.
                            if (info.license_type == Licensetype.conPerpetual)
                            {
                                m_MoudleLicense_type[info.featureid - 1] = "一直有效";
                            }
                            else if (info.license_type == Licensetype.conExpiration)
                            {
                                m_MoudleLicense_type[info.featureid - 1] = "指定日期前有效";
                            }

                        }
                    }
                }
                else
                {
                    if (fdids.Count > 0)
                    {
                        foreach (featureInfo info in fdids)
                        {
                            //60000为授权总到期
                            if (info.featureid == Licensetype.AllMoudleExpirationDate)
                            {
                                // Feature 60000 carries the expiry of the whole licence; if it
                                // appears more than once, the last one read wins.
                                if (info.license_type == Licensetype.conPerpetual)
                                {
                                    m_License_type = "一直有效";
                                }
                                else if (info.license_type == Licensetype.conExpiration)
                                {
                                    m_License_type = "指定日期前有效";
                                } 
                                m_ExpDate = info.expired_date;
                                m_Expired = info.expired;
                            }
                        }
                    }
                }
                //T40133 ----------------- End
            }
            else
            {
                throw new Exception(err);
            }

            //****************** 检查验证、计算授权用户数和模块  end  *********************
        }
    }
}
