/*
 * Holds one alert count line for a business object, read from a DataRow whose column names differ
 * from the property names.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class SystemAlertCountInfo
    {
        public string CoObjectTypeID { get; set; }

        public string CoObjectName { get; set; }

        public int CoCount { get; set; }

        public SystemAlertType AlertType { get; set; }
        public string Subject { get; set; }//提醒标题

        public string EmployeeName { get; set; }//员工姓名
        /// <summary>
        /// 员工类型
        /// </summary>
        public string EmployeeTypeID { get; set; }
        
        public SystemAlertCountInfo()
        { }

        public SystemAlertCountInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // The typeid, stylename and alertcount columns feed CoObjectTypeID, CoObjectName
                // and CoCount.
                CoObjectTypeID = reader.ReadString("typeid");
                CoObjectName = reader.ReadString("stylename");
                var num = reader.ReadInt("alertcount");
                // A null count gives 0.
                CoCount = num.HasValue ? num.Value : 0;
                num = reader.ReadInt("AlertType");
                // A null AlertType is cast from 0, and any other int is cast to SystemAlertType
                // without a range check.
                AlertType = (SystemAlertType)(num.HasValue ? num.Value : 0);
                Subject = reader.ReadString("Subject");
                EmployeeName = reader.ReadString("EmployeeName");
                EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            }
        }
    }
}
