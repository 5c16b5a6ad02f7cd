using System.ServiceModel;
using ZalvoLio.Frame.Plugin;


namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 插件授权服务
    /// </summary>
    [ServiceContract]
    public interface IPluginValidateService
    {
        /// <summary>
        /// 授权一个ZalvoLio插件
        /// </summary>
        /// <param name="CrmLicenseKey">用户CrmLicenseKey授权码</param>
        /// <param name="AuthCode">插件授权码</param>
        /// <param name="oldLicenseTag">原来的授权(一般针对更新或从目标序列号升级到目标版本的序列号)</param>
        /// <param name="ErrMsg">授权失败时的错误信息</param>
        [OperationContract]
        bool PlugRegist(string LicenseTag,string productTag,string AuthCode,string CrmLicenseKey,string oldLicenseTag, out string ErrMsg);
        /// <summary>
        /// 验证是否存在授权码
        /// </summary>
        [OperationContract]
        PluginValidateResult PlugValidate(string LicenseTag, string productTag, string AuthCode);
    }
}
