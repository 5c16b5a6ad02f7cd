/*
 * Loads the CRM and ERP connection strings when the object is constructed. It reads setup.config
 * from the application base directory, deserializes it into a Setting and decrypts both entries
 * with DbConfig.Decrypt. Subclasses can use both properties in their own constructors, because
 * this constructor runs first.
 */
using System.IO;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using Microsoft.Win32;

namespace SalesRegisterDataExport
{
    public class Db
    {
        /// <summary>
        /// 获取crm连接字词串。
        /// </summary>
        public string CRMConStr { get; set; }

        /// <summary>
        /// 获取ERP连接字词串。
        /// </summary>
        public string ErpConStr { get; set; }
        public Db()
        {
            string fileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.config");


            // A missing config file stops construction, so no instance exists without a CRM
            // connection string.
            if (!File.Exists(fileFullName))
            {
                throw new Exception("示例CRM数据库连接文件" + fileFullName + "不存在无法启动服务！");
            }
            Setting settingSection = XmlSerializerHelper<Setting>.GetSettings(fileFullName);
            this.CRMConStr = DbConfig.Decrypt(settingSection.DBConfigInfo.ConStr);
            try
            {
                this.ErpConStr =DbConfig.Decrypt(settingSection.DBConfigInfo.ErpDbConstr);
            }
            catch
            {
                // An ERP entry that fails to decrypt does not abort construction; ErpConStr
                // becomes empty instead.
                this.ErpConStr = string.Empty;
            }
        }
    }


}
