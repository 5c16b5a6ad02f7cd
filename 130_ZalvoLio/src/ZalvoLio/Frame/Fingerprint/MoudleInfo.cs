/*
 * Per-module licence terms: module number, user count, expiry and type.
 */
namespace ZalvoLio.Frame.Fingerprint
{
  public class MoudleInfo
  {
    public int MoudleNumber;
    public int MoudleUserCount;
    public string MoudleExpDate;
    public string MoudleLicense_type;
  }
}
