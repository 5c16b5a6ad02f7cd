/*
 * Builds one day-book entry from a DataRow: date, bill number and type, department, counterparty,
 * salesperson, total, and the input and posting names. Which department and employee fields get
 * filled depends on whether the "deptId" column has text. Columns that read as null leave the
 * DateTime and decimal properties at their defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class HHDayBook
    {
        public HHDayBook()
        {

        }

        /// <summary>
        ///单据日期
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        ///单据号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        ///单据类型
        /// </summary>
        public string Vchtype { get; set; }

        /// <summary>
        ///单据类型名称
        /// </summary>
        public string VchCode { get; set; }

        /// <summary>
        ///往来单位
        /// </summary>
        public string VName { get; set; }

        /// <summary>
        /// 部门名称 
        /// </summary>
        public string DtypeId { get; set; }



        /// <summary>
        /// 部门名称 
        /// </summary>
        public string DName { get; set; }

        /// <summary>
        ///销售金额
        /// </summary>
        public decimal Total { get; set; }


        /// <summary>
        ///制单人
        /// </summary>
        public string InputName1 { get; set; }


        /// <summary>
        ///过账
        /// </summary>
        public string PostName { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        ///业务员
        /// </summary>
        public string Ename { get; set; }



        public string EtypeId { get; set; }




        public HHDayBook(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // This reads the lower-case "date" column; a null read leaves Date at
                // DateTime.MinValue.
                DateTime? Date0 = reader.ReadDateTime("date");
                if (Date0 != null)
                {
                    Date = (DateTime)Date0;
                }
                VchCode = reader.ReadString("VchCode");

                Number = reader.ReadString("Number");
                Vchtype = reader.ReadString("Vchtype");
                // This is the first source for DtypeId; the "DeptID" column below is used only
                // when this value is null or empty.
                DtypeId = reader.ReadString("dTypeId");

                // EtypeId is set only when "deptId" is empty, and DName only when it is not, so
                // each row assigns at most one of them. Example: deptId "D01" and dType "Sales"
                // give DName "Sales" with EtypeId null; an empty deptId gives EtypeId from the
                // "EtypeId" column with DName null.
                if (string.IsNullOrEmpty(reader.ReadString("deptId")))
                {
                    EtypeId = reader.ReadString("EtypeId");
                }
                //往来单位编码
                if (string.IsNullOrEmpty(DtypeId))
                {
                    DtypeId = reader.ReadString("DeptID");
                }
                

                if (!string.IsNullOrEmpty(reader.ReadString("deptId")))
                {
                    DName = reader.ReadString("dType");
                }

                // VName and Ename are assigned only when their columns are non-empty, so empty
                // text leaves them null.
                if (!string.IsNullOrEmpty(reader.ReadString("cdjType")))
                {
                    VName = reader.ReadString("cdjType");
                }
                if (!string.IsNullOrEmpty(reader.ReadString("etype")))
                {
                    Ename = reader.ReadString("etype");
                }



                // A null total leaves Total at 0.
                decimal? Total0 = reader.ReadDecimal("Total");
                if (Total0 != null)
                {
                    Total = (decimal)Total0;
                }

                InputName1 = reader.ReadString("InputName1");
                PostName = reader.ReadString("PostName");
                Summary = reader.ReadString("Summary");

            }

        }

    }
}
