/*
 * Holds a validation outcome: the licence tag and which PluginInvalidateType case applied.
 */
namespace ZalvoLio.Frame.Plugin
{
    public class PluginValidateResult
    {
        public string LicenseTag
        { get; set; }

        public PluginInvalidateType PluginInvalidateType
        { get; set; }
    }
}
