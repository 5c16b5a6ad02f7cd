/*
 * Holds the name and display name strings for the SMS service.
 */
namespace ZalvoLio.Frame.Const
{
    public class SMSServiceInfo
    {
        public static string SMSServiceName = "安达CRM手机短信服务";
        public static string SMSDisplayName = "安达CRM手机短信服务";
    }
}
