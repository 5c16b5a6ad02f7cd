/*
 * Represents one entry line of a payment grid, built from a DataRow through the shared field
 * reader. Strings are copied as read, the two quantities go into ints and the five money values
 * into decimals, each assigned only when the reader returns a value. The column set and read order
 * are identical to K3GridIncome, so a change to one usually needs the same change in the other.
 */
using System.Data;
using ZalvoLio.Common.TypeConvert;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class K3GridPayment
    {
        public string FClassID_SRC_FNDName { get; set; }
        public string FBillNo_SRC { get; set; }
        public string FEntryContractNo { get; set; }
        public string FEntryOrderNo { get; set; }
        public int FsettleQuantity { get; set; }
        public decimal FamountFor_Entry { get; set; }
        public decimal Fdiscount { get; set; }
        public string FentryAccountId_dspName { get; set; }
        public int Fquantity { get; set; }
        public decimal FtaxPrice { get; set; }
        public decimal Famount_src { get; set; }
        public decimal FamountFor_src { get; set; }



        /// <summary>
        /// Leaves strings null and numbers 0.
        /// </summary>
        public K3GridPayment()
        { 
        
        }

        /// <summary>
        /// A null row is skipped entirely, giving the same object as the empty constructor.
        /// </summary>
        public K3GridPayment(DataRow row)
        {
            if (row != null)
            {
                var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.FClassID_SRC_FNDName = reader.ReadString("FClassID_SRC_FNDName");
                this.FBillNo_SRC = reader.ReadString("FBillNo_SRC"); ;
                this.FEntryContractNo = reader.ReadString("FEntryContractNo");
                this.FEntryOrderNo = reader.ReadString("FEntryOrderNo");
                // One int? and one decimal? are reused for every numeric column. Null results
                // leave 0; for example, a null Fquantity gives Fquantity 0.
                int? i = reader.ReadInt("FsettleQuantity");
                if (i.HasValue)
                {
                    this.FsettleQuantity = i.Value;
                }
                decimal? t = reader.ReadDecimal("FamountFor_Entry");
                if (t.HasValue)
                {
                    this.FamountFor_Entry = t.Value;
                }
                // Fdiscount is read through ReadDecimal into the decimal property.
                t = reader.ReadDecimal("Fdiscount");
                if (t.HasValue)
                {
                    this.Fdiscount = t.Value;
                }
                this.FentryAccountId_dspName = reader.ReadString("FentryAccountId_dspName");
                i = reader.ReadInt("Fquantity");
                if (i.HasValue)
                {
                    this.Fquantity = i.Value;
                }
                // The tax price and source amounts are assigned only when present, so 0 can mean
                // either a stored zero or a missing value.
                t = reader.ReadDecimal("FtaxPrice");
                if (t.HasValue)
                {
                    this.FtaxPrice = t.Value;
                }
                t = reader.ReadDecimal("Famount_src");
                if (t.HasValue)
                {
                    this.Famount_src = t.Value;
                }
                t = reader.ReadDecimal("FamountFor_src");
                if (t.HasValue)
                {
                    this.FamountFor_src = t.Value;
                }


            }
        }

    }
}
