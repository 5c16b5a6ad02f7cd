/*
 * Holds one employee's points entry, built from a data row: name, TypeID, department, duty and the
 * points total, plus a head-picture URL taken from either the stored picture column or the
 * employee's TypeID. A null row leaves every property at its default.
 */
namespace ZalvoLio.Model
{
    using ZalvoLio.Common.DataReader;
    using System.Data;

    public class EmployeeIntegralInfo
    {
        public EmployeeIntegralInfo()
        {
        }

        public EmployeeIntegralInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("Name");
                this.TypeID = reader.ReadString("TypeID");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.Duty = reader.ReadString("Duty");
                // ReadFloat yields a nullable float, and .Value throws InvalidOperationException
                // when the Integral column gives no value.
                this.Integral = reader.ReadFloat("Integral").Value;
                // A blank or missing file90 falls back to the picture view keyed by TypeID, e.g.
                // TypeID E01 gives /Common/PictureView/?biztype=HeadPicture&typeid=E01. Otherwise
                // the stored file90 text is passed on as picurl.
                if (string.IsNullOrWhiteSpace(reader.ReadString("file90")))
                {
                    this.HeadPicture = "/Common/PictureView/?biztype=HeadPicture&typeid=" + this.TypeID;
                }
                else
                {
                    this.HeadPicture = string.Format("/Common/PictureView1/?picurl={0}", reader.ReadString("file90"));
                }
            }
        }

        public string HeadPicture { get; set; }

        public float Integral { get; set; }

        public string Name { get; set; }

        public string Department { get; set; }

        public string Duty { get; set; }

        public string DepartmentName { get; set; }

        public string TypeID { get; set; }
    }
}
