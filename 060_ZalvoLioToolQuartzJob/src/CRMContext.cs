/*
 * Holds per-job runtime state: database connection strings, the settings file path, an optional
 * SMS service with its enable flag, the job label and a process flag.
 */
using ZalvoLio.Frame.SMSService;
using Ninject;
using Ninject.Modules;

namespace ZalvoLio.Tool.QuartzJob
{
    public class CRMContext
    {
        public string DbConnectionStr { get; set; }

        public string ErpDbConnectionStr { get; set; }

        public string WebConfig { get; set; }

        public ISMSService SMS { get; set; }

        public bool EabledSMS { get; set; }

        public string Job { get; set; }

        public bool Process { get; set; }
    }
}
