/*
 * Settings for importing customers from an Excel file: the file path and format, the class,
 * department and creator strings, and switches for automatic customer codes and classifications.
 * Further options cover duplicate codes and names, the target database and missing linkman
 * classes. The ids of departments, manager and users are set on the imported customers. Every bool
 * option defaults to false, so each one is off unless set.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（ImportCustomerSettingInfo）
    /// </summary>
    [Serializable]
    public class ImportCustomerSettingInfo
    {
        public bool AutoCreateInterunitCode { get; set; }

        public string BasicClass { get; set; }

        public string BelongToDepartment { get; set; }

        public bool Classification1 { get; set; }

        public bool Classification2 { get; set; }

        public bool Classification3 { get; set; }

        public bool Classification4 { get; set; }

        public bool Classification6 { get; set; }

        public bool Classification7 { get; set; }

        public bool Classification8 { get; set; }

        public string Creator { get; set; }

        /// <summary>
        /// ExcelFormat is not nullable, so it holds the enum default when the caller does not
        /// choose a format.
        /// </summary>
        public ExcelFormatType ExcelFormat { get; set; }

        public string Style { get; set; }

        public string XlsFilePath { get; set; }

        // 以下为桌面数据导入（078）用到的设置
        /// <summary>
        /// 客户编号重复时继续导入
        /// </summary>
        public bool Code { get; set; }

        /// <summary>
        /// 客户名称重复时继续导入
        /// </summary>
        public bool Name { get; set; }

        /// <summary>
        /// 导入的CRM数据库名
        /// </summary>
        public string Dbname { get; set; }

        /// <summary>
        /// 联系人分类不存在时自动新增
        /// </summary>
        public bool LinkManClass { get; set; }

        // 以下为 062 的客户导入用到的设置：所属部门1-4、负责人、使用人1-2
        public string Department1 { get; set; }

        public string Department2 { get; set; }

        public string Department3 { get; set; }

        public string Department4 { get; set; }

        public string ManagerTypeID { get; set; }

        public string UserTypeID1 { get; set; }

        public string UserTypeID2 { get; set; }
    }
}
