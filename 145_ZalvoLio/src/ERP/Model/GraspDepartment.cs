/*
 * Maps one department row to an object holding its full name and the type id used for department
 * statistics, read through a field reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspDepartment
    {
        public string DfullName { get; set; }
        /// <summary>
        /// TypeId 用于部门统计
        /// </summary>
        public string DtypeId { get; set; }
        public string Dname { get; set; }

        public GraspDepartment()
        {
        }

        public GraspDepartment(System.Data.DataRow row)
        {
            // With a null row, both fields read here stay null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.DfullName = reader.ReadString("dfullname");
                this.DtypeId = reader.ReadString("dtypeId");
            }
        }
    }
}
