/*
 * Holds fixed name strings for several background services: each has a service name and a display
 * name, and two also have an .ini file name. Because the fields are static readonly rather than
 * const, callers read the values at run time instead of compiling copies into their own code.
 */
using System;

namespace ServiceConst
{
    public class ServiceInfo
    {
        //数据库备份服务相关信息
        public static readonly String BackSQLServiceName = "FabrikamCRM数据库备份服务";
        public static readonly String BackSQLDisplayName = "FabrikamCRM数据库备份服务";
        public static readonly String BackSQLServiceCongfileName = "SqlBackupService.ini";

        //附件备份服务相关信息
        public static readonly String BackFileServiceName = "FabrikamCRMBakFileService";
        public static readonly String BackFileDisplayName = "FabrikamCRM附件备份服务";

        //定时服务相关信息
        public static readonly String ScheduleTaskServiceName = "FabrikamCRM定时服务";
        public static readonly String ScheduleTaskDisplayName = "FabrikamCRM定时服务";

        //全文检索服务相关信息
        public static readonly String FullIndexServiceName = "FabrikamCRM任我搜索引服务";
        public static readonly String FullIndexServiceDisplayName = "FabrikamCRM任我搜索引服务";

        //即时通讯服务相关信息
        public static readonly String ImServiceName = "FabrikamCRM即时通讯服务器";
        public static readonly String ImServiceDisplayName = "FabrikamCRM即时通讯服务器";
        public static readonly String ImServiceIni = "ImServer.ini";
    }
}
