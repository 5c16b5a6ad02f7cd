/*
 * Maps a row's ID, TemplatID, ColuName, ColuDataName and Remark columns onto the properties of the
 * same names. The parameterless constructor leaves every property null, and the row constructor
 * does the same when given a null row.
 */
namespace ZalvoLio.Model
{
    using System.Data;
    using ZalvoLio.Common.DataReader;

    public class TemplateSnapshot
    {
        public int? ID { get; set; }

        public string TemplatID { get; set; }

        public string ColuName { get; set; }

        public string ColuDataName { get; set; }

        public string Remark { get; set; }

        public TemplateSnapshot()
        { }
        public TemplateSnapshot(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.TemplatID = reader.ReadString("TemplatID");
                this.ColuName = reader.ReadString("ColuName");
                this.ColuDataName = reader.ReadString("ColuDataName");
                this.Remark = reader.ReadString("Remark");
            }
        }
    }
}
