/*
 * Contract for reading ERP data. Tree-typed lists for the type itself, commodities, departments
 * and employees return DataTable. It also defines a YsYf lookup by interunit name and date-ranged
 * queries for the day book and account verification. The verification query also returns
 * yingShouTotal through an out parameter.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public interface IERPDataManager
    { 
        DataTable SelectList(TreeTypeInfo typeInfo);
        DataTable SelectListByCommodity(TreeTypeInfo typeInfo);
        DataTable SelectListByDepartment(TreeTypeInfo typeInfo);
        DataTable SelectListByEmployee(TreeTypeInfo typeInfo);

        ERPInterunitYsYfInfo SelectListByInterunitName(string name);

        /// <summary>
        /// 获得所有的日记帐记录
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate);
        DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal);

    }








}
