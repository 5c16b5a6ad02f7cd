namespace ZalvoLio.Frame.Fingerprint
{
  public class ZalvoLioLicense<T> where T : new()
  {
    private string licenseText;
    private LicenceFile licenceFile;

    public ZalvoLioLicense(bool isfile, string LicenseFile)
    {
    }

    public T License
    {
      get
      {
        return default (T);
      }
    }

    public static string GetLicenseInfo(string LicenseFile)
    {
      return (string) null;
    }

    public bool Verify()
    {
      return true;
    }

    public static string SaveLicenseFile(string FileName, T info, string PrivateKey)
    {
      return (string) null;
    }
  }
}
