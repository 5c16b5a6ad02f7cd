using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Journal line in which all amounts are held as text.
    /// </summary>
    public class K3DayBook
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        public string Fdate { get; set; }

        /// <summary>
        /// 会计年度
        /// </summary>
        public string FFincdate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string FBilltype { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string FNumber { get; set; }


        /// <summary>
        /// 审核人
        /// </summary>
        public string FsubBillType { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string FAccountName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string FExplanation { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        public string FcontractNo { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string FdeptName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public string FempName { get; set; }

        /// <summary>
        /// 开业金额(本币)
        /// </summary>
        public string FMustRPAmountFor { get; set; }

        /// <summary>
        /// 实际金额
        /// </summary>
        public string FRPAmountFor { get; set; }


        public K3DayBook()
        {

        }

        /// <summary>
        /// Only Fdate is filled from the row. Every other property stays null.
        /// </summary>
        public K3DayBook(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);

                // Fdate keeps the row's raw text. Unlike K3BillIncome, it is not reformatted to
                // "yyyy-MM-dd".
                Fdate = reader.ReadString("Fdate");


            }



        }
    }
}
