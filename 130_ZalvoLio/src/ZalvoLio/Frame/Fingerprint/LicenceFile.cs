/*
 * Pairs licence text with its signature text as plain fields.
 */
namespace ZalvoLio.Frame.Fingerprint
{
  public class LicenceFile
  {
    public string LicenseInfo;
    public string SignInfo;
  }
}
