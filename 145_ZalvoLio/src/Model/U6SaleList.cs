/*
 * Turns one row of a sales query into an object by copying each column straight into a property of
 * the same name. No value is converted: text stays text, including the date and the rates, and the
 * numbers stay nullable, so a null column gives a null property. There is no parameterless
 * constructor, so each instance is built from a DataRow, or from null, which leaves every property
 * null.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class U6SaleList
    {
        public string cBusType { get; set; }
        public string csTName { get; set; }
        public string cSBvcode { get; set; }
        /// <summary>
        /// The date is kept as the reader's text, not formatted the way the K3 models format their
        /// dates.
        /// </summary>
        public string dDate { get; set; }
        public string iexchRate { get; set; }
        public string cexch_name { get; set; }
        public string cCusName { get; set; }
        public string cDepName { get; set; }
        public string cpersonName { get; set; }
        public string cMaker { get; set; }
        public string cwhName { get; set; }
        public string cinvCode { get; set; }
        public string cinvaddCode { get; set; }
        public string cinvname { get; set; }
        public string cinvstd { get; set; }
        /// <summary>
        /// The quantity and money fields are nullable, so a null column gives null here rather than
        /// 0.
        /// </summary>
        public decimal? inum { get; set; }
        public decimal? iquotedprice { get; set; }
        public decimal? itaxunitprice { get; set; }
        public decimal? iunitprice { get; set; }
        public decimal? imoney { get; set; }
        public decimal? itax { get; set; }
        public decimal? isum { get; set; }
        /// <summary>
        /// The tax rate is held as a string, not as a number.
        /// </summary>
        public string itaxrate { get; set; }
        public string kl { get; set; }
        public string kl2 { get; set; }
        /// <summary>
        /// A nullable int, filled directly from ReadInt, so a null column stays null.
        /// </summary>
        public int? sbvid { get; set; }


        /// <summary>
        /// The only constructor; all reads go through one reader from DbFieldReaderFactory.
        /// </summary>
        public U6SaleList(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);



                // sbvid is read first, but no read depends on another, so the order of the
                // assignments has no effect.
                sbvid = reader.ReadInt("sbvid");
                cBusType = reader.ReadString("cBusType");
                csTName = reader.ReadString("csTName");
                cSBvcode = reader.ReadString("cSBvcode");
                dDate = reader.ReadString("dDate");
                iexchRate = reader.ReadString("iexchRate");
                cexch_name = reader.ReadString("cexch_name");
                cCusName = reader.ReadString("cCusName");
                cDepName = reader.ReadString("cDepName");
                cpersonName = reader.ReadString("cpersonName");
                cMaker = reader.ReadString("cMaker");
                cwhName = reader.ReadString("cwhName");
                cinvCode = reader.ReadString("cinvCode");
                cinvaddCode = reader.ReadString("cinvaddCode");
                cinvname = reader.ReadString("cinvname");
                cinvstd = reader.ReadString("cinvstd");
                // Nullable decimals are assigned directly, without the HasValue checks the other
                // models use for their non-nullable amounts.
                inum = reader.ReadDecimal("inum");
                iquotedprice = reader.ReadDecimal("iquotedprice");
                itaxunitprice = reader.ReadDecimal("itaxunitprice");
                iunitprice = reader.ReadDecimal("iunitprice");
                imoney = reader.ReadDecimal("imoney");
                itax = reader.ReadDecimal("itax");
                isum = reader.ReadDecimal("isum");
                itaxrate = reader.ReadString("itaxrate");
                kl = reader.ReadString("kl");
                kl2 = reader.ReadString("kl2");

            }
        }
    }
}
