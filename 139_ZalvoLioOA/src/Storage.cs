/*
 * Two data types for office supplies: a paging filter with one product type criterion, and a
 * per-applicant usage total. The DataRow constructor of the total fills it from a row, over the
 * defaults set by the parameterless constructor.
 */
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 入库管理过滤器
    /// </summary>
    public class StorageFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 固定资产类型
        /// </summary>
        public string ProudctTypeID { get; set; }
    }

    /// <summary>
    /// 办公用品领用人汇总信息
    /// </summary>
    public class OfficeProductApplicantSumInfo
    {
        /// <summary>
        /// 领用人类型ID
        /// </summary>
        public string ApplicantTypeID { get; set; }

        /// <summary>
        /// 领用人姓名
        /// </summary>
        public string ApplicantName { get; set; }

        /// <summary>
        /// 办公用品类型
        /// </summary>
        public string ProductTypeID { get; set; }

        /// <summary>
        /// 办公用品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 领用总量
        /// </summary>
        public decimal ApplicantAmount { get; set; }

        /// <summary>
        /// Strings start empty and the amount starts at 0, so an object built without a row holds
        /// no nulls.
        /// </summary>
        public OfficeProductApplicantSumInfo()
        {
            ApplicantAmount = 0;

            ApplicantName = string.Empty;

            ApplicantTypeID = string.Empty;

            ProductName = string.Empty;

            ProductTypeID = string.Empty;
        }

        public OfficeProductApplicantSumInfo(DataRow row)
            : this()
        {
            // A null row leaves the defaults. ApplicantAmount is replaced only when its column
            // holds a value, while the four strings take whatever ReadString returns, replacing
            // the empty defaults.
            if (row != null)
            {
                ISqlDbFieldReader _reader = DbFieldReaderFactory.CreateReader(row);

                decimal? ApplicantAmount_NULL = _reader.ReadDecimal("ApplicantAmount");
                if (ApplicantAmount_NULL.HasValue) ApplicantAmount = ApplicantAmount_NULL.Value;

                ApplicantName = _reader.ReadString("ApplicantName");
                ApplicantTypeID = _reader.ReadString("ApplicantTypeID");
                ProductName = _reader.ReadString("ProductName");
                ProductTypeID = _reader.ReadString("ProductTypeID");
            }
        }
    }
}
