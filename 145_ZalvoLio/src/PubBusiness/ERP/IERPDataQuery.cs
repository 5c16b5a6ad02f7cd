using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.ERP.Model;


namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// ERP数据读取,不包括A8,成套销售等ERP无法打印的单据
    /// </summary>
    public interface IERPDataQuery
    {
        /// <summary>
        /// Query methods return raw tables; the caller maps rows to the model types by column name.
        /// </summary>
        DataTable SelectList(TreeTypeInfo typeInfo);

        /// <summary>
        /// Rows are filtered by the product node given in typeInfo.
        /// </summary>
        DataTable SelectListByCommodity(TreeTypeInfo typeInfo);

        /// <summary>
        /// Rows are filtered by the department node given in typeInfo.
        /// </summary>
        DataTable SelectListByDepartment(TreeTypeInfo typeInfo);

        /// <summary>
        /// 根据员工查找
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        DataTable SelectListByEmployee(TreeTypeInfo typeInfo);

        /// <summary>
        /// 查询往来单位信息，按名称精确查询
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ERPInterunitYsYfInfo SelectListByInterunitName(string name);


        /// <summary>
        /// ERP明细账高级查询打印
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate);

        /// <summary>
        /// ERP明细账高级查询打印
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="FzjgID"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex);

        /// <summary>
        /// ERP明细账高级查询打印
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize,
            out int totalCount);

        /// <summary>
        /// ERP往来余额统计表打印
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="yingShouTotal"></param>
        /// <returns></returns>
        DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal);

        /// <summary>
        /// The product type argument chooses which accounting product's serial number layout is
        /// read.
        /// </summary>
        ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type);


        /// <summary>
        /// Reports whether the linked accounting product version is one these queries support; call
        /// it before other queries.
        /// </summary>
        bool ProductVerIsOK();

    }
}
