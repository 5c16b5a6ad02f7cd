using System.Collections.Generic;

namespace ZalvoLio.Frame.SMSService
{
    // Request bodies and replies of the cloud SMS HTTP API that TencentSMS posts and reads as JSON;
    // the property names are the API's field names.

    /// <summary>
    /// 单发短信请求
    /// </summary>
    public class SingleSMSData
    {
        public SMSTelnumber tel { get; set; }
        /// <summary>
        /// MD5(appkey + 手机号)
        /// </summary>
        public string sig { get; set; }
        public string msg { get; set; }
        public string ext { get; set; }
        public string extend { get; set; }
        /// <summary>
        /// 短信类型 0普通短信 1营销短信
        /// </summary>
        public string type { get; set; }
    }

    /// <summary>
    /// 群发短信请求
    /// </summary>
    public class BatSMSData
    {
        public List<SMSTelnumber> tel { get; set; }
        /// <summary>
        /// MD5(appkey + 以逗号连接的手机号)
        /// </summary>
        public string sig { get; set; }
        public string msg { get; set; }
        public string ext { get; set; }
        public string extend { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// 模版单发短信请求
    /// </summary>
    public class SingleTemplateSMSData
    {
        public SMSTelnumber tel { get; set; }
        public string sig { get; set; }
        /// <summary>
        /// 模版参数
        /// </summary>
        public List<string> param { get; set; }
        public string ext { get; set; }
        public string extend { get; set; }
        public string type { get; set; }
        /// <summary>
        /// 模版ID
        /// </summary>
        public int tpl_id { get; set; }
    }

    /// <summary>
    /// 模版群发短信请求
    /// </summary>
    public class BatTemplateSMSData
    {
        public List<SMSTelnumber> tel { get; set; }
        public string sig { get; set; }
        public List<string> param { get; set; }
        public string ext { get; set; }
        public string extend { get; set; }
        public string type { get; set; }
        public int tpl_id { get; set; }
    }

    /// <summary>
    /// 添加短信模版请求
    /// </summary>
    public class TemplateData
    {
        public string rand { get; set; }
        public string text { get; set; }
        public int type { get; set; }
        /// <summary>
        /// Unix时间(秒)
        /// </summary>
        public long time { get; set; }
        /// <summary>
        /// SHA256("appkey=..&amp;rand=..&amp;time=..")
        /// </summary>
        public string sig { get; set; }
    }

    /// <summary>
    /// 删除/拉取短信模版请求
    /// </summary>
    public class BatTemplateData
    {
        public string rand { get; set; }
        public long time { get; set; }
        public string sig { get; set; }
        public List<int> tpl_id { get; set; }
    }

    /// <summary>
    /// 添加短信签名请求
    /// </summary>
    public class SignData
    {
        public string rand { get; set; }
        public string text { get; set; }
        public long time { get; set; }
        public string sig { get; set; }
    }

    /// <summary>
    /// 删除/拉取短信签名请求
    /// </summary>
    public class BatSignData
    {
        public string rand { get; set; }
        public long time { get; set; }
        public string sig { get; set; }
        public List<int> sign_id { get; set; }
    }

    /// <summary>
    /// 短信发送结果; result "0" is success.
    /// </summary>
    public class SendSMSResult
    {
        public string result { get; set; }
        public string errmsg { get; set; }
    }

    /// <summary>
    /// 群发短信结果, with one detail per number.
    /// </summary>
    public class BatSendSMSResult
    {
        public string result { get; set; }
        public string errmsg { get; set; }
        public List<SendSMSResult> detail { get; set; }
    }

    /// <summary>
    /// 模版、签名管理结果; result 0 is success.
    /// </summary>
    public class SMSTemplateResult
    {
        public int result { get; set; }
    }

    /// <summary>
    /// 删除模版或签名的结果
    /// </summary>
    public class CommonResult : SMSTemplateResult
    {
    }

    /// <summary>
    /// 短信模版
    /// </summary>
    public class SMSTemplateInfo
    {
        /// <summary>
        /// 模版ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int status { get; set; }
    }

    /// <summary>
    /// 添加短信模版的结果
    /// </summary>
    public class AddSMSTemplateResult : SMSTemplateResult
    {
        public SMSTemplateInfo data { get; set; }
    }

    /// <summary>
    /// 拉取短信模版的结果
    /// </summary>
    public class QuerySMSTemplateResult : SMSTemplateResult
    {
        public List<SMSTemplateInfo> data { get; set; }
    }

    /// <summary>
    /// 短信签名
    /// </summary>
    public class SMSSignInfo
    {
        /// <summary>
        /// 签名ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 签名内容
        /// </summary>
        public string text { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int status { get; set; }
    }

    /// <summary>
    /// 添加短信签名的结果
    /// </summary>
    public class AddSMSSignResult : SMSTemplateResult
    {
        public SMSSignInfo data { get; set; }
    }

    /// <summary>
    /// 拉取短信签名的结果
    /// </summary>
    public class QuerySMSSignResult : SMSTemplateResult
    {
        public List<SMSSignInfo> data { get; set; }
    }
}
