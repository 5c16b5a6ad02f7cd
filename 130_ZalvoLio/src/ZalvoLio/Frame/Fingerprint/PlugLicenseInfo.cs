/*
 * Holds an authCode and a public CRLF separator constant, PlugLicenseInfoSep.
 */
namespace ZalvoLio.Frame.Fingerprint
{
  public class PlugLicenseInfo
  {
    public const string PlugLicenseInfoSep = "\r\n";
    public string authCode;
  }
}
