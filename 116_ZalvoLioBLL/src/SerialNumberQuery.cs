/*
 * Looks up product serial numbers through SerialNumberQueryDAL, choosing the query by
 * GraspProductType and mapping each row to an ERP SerialNumberInfo built with that type.
 * ProductVerIsOK passes the version check straight to the DAL. The class implements
 * IERPDataManager, but every other interface member throws NotImplementedException.
 */
using ZalvoLio.ERP.Model;
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.DAL;
using SerialNumberInfo = ZalvoLio.ERP.Model.SerialNumberInfo;

namespace ZalvoLio.BLL
{
    public class SerialNumberQuery : CrmBllBase, IERPDataManager
    {
        /// <summary>
        /// Returns null for a null filter or for a type that no case handles, so callers must
        /// handle null as well as an empty list.
        /// </summary>
        public ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            if (filter == null)
            {
                return null;
            }
            ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo> returnValue = new ListAndTotalCount<SerialNumberInfo>();
            DataTable tempDt;
            // There is a single catch, so every exception, CrmCustomException included, is logged
            // and replaced by a ProgramException carrying the original message.
            try
            {
                switch (type)
                {
                    case  GraspProductType.Glorious:
                        tempDt = new ZalvoLio.DAL.SerialNumberQueryDAL().GetSerialNumberGlorious(filter);
                        returnValue.List = new List<SerialNumberInfo>();
                        // Glorious results are capped at 30 entries, and TotalCount is used as a
                        // flag rather than a count: 31 means more than 30 rows came back, and 0
                        // means the list is complete. For example, 45 rows give 30 entries and
                        // TotalCount 31, while 12 rows give 12 entries and TotalCount 0.
                        if(tempDt.Rows.Count > 30)
                        {
                            for (int i = 0; i < 30; i++)
                            {
                                // Rows are taken by index in the DAL's order, so the first 30
                                // returned are kept.
                                returnValue.List.Add(new SerialNumberInfo(tempDt.Rows[i], type));
                            }
                            returnValue.TotalCount = 31;
                        }
                        else
                        {
                           foreach(DataRow row in tempDt.Rows)
                            {
                                returnValue.List.Add(new SerialNumberInfo(row, type));
                            }
                           returnValue.TotalCount = 0;
                        }
                        
                        return returnValue;
                     
                    // SalesPower and Supply run the same V3ORA8 query and keep every row with no
                    // cap, and TotalCount stays 0. Only the type handed to SerialNumberInfo
                    // differs between the two cases.
                    case GraspProductType.SalesPower:
                        tempDt = new ZalvoLio.DAL.SerialNumberQueryDAL().GetSerialNumberV3ORA8(filter);
                        returnValue.List = new List<SerialNumberInfo>();
                        returnValue.TotalCount = 0;
                        foreach (DataRow row in tempDt.Rows)
                        {
                            returnValue.List.Add(new SerialNumberInfo(row, type));
                        }
                        return returnValue;

                    case  GraspProductType.Supply:
                        tempDt = new ZalvoLio.DAL.SerialNumberQueryDAL().GetSerialNumberV3ORA8(filter);
                        returnValue.List = new List<SerialNumberInfo>();
                        returnValue.TotalCount = 0;
                        foreach (DataRow row in tempDt.Rows)
                        {
                            returnValue.List.Add(new SerialNumberInfo(row, type));
                        }
                        return returnValue;

                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查产品版本是否正确
        /// </summary>
        public bool ProductVerIsOK()
        {
            // Not wrapped in the guard, so DAL exceptions reach the caller unlogged and unwrapped.
            return new ZalvoLio.DAL.SerialNumberQueryDAL().ProductVerIsOK();
        }
        /// <summary>
        /// These IERPDataManager members are unsupported for serial-number queries and throw
        /// directly.
        /// </summary>
        public System.Data.DataTable SelectList(ZalvoLio.Model.TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable SelectListByCommodity(ZalvoLio.Model.TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable SelectListByDepartment(ZalvoLio.Model.TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable SelectListByEmployee(ZalvoLio.Model.TreeTypeInfo typeInfo)
        {
            throw new NotImplementedException();
        }

        public ERPInterunitYsYfInfo SelectListByInterunitName(string name)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable SelectErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable SelectErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            throw new NotImplementedException();
        }
    }
}
