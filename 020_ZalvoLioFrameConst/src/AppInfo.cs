/*
 * Shared constants: an RSA public key in XML key-value form, a web root folder name, a license
 * file name, and two license type strings.
 */
namespace ZalvoLio.Frame.Const
{
    public class AppInfo
    {
        /// <summary>
        /// Unlike the other members this is a mutable static field, so any code can reassign it at
        /// runtime.
        /// </summary>
        public static string LicensePublicKey = "<RSAKeyValue><Modulus>omZt5I9XaTM9r7edeZ6PoKreyCu2xcEn3bUH4HX8OWasb9DENeTnK55KNLCO/Pg/QBsaU6dtfa01vfAt5HuTj+TIMYY7sKrc5X/mqZiphv1a5EXIvd/mSzS3pwEF6t/qNIlOYB07DzlRI/HbcCKPTopIuf/UIhKlTcRfYUZCFfE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public const string AppWebRoot = "webroot";

        public const string CRMlicenseFileName = "CRMlicense.sn";
    }

    public class LicenseType
    {

        public const string conPerpetual = "perpetual";
        public const string conExpiration = "expiration";
    }
}
