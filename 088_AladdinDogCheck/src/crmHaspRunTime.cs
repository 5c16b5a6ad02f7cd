/*
 * Wraps the HASP runtime calls the tool needs. The methods that read key memory or use key crypto
 * log in to the local key with the default feature, do one job and log out in finally. The info
 * queries use Hasp.GetInfo with the same local scope, and GetHaspKeyID and GetMoreFeatureID parse
 * its XML into a key id and a list of featureInfo records. Encrypt and DogValidate form a pair:
 * one encrypts the key id into a 16-byte block, the other decrypts such a block and compares it
 * with the current key id. Most failures come back as false, 0, an empty list or a message, though
 * parsing and file-creation errors can still throw.
 */
using System;

using Aladdin.HASP;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace AladdinDogCheck
{
    /// <summary>
    /// One feature from the key's info XML; expired_date is set only for expiration licences and
    /// otherwise stays null.
    /// </summary>
    class featureInfo { 
        public int featureid ;
        public bool expired;
        public string license_type;
        public string expired_date;
    }

    /// <summary>
    /// 运行时锁操作
    /// </summary>
    class crmHaspRunTime
    {
        /// <summary>
        /// Passed to every Login and GetInfo call in this class.
        /// </summary>
        private const string vendorCode = "VENDOR_CODE_PLACEHOLDER";

        //local 
        public const string scope_local_hl =
               "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"
               + "<haspscope>"
               + "    <hasp type=\"HASP-HL\" >"
               + "        <license_manager hostname=\"localhost\" />"
               + "    </hasp>"
               + "</haspscope>"; 
       
        //create_c2v 
        public const string format_create_c2v =
               "<haspformat format=\"updateinfo\"/>";

        //T40133 增加 特性到期时间
        public const string format_feature =
               "<haspformat root=\"hasp_info\">"
               + "    <feature>"
               + "       <attribute name=\"id\" />"
               + "       <attribute name=\"locked\" />"
               + "       <attribute name=\"expired\" />"
               + "       <attribute name=\"disabled\" />"
               + "       <attribute name=\"usable\" />"
               + "  <element name=\"license\" />"
               + "    </feature>"
               + "</haspformat>";

        //accessible_keys
        public const string format_accessible_keys =
               "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"
               + "<haspformat root=\"hasp_info\">"
               + "    <hasp>"
               + "        <attribute name=\"id\" />"
               + "        <attribute name=\"type\" />"
               + "        <feature>"
               + "            <attribute name=\"id\" />"
               + "        </feature>"
               + "    </hasp>"
               + "</haspformat>";

        /// <summary>
        /// 转化LOCAL时间 unixDateToLocalTimeFormat函数转换结果
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static DateTime HaspTimetoDatetime(double s)
		{
			// Treats s as seconds after 1970-01-01 with no time-zone adjustment, so 86400 gives
			// midnight one day after that start.
			DateTime epoch = new DateTime(1970, 1, 1);
			return epoch.AddSeconds(s);
		}

        /// <summary>
        /// 写狗加密
        /// </summary>
        /// <param name="keyinfo"></param>
        /// <returns></returns>
        public static bool Encrypt(out string keyinfo)
        {
            // Assigned first because out parameters must be set on every path, including the early
            // return on login failure.
            keyinfo = "";
            //默认特性
            HaspFeature feature = HaspFeature.Default;
            //登录
            Hasp hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode, scope_local_hl);
            if (status != HaspStatus.StatusOk || !hasp.IsLoggedIn())
            {
                return false;
            }

            try
            {
                byte[] buffer = new byte[16];
                // Bytes 0–7 hold the key id in the machine's byte order and bytes 8–15 stay zero;
                // DogValidate later compares only the first 8.
                BitConverter.GetBytes(GetHaspKeyID()).CopyTo(buffer, 0);

                status = hasp.Encrypt(buffer);
                // The Base64 text is taken from buffer after Encrypt returns, and keyinfo is
                // filled even when the status is not OK, though the method then returns false.
                keyinfo = Convert.ToBase64String(buffer);
                return (status == HaspStatus.StatusOk);
            }
            catch
            {
                return false;
            }
            finally
            {
                //退出
                hasp.Logout();
            }
        }

        /// <summary>
        /// 狗验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool DogValidate(byte[] data)
        {
            //默认特性
            HaspFeature feature = HaspFeature.Default;
            //登录
            Hasp hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode, scope_local_hl);
            if (status != HaspStatus.StatusOk || !hasp.IsLoggedIn())
            {
                return false;
            }

            try
            {
                //解密
                status = hasp.Decrypt(data);
                // The first 8 bytes after decryption must equal the id GetHaspKeyID returns now;
                // any decrypt failure or exception gives false.
                if (status == HaspStatus.StatusOk)
                {
                    //解密成功
                    ulong val = BitConverter.ToUInt64(data, 0);
                    return (val == GetHaspKeyID());
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                //退出
                hasp.Logout();
            }
        }
       
        /// <summary>
        /// 创建C2V(需要验证和激活的)
        /// </summary>
        public static string GetUpdateInfo(ref bool isOk)
        {
            string c2v = "";
            //先暂时为local
            HaspStatus status=Hasp.GetInfo(scope_local_hl, format_create_c2v, vendorCode, ref c2v);
            // Success is reported through isOk; on failure the returned text is whatever GetInfo
            // left in c2v, which starts empty.
            isOk = (status == HaspStatus.StatusOk);
            return c2v;
        }

        /// <summary>
        /// 写入使用读开始日期
        /// </summary>
        /// <param name="startUse"></param>
        /// <returns></returns>
        public static bool WriteUseInfo(DateTime startUse)
        {
            //默认特性
            HaspFeature feature = HaspFeature.Default;
            //登录
            Hasp hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode, scope_local_hl);
            if (status != HaspStatus.StatusOk || !hasp.IsLoggedIn())
            {
                return false;
            }

            try
            {
                //打开指定文件
                HaspFile file = hasp.GetFile(HaspFileId.ReadWrite);
                if (!file.IsLoggedIn())
                {
                    return false;
                }

                // Builds "TR" followed by yyyy-MM-dd with a zero-padded month and day, 12 bytes
                // for a four-digit year, the size of the usage field DogInfo reads at offset 0.
                string TRDate = "TR" + startUse.Year + "-" + startUse.Month.ToString().PadLeft(2, '0') + "-" + startUse.Day.ToString().PadLeft(2, '0');
                byte[] data = System.Text.Encoding.UTF8.GetBytes(TRDate);

                // Writes from position 0, overwriting only those first bytes and leaving the
                // registration field at offset 12 untouched.
                file.FilePos = 0;
                // status still holds the successful login status here, so this returns true only
                // when Write also returns StatusOk.
                return (status == file.Write(data, 0, data.Length));
            }
            catch
            {
                return false;
            }
            finally
            {
                //退出
                hasp.Logout();
            }
        }

        public static ulong GetHaspKeyID()
        {
            string info = string.Empty;
            HaspFeature feature = HaspFeature.Default;
            // Asks for every key reachable in the local scope with its id, type and feature ids; a
            // failed query gives 0.
            HaspStatus status = Hasp.GetInfo(scope_local_hl, format_accessible_keys, vendorCode, ref info);
            if (status != HaspStatus.StatusOk)
            {
                return 0;
            }
            string xml = info;
            XmlTextReader XT = new XmlTextReader(new StringReader(xml));
            // Stops the reader from resolving external resources referenced by the returned XML.
            XT.XmlResolver = null;
            bool IsFind = false;
            string id = "";
            // Takes the first hasp element with a non-blank id, so when several keys are attached,
            // the first one listed is used.
            while (XT.Read() && !IsFind)
            {
                if (XT.Name == "hasp")
                {
                    if (XT.NodeType == XmlNodeType.Element)
                    {
                        // If the attribute is missing, the reader stays on the element, whose name
                        // is still "hasp", so the name check below skips it.
                        XT.MoveToAttribute("id");
                        if (XT.Name == "id" && XT.Value.Trim() != "")
                        {
                            id = XT.Value;
                            IsFind = true;
                            break;
                        }
                    }
                }
            }
            if (id == "")
            {
                return 0;
            }
            // The id is decimal text; a value that is not a valid unsigned 64-bit number throws
            // here.
            ulong mk = Convert.ToUInt64(id);
            return mk;
        }

        /// <summary>
        /// 获取特性ID列表
        /// </summary>
        /// <returns></returns>
        public static List<featureInfo > GetMoreFeatureID()
        {
            string info = string.Empty;
            HaspFeature feature = HaspFeature.Default;
            // When GetInfo fails, an empty list is returned rather than null, so callers can loop
            // over the result directly.
            HaspStatus status = Hasp.GetInfo(scope_local_hl, format_feature, vendorCode, ref info);
            List<featureInfo> featureids = new List<featureInfo>();
            if (status != HaspStatus.StatusOk)
            {
                return featureids;
            }

             XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(info);
            // Selects the feature elements directly under the hasp_info root named in
            // format_feature.
            XmlNodeList xnlist = xmldoc.SelectNodes("hasp_info/feature");
            for (int i = 0; i < xnlist.Count; i++)
            {
                featureInfo fatureinfo = new featureInfo();
                fatureinfo.featureid = Convert.ToInt32(xnlist[i].Attributes["id"].Value);
                // expired is parsed from text such as "true" or "false", which Convert.ToBoolean
                // accepts in either case.
                fatureinfo.expired=Convert.ToBoolean(xnlist[i].Attributes["expired"].Value);
                fatureinfo.license_type = xnlist[i].SelectSingleNode("license/license_type").FirstChild.Value;
                if (fatureinfo.license_type == Licensetype.conExpiration)
                {
                    double lic_date;
                    // exp_date is read as seconds since 1970 and shown as a short date in the
                    // current culture; text that does not parse becomes a fixed invalid-date
                    // marker.
                    if (double.TryParse(xnlist[i].SelectSingleNode("license/exp_date").FirstChild.Value, out lic_date))
                    {
                        fatureinfo.expired_date = HaspTimetoDatetime(lic_date).ToShortDateString();
                    }
                    else
                    {
                        fatureinfo.expired_date = "日期无效";
                    }
                }
                featureids.Add(fatureinfo);
            }
            return featureids;
        }

        /// <summary>
        /// 读取指定序列号的信息
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static bool Read(HaspFileId fileId, out byte[] data, out string ErrMsg)
        {
            // Both outs are set up front so every return path has them; data stays null on any
            // failure before the read.
            ErrMsg = "";
            data = null;
                       
            //默认特性
            HaspFeature feature = HaspFeature.Default;
            //登录
            Hasp hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode, scope_local_hl);
            if (status != HaspStatus.StatusOk || !hasp.IsLoggedIn())
            {
                // Every login failure is reported as no key found, whatever the actual status.
                ErrMsg = "没有发现软件狗！";
                return false;
            }

            try
            {
                //打开指定文件
                HaspFile file = hasp.GetFile(fileId);
                if (!file.IsLoggedIn())
                {
                    ErrMsg = "取狗信息失败！";
                    return false;
                }
                int len = 0;
                //获取文件内容长度
                status = file.FileSize(ref len);
                if (status != HaspStatus.StatusOk)
                {
                    ErrMsg = "取狗信息失败！";
                    return false;
                }

                // The buffer is sized from FileSize, so callers get exactly as many bytes as the
                // key file holds.
                data = new byte[len];
                //获取文件内容
                status = file.Read(data, 0, data.Length);
                if (status != HaspStatus.StatusOk)
                {
                    ErrMsg = "取狗信息失败！";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from the HASP calls become a false result with the exception text
                // appended, so callers only need to check the return value.
                ErrMsg = "取狗信息失败" + ":" + e.Message;
                return false;
            }
            finally
            {
                //退出
                hasp.Logout();
            }
        }
      
        public static bool store_file(string buffer, string filename)
        {
            // FileMode.Create replaces an existing file; a failure here, such as a bad path,
            // throws to the caller instead of returning false.
            FileStream f = new FileStream(filename, FileMode.Create);
            if (f == null)
            {
                return false;
            }
            try
            {
                //写入数据
                byte[] sBuffer = System.Text.Encoding.ASCII.GetBytes(buffer);

                // buffer.Length equals sBuffer's length because ASCII encoding gives one byte per
                // character; any non-ASCII character is stored as '?'.
                f.Write(sBuffer, 0, buffer.Length);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                //关闭文件
                f.Close();
            }
        }
    }
}
