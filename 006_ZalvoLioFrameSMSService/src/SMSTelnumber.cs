/*
 * Pairs a destination phone number with a nation code, for the SMSTelnumber-based send overloads.
 */
namespace ZalvoLio.Frame.SMSService
{
    public class SMSTelnumber
    {
        /// <summary>
        /// 国际码默认中国
        /// </summary>
        public string nationcode { get; set; }
        public string phone { get; set; }

        public SMSTelnumber()
        {
            nationcode = "86";
        }
    }
}
