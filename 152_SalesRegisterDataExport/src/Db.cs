/*
 * Loads the CRM and ERP connection strings from setup.config in the application base directory and
 * decrypts each one. Derived exporters read both properties once this constructor has run.
 */
using System;
using ZalvoLio.Frame.Config;
using System.IO;
using ZalvoLio.Frame.Common;
using System.Xml.Serialization;

namespace SalesRegisterDataExport
{
    public class Db
    {
        public string CRMConStr { get; set; }
        public string ErpConStr { get; set; }
        public Db()
        {
            
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.config");
            if (!File.Exists(filePath))
            {
                throw new Exception("任我行CRM数据库连接文件" + filePath + "不存在无法启动服务！");
            }
            Setting setting = XmlSerializerHelper<Setting>.GetSettings(filePath);           
            CRMConStr = DbConfig.Decrypt(setting.DBConfigInfo.ConStr);
            // An exception while reading or decrypting the ERP string leaves ErpConStr empty,
            // whereas a missing file or a bad CRM string stops construction.
            try
            {
                ErpConStr = DbConfig.Decrypt(setting.DBConfigInfo.ErpDbConstr);
            }
            catch
            {
                ErpConStr = string.Empty;
            }
        }
    }
}
