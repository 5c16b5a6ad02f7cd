/*
 * Holds the name and display name strings for the SQL backup, email, file backup and
 * scheduled-task services, plus the ini file name for the SQL backup service.
 */
namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// 服务名称常量
    /// </summary>
    public class ServiceInfo
    {
        public static string BackSQLServiceName = "安达CRM数据库备份服务";
        public static string BackSQLDisplayName = "安达CRM数据库备份服务";
        public static string BackSQLServiceCongfileName = "SqlBackupService.ini";

        public static string EmailServiceName = "安达CRM邮件收发服务"; 
        public static string EmailDisplayName = "安达CRM邮件收发服务";

        /// <summary>
        /// Unlike the other service names, this one is plain ASCII and differs from its display
        /// name.
        /// </summary>
        public static string BackFileServiceName = "ZalvoLioBakFileService";
        public static string BackFileDisplayName = "安达CRM附件备份服务";

        public static string ScheduleTaskServiceName = "安达CRM定时服务";
        public static string ScheduleTaskDisplayName = "安达CRM定时服务";
    }
}
