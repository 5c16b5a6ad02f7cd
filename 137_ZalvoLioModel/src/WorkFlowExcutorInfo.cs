/*
 * Holds one workflow executor's id, name, integer opinion, style, remark and last change time,
 * read from row columns of the same names or left unset.
 */
namespace ZalvoLio.Model
{
    using System;
    using System.Data;
    using ZalvoLio.Common.DataReader;

    public class WorkFlowExcutorInfo
    {
        public string EmployeeTypeID { get; set; }

        public string Name { get; set; }

        public int? Opinion { get; set; }

        public string Style { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string Remark { get; set; }

        public WorkFlowExcutorInfo()
        { }

        public WorkFlowExcutorInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.Name = reader.ReadString("Name");
                this.Opinion = reader.ReadInt("Opinion");
                // Only Style is trimmed of surrounding whitespace; Trim is called on the read
                // value directly, so a null Style would throw NullReferenceException.
                this.Style = reader.ReadString("Style").Trim();
                this.Remark = reader.ReadString("Remark");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
            }
        }
    }
}
