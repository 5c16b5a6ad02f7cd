/*
 * Business layer for office-product storage: it reads stock amounts, posts bills into storage
 * inside a caller's transaction, returns paged storage, storage-log and applicant lists, and
 * builds string-only export tables. Each public method calls the DAL once (Posting calls it
 * twice), turns the returned DataRows into model objects, and shares one error policy.
 * CrmCustomException passes through unchanged. Any other exception is logged with the
 * unknown-error text and rethrown as ProgramException with code -1. The paged methods read
 * filter.TotalCount after their query, so that count must already be on the filter when the DAL
 * call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Data.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common;
using System.Data;


namespace ZalvoLio.Business.OA
{
    public class OfficeProductStorageManager
    {
        /// <summary>
        /// Set once in the constructor and passed to most DAL queries; GetProdutStorages, Posting
        /// and GetApplicantDetailList do not use it.
        /// </summary>
        private string OperatorTypeID;
        private OfficeProductStorageManageDAL DAL;

        public OfficeProductStorageManager(string operatorTypeID)
        {
            OperatorTypeID = operatorTypeID;
            DAL = new OfficeProductStorageManageDAL();
        }

        /// <summary>
        /// Maps each row's ProductTypeID text to its Amount as a boxed decimal, e.g. a row ("P1",
        /// 12.5) gives storages["P1"] = 12.5m. A repeated ProductTypeID makes Dictionary.Add throw,
        /// and a DBNull Amount makes Convert.ToDecimal throw; both surface as ProgramException.
        /// </summary>
        public Dictionary<string, object> GetProdutStorages(IEnumerable<string> producttypeids)
        {
            try
            {
                Dictionary<string, object> storages = new Dictionary<string, object>();
                DataTable table = DAL.SelectProdutStorages(producttypeids);

                foreach (DataRow row in table.Rows)
                {
                    storages.Add(row["ProductTypeID"].ToString(), Convert.ToDecimal(row["Amount"]));
                }

                return storages;
            }
            catch (CrmCustomException)
            {
                // Rethrowing with a bare throw keeps the stack trace and stops custom exceptions
                // from being logged and wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                // The log gets the full exception, but the ProgramException carries only the
                // message, so the inner stack is not passed on to callers.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Both steps run on the caller's transaction; this method neither commits nor rolls back.
        /// A non-blank string from the DAL is treated as an error message. The log insert goes
        /// first, and if it reports an error the storage update is never attempted.
        /// </summary>
        public void Posting(DbTransaction tran, OfficeProductBillType billType, int billid)
        {
            try
            {
                string result = DAL.InsertOutAndInStorageLog(tran, billType, billid);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    throw new BusinessException(result, null, -1);
                }

                // Reached only when the log insert returned null, empty or whitespace.
                result = DAL.UpdateStorage(tran, billType, billid);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    throw new BusinessException(result, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable GetStorageExportList(StorageFilter filter, List<ExportColumnInfo> exportColumn)
        {
            try
            {
                List<OfficeProductStorageInfo> list = new List<OfficeProductStorageInfo>();
                DataTable table = DAL.SelectStorageExportList(OperatorTypeID, filter);
                // A null or empty result leaves the list empty, so the export still has its header
                // columns but no rows.
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        list.Add(new OfficeProductStorageInfo(row));
                    }
                }

                return BuildExportTable(exportColumn, list);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Adds one string column per distinct TagObjectValue, in exportColumn order; a repeated
        /// tag gets only one column, and the later entry overwrites that cell in each row. Cells
        /// are filled by reading, through reflection, the property named by CoTableField. For
        /// example, {CoTableField="Amount", TagObjectValue="Qty"} yields column "Qty" holding
        /// ToCrmNumberic(item.Amount).
        /// </summary>
        private DataTable BuildExportTable(List<ExportColumnInfo> exportColumn, List<OfficeProductStorageInfo> list)
        {
            DataTable table = new DataTable();



            foreach (var col in exportColumn)
            {
                if (!table.Columns.Contains(col.TagObjectValue))
                {
                    table.Columns.Add(col.TagObjectValue, typeof(string));
                }
            }
            foreach (var obj in list)
            {
                var type = obj.GetType();
                var row = table.NewRow();
                foreach (var col in exportColumn)
                {
                    // A CoTableField that names no property on the item leaves that cell as DBNull
                    // instead of failing.
                    if (type.GetProperty(col.CoTableField) != null && table.Columns.Contains(col.TagObjectValue))
                    {
                        var objValue = type.GetProperty(col.CoTableField).GetValue(obj, null);
                        // Only these three field names get special formatting; all other values
                        // are stored as read.
                        if (col.CoTableField == "AVGPrice" || col.CoTableField == "Balance")
                        {
                            objValue = Common.Util.CRMBusinessUtil.FormatCurrency(objValue);
                        }
                        else if (col.CoTableField == "Amount")
                        {
                            objValue = Common.Util.CRMBusinessUtil.ToCrmNumberic(objValue);
                        }
                        row[col.TagObjectValue] = objValue;
                    }
                }
                table.Rows.Add(row);
            }

            return table;
        }

        public ListAndTotalCount<OfficeProductStorageInfo> GetStorageProdctList(StorageFilter filter)
        {
            try
            {
                ListAndTotalCount<OfficeProductStorageInfo> result = new ListAndTotalCount<OfficeProductStorageInfo>();
                // Same query as GetStorageProdctList_Total, but with the final argument false;
                // here the rows are wrapped as OfficeProductStorageInfo.
                DataTable table = DAL.SelectStorageProdctList(OperatorTypeID, filter, false);

                result.TotalCount = filter.TotalCount;
                // When TotalCount is zero or less, any returned rows are ignored and the list
                // stays empty. When it is positive, a null table throws and comes back as
                // ProgramException.
                if (result.TotalCount > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.List.Add(new OfficeProductStorageInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public DataTable GetStorageProdctList_Total(StorageFilter filter)
        {
            try
            {
                // Passes true as the final argument and returns the raw table without converting
                // it to model objects.
                DataTable table = DAL.SelectStorageProdctList(OperatorTypeID, filter, true);
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public ListAndTotalCount<OutAndInStorageLogInfo> GetOutAndInStorageLog(OutAndInStorageFilter filter)
        {
            try
            {
                ListAndTotalCount<OutAndInStorageLogInfo> result = new ListAndTotalCount<OutAndInStorageLogInfo>();
                DataTable table = DAL.SelectOutAndInStorageLog(OperatorTypeID, filter);

                result.TotalCount = filter.TotalCount;
                // Same count-gated paging pattern as GetStorageProdctList, applied to storage log
                // rows.
                if (result.TotalCount > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.List.Add(new OutAndInStorageLogInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public ListAndTotalCount<OfficeProductApplicantSumInfo> GetApplicantSum(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                ListAndTotalCount<OfficeProductApplicantSumInfo> result = new ListAndTotalCount<OfficeProductApplicantSumInfo>();
                DataTable table = DAL.SelectApplicantSum(OperatorTypeID, filter);

                // Same count-gated paging pattern, applied to applicant summary rows.
                result.TotalCount = filter.TotalCount;
                if (result.TotalCount > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.List.Add(new OfficeProductApplicantSumInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public ListAndTotalCount<OfficeProductApplicantDetailInfo> GetApplicantDetailList(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                ListAndTotalCount<OfficeProductApplicantDetailInfo> result = new ListAndTotalCount<OfficeProductApplicantDetailInfo>();
                // Unlike the other list queries, this one is not given OperatorTypeID; only the
                // filter goes to the DAL.
                DataTable table = DAL.SelectApplicantDetailList(filter);
                result.TotalCount = filter.TotalCount;
                if (result.TotalCount > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        result.List.Add(new OfficeProductApplicantDetailInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
