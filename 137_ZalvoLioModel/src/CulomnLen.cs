/*
 * Holds Length, Xusertype and the field and tag values read from a DataRow.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class CulomnLen
    {
        public int? Length { get; set; }

        public int? Xusertype { get; set; }

        public string CoTableField { set; get; }

        public string TagobjectValue { set; get; }

        public string TagObjectName { set; get; }

        public string OldTagObjectName { set; get; }

        public CulomnLen()
        { }

        public CulomnLen(DataRow row)
        {
            var reader = DbFieldReaderFactory.CreateReader(row);
            // A null row leaves every property null.
            if (row != null)
            {
                // Length comes from the lowercase length column; TagObjectName is not read here
                // and stays null after this constructor.
                Length = reader.ReadInt("length");
                Xusertype = reader.ReadInt("Xusertype");
                CoTableField = reader.ReadString("CoTableField");
                TagobjectValue = reader.ReadString("TagobjectValue");
                OldTagObjectName = reader.ReadString("OldTagObjectName");
            }
        }
    }
}
