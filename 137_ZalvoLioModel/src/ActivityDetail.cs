/*
 * Extends the activity record with a description and replacement fields read from a data row,
 * after the base constructor has read the shared activity columns.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class ActivityDetail : ActivityInfo
    {
        public string Description { get; set; }

        public string Replacement { get; set; }

        public string ReplacementName { get; set; }
        public ActivityDetail() { }


        public ActivityDetail(DataRow row)
            : base(row)
        {
            // A null row leaves the three added properties null; the base constructor still
            // receives that null row.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.Description = reader.ReadString("description");
                this.Replacement = reader.ReadString("Replacement");
                this.ReplacementName = reader.ReadString("ReplacementName");
            }
        }
    }
}
