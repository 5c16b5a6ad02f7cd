/*
 * Business layer for office-supply stock: current quantities, posting of approved stock-in and
 * stock-out bills, and paged lists of stock, stock movements and usage. It holds the operator id
 * given at construction and hands it to the data-access calls that scope results by user. Each
 * list method runs the query first and only then reads the total count from the filter. The DAL
 * call must therefore come before TotalCount is copied. Failures follow one rule: custom CRM
 * exceptions pass through, and anything else is logged and wrapped in ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 办公用品 库存查询 业务逻辑
    /// </summary>
    public class OfficeProductStorageManager
    {
        /// <summary>
        /// Set once in the constructor and passed to the list queries that take a viewer id.
        /// GetApplicantDetailList does not pass it.
        /// </summary>
        private string OperatorTypeID { get; set; }

        private OfficeProductStorageManageDAL DAL { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="operatorTypeID"></param>
        public OfficeProductStorageManager(string operatorTypeID)
        {
            OperatorTypeID = operatorTypeID;
            DAL = new OfficeProductStorageManageDAL();
        }

        /// <summary>
        /// 获取 办公用品 类型的 库存
        /// </summary>
        /// <returns>获取 办公用品 类型的 库存,key 为 ProductTypeID 值为 库存数量Amount</returns>
        public Dictionary<string, object> GetProdutStorages(IEnumerable<string> producttypeids)
        {
            try
            {
                // Only product types the query returns appear as keys; a requested id with no row
                // is simply absent.
                var storages = new Dictionary<string, object>();
                var dt = DAL.SelectProdutStorages(producttypeids);
                foreach (DataRow row in dt.Rows)
                {
                    // Amount is converted to decimal and boxed. A product type returned twice
                    // makes Add throw, and a DBNull amount makes the conversion throw; both end up
                    // as ProgramException.
                    storages.Add(row["ProductTypeID"].ToString(), Convert.ToDecimal(row["Amount"]));
                }
                return storages;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 单据审核过账通过后,要根据 入库or出库 更新 办公用品的 库存信息,并 记入出入库日志
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billType"></param>
        /// <param name="billid"></param>
        public void Posting(DbTransaction tran, OfficeProductBillType billType, int billid)
        {
            try
            {
                // Both DAL calls run on the caller's transaction. A non-empty message from either
                // call aborts the posting with BusinessException, which passes through unchanged.
                // The caller then decides whether to commit or roll back, so a partly written log
                // is never committed by this method.
                //出入库日志
                string message = DAL.InsertOutAndInStorageLog(tran, billType, billid);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    throw new BusinessException(message);
                }
                //修改产品的 库存
                message = DAL.UpdateStorage(tran, billType, billid);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    throw new BusinessException(message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failures other than custom CRM exceptions are logged here and rethrown as
                // ProgramException. The caller still owns the transaction and must roll it back.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 库存查询列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<OfficeProductStorageInfo> GetStorageProdctList(StorageFilter filter)
        {
            try
            {
                var retValue = new ListAndTotalCount<OfficeProductStorageInfo>();

                var dt = DAL.SelectStorageProdctList(OperatorTypeID, filter);
                // The DAL call above fills filter.TotalCount, so this line must stay after it.
                retValue.TotalCount = filter.TotalCount;

                // Rows are mapped only when the reported count is positive. A zero or negative
                // count returns an empty list even if the table has rows.
                if (retValue.TotalCount > 0)
                { 
                    foreach (DataRow row in dt.Rows)
                    {
                        retValue.List.Add(new OfficeProductStorageInfo(row));
                    }
                }
                return retValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 库存日志
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<OutAndInStorageLogInfo> GetOutAndInStorageLog(OutAndInStorageFilter filter)
        {
            try
            {
                var retValue = new ListAndTotalCount<OutAndInStorageLogInfo>();
                // Same pattern as the stock list: the query fills the filter's count, which then
                // decides whether any rows are mapped.
                var dt = DAL.SelectOutAndInStorageLog(OperatorTypeID, filter);
                retValue.TotalCount = filter.TotalCount;

                if (retValue.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        retValue.List.Add(new OutAndInStorageLogInfo(row));
                    }
                }
                return retValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 查询 领用汇总 
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<OfficeProductApplicantSumInfo> GetApplicantSum(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                var retValue = new ListAndTotalCount<OfficeProductApplicantSumInfo>();
                // Scoped by the operator id, like the other list queries, with the filter's count
                // read after the call.
                var dt = DAL.SelectApplicantSum(OperatorTypeID,filter);
                retValue.TotalCount = filter.TotalCount;

                if (retValue.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        retValue.List.Add(new OfficeProductApplicantSumInfo(row));
                    }
                }
                return retValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 领用明细  
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<OfficeProductApplicantDetailInfo> GetApplicantDetailList(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                var retValue = new ListAndTotalCount<OfficeProductApplicantDetailInfo>();
                // Unlike the other list queries, this call takes only the filter and no operator
                // id.
                var dt = DAL.SelectApplicantDetailList(filter);
                retValue.TotalCount = filter.TotalCount;

                if (retValue.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        retValue.List.Add(new OfficeProductApplicantDetailInfo(row));
                    }
                }
                return retValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
