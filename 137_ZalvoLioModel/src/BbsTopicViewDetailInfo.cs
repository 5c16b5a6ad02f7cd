/*
 * Maps one DataRow to a flat record of a person's type, name, phone, department and read state,
 * reading each column by name through the shared field reader.
 */
namespace ZalvoLio.Model
{
    using System.Data;
    using ZalvoLio.Common.DataReader;

    public class BbsTopicViewDetailInfo
    {
        public BbsTopicViewDetailInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property at its default; otherwise each column named after a
        /// property is read once into it.
        /// </summary>
        public BbsTopicViewDetailInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
                this.MobilePhone = reader.ReadString("MobilePhone");
                this.DepartmentTypeID = reader.ReadString("DepartmentTypeID");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.IsRead = reader.ReadBool("IsRead");
            }
        }

        public string TypeID { get; set; }

        public string Name { get; set; }

        public string MobilePhone { get; set; }

        public string DepartmentTypeID { get; set; }

        public string DepartmentName { get; set; }

        public bool? IsRead { get; set; }
    }
}
