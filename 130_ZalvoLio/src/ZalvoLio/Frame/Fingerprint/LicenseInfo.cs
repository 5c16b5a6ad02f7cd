/*
 * Holds licence-wide values plus one MoudleInfo entry per licensed module.
 */
using System.Collections.Generic;

namespace ZalvoLio.Frame.Fingerprint
{
  public class LicenseInfo
  {
    public string authCode;
    public string dogNum;
    public int userAmount;
    public string ExpDate;
    public List<MoudleInfo> MoudleLicense;
  }
}
