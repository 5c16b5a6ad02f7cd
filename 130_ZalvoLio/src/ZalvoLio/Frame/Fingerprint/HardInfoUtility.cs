/*
 * Exposes one public static GetFingerPrint call over private helpers for three hardware
 * identifiers and a property query with or without a condition; every shown body returns null.
 */
namespace ZalvoLio.Frame.Fingerprint
{
  public class HardInfoUtility
  {
    private static string GetFirstHardwareId()
    {
      return (string) null;
    }

    private static string QueryProperty(string source, string property, string condition)
    {
      return (string) null;
    }

    private static string QueryProperty(string source, string property)
    {
      return (string) null;
    }

    private static string GetSecondHardwareId()
    {
      return (string) null;
    }

    private static string GetThirdHardwareId()
    {
      return (string) null;
    }

    public static string GetFingerPrint()
    {
      return (string) null;
    }
  }
}
