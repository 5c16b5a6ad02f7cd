/*
 * Holds day-book columns as strings. The row constructor fills only Fdate, and reads it through
 * ReadString as plain text rather than formatting it from a DateTime.
 */
using System.Data;
using ZalvoLio.Common.TypeConvert;


namespace ZalvoLio.ERP.Model
{
    public class K3DayBook
    {
        public string Fdate { get; set; }
        public string FFincdate { get; set; }
        public string FBilltype { get; set; }
        public string FNumber { get; set; }
        public string FsubBillType { get; set; }
        public string FAccountName { get; set; }
        public string FExplanation { get; set; }
        public string FcontractNo { get; set; }
        public string FdeptName { get; set; }
        public string FempName { get; set; }
        public string FMustRPAmountFor { get; set; }
        public string FRPAmountFor { get; set; }

        public K3DayBook()
        {
        }
        /// <summary>
        /// With a non-null row, every property other than Fdate stays null. With a null row, Fdate
        /// stays null as well.
        /// </summary>
        public K3DayBook(DataRow row)
        {
            if (row!=null)
            {
                var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.Fdate = reader.ReadString("Fdate");
            }
        }
    }
}
