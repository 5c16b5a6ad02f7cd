/*
 * Contract for registering a plugin licence; it returns success as a bool and gives failure text
 * through ErrMsg.
 */
namespace ZalvoLio.Frame.Plugin
{
    public interface IPluginRegister
    {
        bool RegisterPlugin(string LicenseTag, string productTag, string AuthInfo, string CrmLicenseKey, string oldLicenseTag, out string ErrMsg);
    }
}
