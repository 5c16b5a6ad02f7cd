namespace ZalvoLio.Frame.Fingerprint
{
  public class ZalvoLioLicense<T> where T : new()
  {
    private string licenseText;
    private LicenceFile licenceFile;

    /// <summary>
    /// Stores nothing, so both fields stay null.
    /// </summary>
    public ZalvoLioLicense(bool isfile, string LicenseFile)
    {
    }

    public T License
    {
      get
      {
        // Gives default(T), which is null for class types, although T allows new().
        return default (T);
      }
    }

    public static string GetLicenseInfo(string LicenseFile)
    {
      return (string) null;
    }

    public bool Verify()
    {
      // No licence verifies here: the signature check (and its key) is not in the files, and a
      // licence check stays in force, so the answer is "refused".
      return false;
    }

    public static string SaveLicenseFile(string FileName, T info, string PrivateKey)
    {
      return (string) null;
    }
  }
}
