/*
 * Contract for checking a plugin licence; it answers with a PluginValidateResult rather than a
 * plain bool.
 */
namespace ZalvoLio.Frame.Plugin
{
    public interface IPluginValidate
    {
        PluginValidateResult Validate(string LicenseTag, string productTag, string AuthInfo);
    }
}
