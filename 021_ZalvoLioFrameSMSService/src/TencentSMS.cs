/*
 * Sends SMS through a JSON-over-HTTP API and manages its message templates and signatures. Text
 * sends enter through the interface SendSMS, which sends a single number straight away and routes
 * a comma list through BatSendSMS; BatSendSMS cuts the list into chunks of at most 200 for
 * _BatSendSMS. Each request serializes a data object to JSON, writes it into a MemoryStream
 * rewound to the start, and posts it with HttpUtil.HttpPost to a URL that carries the app id and a
 * seven-digit random number. Send requests are signed with the MD5 hex of AppKey plus the phone
 * number(s). Template and signature requests are signed with the SHA-256 hex of an
 * appkey/rand/time string, where the time comes from LocalBaseTime, the only shared static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using System.Security.Cryptography;
using ZalvoLio.Frame.Http;

namespace ZalvoLio.Frame.SMSService
{
    /// <summary>
    /// Only SendSMS, isValid and ValidateContent of the account-style members do work; the account
    /// methods throw, and the remaining members are Tencent-specific send and management calls.
    /// </summary>
    public class TencentSMS : ISMSService
    {
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="SdkAppId"></param>
        /// <param name="AppKey"></param>
        /// <param name="destMobile"></param>
        /// <param name="msgText"></param>
        /// <param name="Err"></param>
        /// <returns></returns>
        public bool SendSMS(string SdkAppId,string AppKey, string destMobile, string msgText, out string Err)
        {
            // A value with no comma, including an empty string, goes to the single-number overload
            // with nationcode left unset. A comma list gets nationcode "86" on every entry; a null
            // destMobile throws NullReferenceException here.
            if (destMobile.IndexOf(',') == -1)
                return SendSMS(SdkAppId, AppKey, new SMSTelnumber() { phone = destMobile }, msgText, out Err, 0);
            else
            {
                List<SMSTelnumber> tels = new List<SMSTelnumber>();
                // String.Split keeps empty entries, so "a,,b" gives three numbers, the middle one
                // empty, and all of them are sent.
                destMobile.Split(',').ToList().ForEach(item =>
                {
                    tels.Add(new SMSTelnumber() { nationcode = "86", phone = item });
                });
                // The interface path always sends type 0; Err carries every collected error
                // message joined by newlines.
                return BatSendSMS(SdkAppId, AppKey, tels, msgText, out Err,0);
            }
        }

        /// <summary>
        /// Reports valid for every instance without checking any setting or credential.
        /// </summary>
        public bool isValid
        {
            get { return true; }
        }


        /// <summary>
        /// This and the following account, balance, charge and password members are not supported
        /// by this class and throw NotImplementedException whenever called.
        /// </summary>
        public bool GetAccountInfo(string Account, string Password, out string Contact, out string Email, out string Company, out string Phone, out string Mobile, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool Register(string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool UpdateAccount(string oldAccount, string oldPassword, string Account, string Password, string Contact, string Email, string Company, string Phone, string Mobile, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool VerifyAccount(string Account, string Password, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool GetBalance(string Account, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool Charge(string Account, string SN, out string Err)
        {
            throw new NotImplementedException();
        }

        public bool UpdatePassword(string Account, string oldPassword, string newPassword, out string Err)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns an empty string for any content, including null.
        /// </summary>
        public string ValidateContent(string content)
        {
            return string.Empty;
        }






        
        /// <summary>
        /// In each URL {0} receives the app id and {1} the seven-digit random number; plain and
        /// template single sends both use sendsmsurl, and both batch sends use sendbatsmsurl.
        /// </summary>
        const string sendsmsurl = "https://yun.tim.qq.com/v3/tlssmssvr/sendsms?sdkappid={0}&random={1}";
        const string sendbatsmsurl = "https://yun.tim.qq.com/v3/tlssmssvr/sendmultisms2?sdkappid={0}&random={1}";
        const string addtemplateurl = "https://yun.tim.qq.com/v3/tlssmssvr/add_template?sdkappid={0}&random={1}";
        const string deltemplateurl = "https://yun.tim.qq.com/v3/tlssmssvr/del_template?sdkappid={0}&random={1}";
        const string querytemplateurl = "https://yun.tim.qq.com/v3/tlssmssvr/get_template?sdkappid={0}&random={1}";
        const string addsignurl = "https://yun.tim.qq.com/v3/tlssmssvr/add_sign?sdkappid={0}&random={1}";
        const string delsignurl = "https://yun.tim.qq.com/v3/tlssmssvr/del_sign?sdkappid={0}&random={1}";
        const string querysignurl = "https://yun.tim.qq.com/v3/tlssmssvr/get_sign?sdkappid={0}&random={1}";
        
        /// <summary>
        /// MD5加密算法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        static string stringMD5(string input)
        {
            // Hashes the UTF-8 bytes and returns 32 lowercase hex characters, which become the sig
            // field of every send request.
            MD5 md5Hash = new MD5CryptoServiceProvider();
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            return byteToHexStr(data);
        }

        /// <summary>
        /// 字节数组转转十六进制字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        static string byteToHexStr(byte[] input)
        {
            // Each byte becomes two lowercase hex digits, so byte 0x0A gives "0a"; a null array
            // gives an empty string.
            string returnStr = "";
            if (input != null)
            {
                for (int i = 0; i < input.Length; i++)
                    returnStr += input[i].ToString("x2");
            }
            return returnStr;
        }

        /// <summary>
        /// The epoch in local time, computed once when the class is first used and shared by both
        /// GetUnixTimestamp overloads, so a local DateTime minus this value gives seconds since the
        /// epoch.
        /// </summary>
        static DateTime LocalBaseTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        /// <summary>
        /// 获得当前时间的Unix时间
        /// </summary>
        /// <returns></returns>
        static long GetUnixTimestamp()
        {
            // Uses local DateTime.Now so that it matches the local form of LocalBaseTime it is
            // subtracted from.
            return GetUnixTimestamp(DateTime.Now);
        }
        /// <summary>
        /// 获得指定时间的Unix时间
        /// </summary>
        /// <returns></returns>
        static long GetUnixTimestamp(DateTime time)
        {
            // The cast truncates toward zero, so a difference of 12.9 seconds gives 12.
            return (long)(time - LocalBaseTime).TotalSeconds;
        }

        /// <summary>
        /// SHA-256 加密算法
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        static string SHA256Encrypt(string str)
        {
            // Gives 64 lowercase hex characters; used only to sign template and signature
            // management requests.
            SHA256 sha256Hash = new SHA256Managed();
            // Convert the input string to a byte array and compute the hash. 
            byte[] data = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(str));

            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data  
            // and format each one as a hexadecimal string. 
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string. 
            return sBuilder.ToString();
        }


        /// <summary>
        /// 单个短信发送
        /// </summary>
        /// <param name="SdkAppId">应用id</param>
        /// <param name="AppKey">应用appkey</param>
        /// <param name="destMobile">待发送用户手机号</param>
        /// <param name="msgText">短信正文</param>
        /// <param name="Err">错误信信息</param>
        /// <param name="smstype">短信类型 0普通短信 1营销短信</param>
        /// <returns></returns>
        public bool SendSMS(string SdkAppId, string AppKey, SMSTelnumber destMobile, string msgText, out string Err, int smstype = 0)
        {
            // The sig covers AppKey followed by the bare phone number, without the nationcode,
            // which is sent as the caller set it.
            SingleSMSData msgData = new SingleSMSData()
            {
                tel = destMobile,
                sig = stringMD5(AppKey + destMobile.phone),
                msg = msgText,
                ext = string.Empty,
                extend = string.Empty,
                type = smstype.ToString()
            };

            string postData = JsonConvert.SerializeObject(msgData);
            Random ra = new Random();
            // Next gives 0 to 999999, the modulo folds that to 0 to 899999, and the offset gives
            // 1000000 to 1899999. For example 950000 % 900000 = 50000, giving 1050000, so the
            // value always has seven digits.
            int rand = ra.Next(1000000) % 900000 + 1000000;
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                // Writing leaves the stream position at the end, so rewinding lets HttpPost read
                // the JSON body from its first byte.
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(sendsmsurl, SdkAppId, rand), strm);
                SendSMSResult result = JsonConvert.DeserializeObject<SendSMSResult>(response);
                Err = result.errmsg;
                // Success depends only on the result field being the string "0"; Err gets the
                // service's errmsg in either case.
                return result.result == "0";
            }
        }

        /// <summary>
        /// 批量短信发送
        /// </summary>
        /// <param name="SdkAppId">应用id</param>
        /// <param name="AppKey">应用appkey</param>
        /// <param name="destMobile">待下发目标手机号</param>
        /// <param name="msgText">短信正文</param>
        /// <param name="Err">错误信信息</param>
        /// <param name="smstype">短信类型 0普通短信 1营销短信</param>
        /// <returns></returns>
        public bool BatSendSMS(string SdkAppId, string AppKey, List<SMSTelnumber> destMobile, string msgText, out string Err, int smstype = 0)
        {
            // Stays true unless a chunk reports failure; later chunks are still sent after an
            // earlier one fails.
            bool allok = true;
            List<string> Errlist = new List<string>();
            // Up to 200 numbers, an empty list included, go out in one request.
            if (destMobile.Count <= 200)
            {
                allok = _BatSendSMS(SdkAppId, AppKey, destMobile, msgText, Errlist, smstype);
            }
            else
            {
                int all = destMobile.Count;
                int i = 0;
                int getcount = 200;
                // Chunk count rounded up: 450 numbers gives 450 / 200 = 2 plus 1 for the
                // remainder, so 3 requests.
                int times = all % getcount == 0 ? all / getcount : all / getcount + 1;
                while (i < times)
                {
                    int a = i * getcount;
                    // Only the last chunk can be short. With 450 numbers, a = 400 and 400 + 200 >
                    // 450, so getcount becomes 50 and GetRange stays inside the list.
                    if (a + getcount > all)
                    {
                        getcount = all - a;
                    }
                    var datatosend = destMobile.GetRange(a, getcount);
                    i++;
                    if (!_BatSendSMS(SdkAppId, AppKey, datatosend, msgText, Errlist, smstype))
                        allok = false;
                }
            }
            // Errors from every chunk end up in one newline-separated string, in chunk order.
            Err = string.Join(Environment.NewLine, Errlist);
            return allok;
        }

        /// <summary>
        /// Sends one chunk and appends any error messages to the caller's list, so the list
        /// collects messages across all chunks of one BatSendSMS call.
        /// </summary>
        private bool _BatSendSMS(string SdkAppId, string AppKey, List<SMSTelnumber> destMobile, string msgText, List<string> Err, int smstype = 0)
        {
            List<string> tel = new List<string>();
            destMobile.ForEach(item =>
            {
                tel.Add(item.phone);
            });
            // The sig covers AppKey followed by the phone numbers joined with commas, in list
            // order. AppKey "k" with phones "1" and "2" signs "k1,2".
            BatSMSData msgData = new BatSMSData()
            {
                tel = destMobile,
                sig = stringMD5(AppKey + String.Join(",",tel)),
                msg = msgText,
                ext = string.Empty,
                extend = string.Empty,
                type = smstype.ToString()
            };

            string postData = JsonConvert.SerializeObject(msgData);
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(sendbatsmsurl, SdkAppId, rand), strm);
                BatSendSMSResult result = JsonConvert.DeserializeObject<BatSendSMSResult>(response);
                // A reply that deserializes to nothing counts as failure, with a fixed message
                // recorded.
                if (result == null)
                {
                    Err.Add("短信发送结果为空");
                    return false;
                }
                else if (result.detail == null || result.detail.Count == 0)
                {
                    Err.Add(result.errmsg);
                    return result.result == "0";
                }
                else
                {
                    // With per-number detail, the chunk succeeds only if each entry's result is
                    // "0"; each failing entry adds its own errmsg.
                    bool allisok = true;
                    result.detail.ForEach(item =>
                    {
                        if (item.result != "0")
                        {
                            Err.Add(item.errmsg);
                            allisok = false;
                        }
                    });
                    return allisok;
                }
            }
        }

        /// <summary>
        /// 使用模版下发短信
        /// </summary>
        /// <param name="SdkApiId">应用id</param>
        /// <param name="AppKey">应用appkey</param>
        /// <param name="templateid">短信模版ID</param>
        /// <param name="destMobile">待发送手机列表</param>
        /// <param name="param">模版参数</param>
        /// <param name="Err">错误信息</param>
        /// <param name="SMSType">短信类型 0普通短信 1营销短信</param>
        /// <returns></returns>
        public static bool SendSMS(string SdkApiId, string AppKey, string destMobile, int templateid, List<string> param, out string Err, int SMSType = 0)
        {
            // The template send always uses nationcode "86" and signs AppKey plus the bare number.
            // It fills tpl_id and param instead of msg and posts to the same URL as a plain single
            // send.
            SingleTemplateSMSData msgData = new SingleTemplateSMSData()
            {
                tel = new SMSTelnumber() { nationcode = "86", phone = destMobile },
                sig = stringMD5(AppKey + destMobile),
                param = param,
                ext = string.Empty,
                extend = string.Empty,
                type = SMSType.ToString(),
                tpl_id = templateid
            };

            string postData = JsonConvert.SerializeObject(msgData);
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(sendsmsurl, SdkApiId, rand), strm);
                SendSMSResult result = JsonConvert.DeserializeObject<SendSMSResult>(response);
                Err = result.errmsg;
                return result.result == "0";
            }
        }

        /// <summary>
        /// 使用模版批量下发短信
        /// </summary>
        /// <param name="SdkApiId">应用id</param>
        /// <param name="AppKey">应用appkey</param>
        /// <param name="destMobile">待发送手机列表</param>
        /// <param name="templateid">短信模版ID</param>
        /// <param name="param">模版参数</param>
        /// <param name="Err">错误信息</param>
        /// <param name="SMSType">短信类型 0普通短信 1营销短信</param>
        /// <returns></returns>
        public static bool SendBatSMS(string SdkApiId, string AppKey, List<string> destMobile, int templateid, List<string> param, out string Err, int SMSType = 0)
        {
            // Every number gets nationcode "86" here, and the list is not chunked. Only the
            // top-level result of the reply is read, as a SendSMSResult, so per-number failures
            // are not reported separately.
            List<SMSTelnumber> tel = new List<SMSTelnumber>();
            destMobile.ForEach(item => {
                tel.Add(new SMSTelnumber() { nationcode = "86", phone = item });
            });
            BatTemplateSMSData msgData = new BatTemplateSMSData()
            {
                tel = tel,
                sig = stringMD5(AppKey + string.Join(",", destMobile)),
                param = param,
                ext = string.Empty,
                extend = string.Empty,
                type = SMSType.ToString(),
                tpl_id = templateid
            };

            string postData = JsonConvert.SerializeObject(msgData);
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(sendbatsmsurl, SdkApiId, rand), strm);
                SendSMSResult result = JsonConvert.DeserializeObject<SendSMSResult>(response);
                Err = result.errmsg;
                return result.result == "0";
            }
        }

        /// <summary>
        /// 添加短信模版
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="TemplateMsg"></param>
        /// <param name="SMSType"></param>
        /// <returns></returns>
        public static AddSMSTemplateResult AddSMSTemplate(string SdkApiId, string AppKey, string TemplateMsg, int SMSType = 0)
        {
            // The management calls share one scheme: the same random number goes in the URL and in
            // the body's rand field, along with the Unix time in seconds.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            // The SHA-256 input joins the key, random number and time. AppKey "k", rand 1050000
            // and time 1500 give "appkey=k&rand=1050000&time=1500".
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);

            // The SMS type is sent as a number here, while the send requests carry it as a string.
            TemplateData msgData = new TemplateData()
            {
                rand = rand.ToString(),
                text = TemplateMsg,
                type = SMSType,
                time = time,
                sig = SHA256Encrypt(str)
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(addtemplateurl, SdkApiId, rand), strm);
                // Returns the deserialized reply as it is, so the caller must check its fields to
                // know whether the template was added.
                return JsonConvert.DeserializeObject<AddSMSTemplateResult>(response);
            }
        }

        /// <summary>
        /// 删除短信模版
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="Templateid"></param>
        /// <returns></returns>
        public static CommonResult DelSMSTemplate(string SdkApiId, string AppKey, List<int> Templateid)
        {
            // Signs the same way as AddSMSTemplate and sends the whole list of template ids in one
            // request.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);
            BatTemplateData msgData = new BatTemplateData()
            {
                rand = rand.ToString(),
                time = time,
                sig = SHA256Encrypt(str),
                tpl_id = Templateid
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(deltemplateurl, SdkApiId, rand), strm);
                // The reply is returned without inspection; success has to be read from the
                // CommonResult fields.
                return JsonConvert.DeserializeObject<CommonResult>(response);
            }
        }

        /// <summary>
        /// 拉取短信模版
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="Templateid"></param>
        /// <returns></returns>
        public static QuerySMSTemplateResult QuerySMSTemplate(string SdkApiId, string AppKey, List<int> Templateid)
        {
            // Same body shape as DelSMSTemplate, posted to the query URL; the list selects which
            // templates are fetched.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);
            BatTemplateData msgData = new BatTemplateData()
            {
                rand = rand.ToString(),
                time = time,
                sig = SHA256Encrypt(str),
                tpl_id = Templateid
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(querytemplateurl, SdkApiId, rand), strm);
                // Returns the template query reply as deserialized, for the caller to read.
                return JsonConvert.DeserializeObject<QuerySMSTemplateResult>(response);
            }
        }

        /// <summary>
        /// 添加短信签名
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="Sign"></param>
        /// <returns></returns>
        public static AddSMSSignResult AddSMSSign(string SdkApiId, string AppKey, string Sign)
        {
            // Signs like the template calls; the signature text goes in the text field.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);

            SignData msgData = new SignData()
            {
                rand = rand.ToString(),
                text = Sign,
                time = time,
                sig = SHA256Encrypt(str)
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(addsignurl, SdkApiId, rand), strm);
                // Returns the add-signature reply without checking its result.
                return JsonConvert.DeserializeObject<AddSMSSignResult>(response);
            }
        }

        /// <summary>
        /// 删除短信签名
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="Signid"></param>
        /// <returns></returns>
        public static CommonResult DelSMSSign(string SdkApiId, string AppKey, List<int> Signid)
        {
            // Sends the list of signature ids as sign_id, signed the same way as the template
            // calls.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);
            BatSignData msgData = new BatSignData()
            {
                rand = rand.ToString(),
                time = time,
                sig = SHA256Encrypt(str),
                sign_id = Signid
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(delsignurl, SdkApiId, rand), strm);
                // The reply is returned as deserialized; the caller checks the result.
                return JsonConvert.DeserializeObject<CommonResult>(response);
            }
        }

        /// <summary>
        /// 拉取短信签名
        /// </summary>
        /// <param name="SdkApiId"></param>
        /// <param name="AppKey"></param>
        /// <param name="Signid"></param>
        /// <returns></returns>
        public static QuerySMSSignResult QuerySMSSign(string SdkApiId, string AppKey, List<int> Signid)
        {
            // Same body as DelSMSSign, posted to the query URL; the list of ids selects the
            // signatures returned.
            Random ra = new Random();
            int rand = ra.Next(1000000) % 900000 + 1000000;
            long time = GetUnixTimestamp();
            string str = string.Format("appkey={0}&rand={1}&time={2}", AppKey, rand, time);
            BatSignData msgData = new BatSignData()
            {
                rand = rand.ToString(),
                time = time,
                sig = SHA256Encrypt(str),
                sign_id = Signid
            };
            string postData = JsonConvert.SerializeObject(msgData);
            using (MemoryStream strm = new MemoryStream())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
                strm.Write(bytes, 0, bytes.Length);
                strm.Seek(0, SeekOrigin.Begin);
                string response = HttpUtil.HttpPost(string.Format(querysignurl, SdkApiId, rand), strm);
                // Returns the signature query reply as deserialized, for the caller to read.
                return JsonConvert.DeserializeObject<QuerySMSSignResult>(response);
            }
        }
    }
}
