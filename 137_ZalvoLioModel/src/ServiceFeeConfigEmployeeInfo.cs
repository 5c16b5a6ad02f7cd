/*
 * Holds one employee entry of a service-fee configuration, read from a DataRow with its type
 * column cast to FlowCoEmployeeType.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费配置员工信息
    /// </summary>
    public class ServiceFeeConfigEmployeeInfo
    {
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 员工TypeId
        /// </summary>
        public string EmployeeTypeId { get; set; }

        /// <summary>
        /// 员工类型
        /// </summary>
        public FlowCoEmployeeType EmployeeType { get; set; }

        public ServiceFeeConfigEmployeeInfo()
        { }

        public ServiceFeeConfigEmployeeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.EmployeeTypeId = reader.ReadString("EmployeeTypeId");
                // Reading .Value requires a non-null EmployeeType column, since a null result
                // throws InvalidOperationException. Any non-null int is cast without checking that
                // it names a member.
                this.EmployeeType = (FlowCoEmployeeType)reader.ReadInt("EmployeeType").Value;
            }
        }
    }
}
