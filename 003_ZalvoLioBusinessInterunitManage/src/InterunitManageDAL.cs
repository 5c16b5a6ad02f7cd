/*
 * Reads and writes interunit product rows and a few related tables through DbInstance. Each public
 * method builds one DbCommand, either a stored procedure or an inline parameterised SQL string,
 * binds its values as parameters, runs it and disposes the command when its using block ends. The
 * paged list queries take a filter object and send its criteria and page settings as input
 * parameters. They write the row total from an output parameter back into that same filter, so
 * callers read the count from the filter after the call. Every method handles errors the same way:
 * CrmCustomException passes through unchanged, while DbException and any other exception are
 * logged through Logger with a localized prefix and rethrown as ProgramException with the original
 * message and -1.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位管理数据访问类
    /// </summary>
    public partial class InterunitManageDAL : CrmDalBase
    {
        #region 往来单位产品信息

        /// <summary>
        /// 获取往来单位产品信息列表
        /// </summary>
        /// <param name="userTypeId">当前用户</param>
        /// <param name="filter">数据筛选类</param>
        /// <returns></returns>
        public DataTable SelectInterunitProductList(string userTypeId,
            InterunitProductFilter filter)
        {
            // The try covers building the command as well as running it, so a failure while
            // binding a parameter is logged and wrapped the same way as a failure inside the
            // database.
            try
            {
                // The using block disposes the command once the result has been copied out,
                // including when an exception leaves the block.
                using (DbCommand command =
                    this.DbInstance.GetStoredProcCommand("spCRM_InterunitProductList"))
                {
                    this.DbInstance.AddInParameter(
                        command, "@CurrentUserTypeId", DbType.String, userTypeId);
                    // A blank or whitespace-only keyword is sent as an empty string rather than
                    // null, and any other keyword goes through ReplaceSqlInjectChar before
                    // binding. For example "   " is sent as "", and filter.Keywords itself is
                    // never reassigned.
                    this.DbInstance.AddInParameter(command,
                        "@Keywords",
                        DbType.String,
                        string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    // The status and the three date ranges are bound straight from the filter;
                    // nothing here checks that a start comes before its end.
                    this.DbInstance.AddInParameter(
                        command, "@OperationStatus", DbType.Int32, filter.OperationStatus);
                    this.DbInstance.AddInParameter(
                        command, "@BuyTimeStart", DbType.DateTime, filter.BuyTimeStart);
                    this.DbInstance.AddInParameter(
                        command, "@BuyTimeEnd", DbType.DateTime, filter.BuyTimeEnd);
                    this.DbInstance.AddInParameter(command,
                        "@GuaranteeTimeStart",
                        DbType.DateTime,
                        filter.GuaranteeTimeStart);
                    this.DbInstance.AddInParameter(command,
                        "@GuaranteeTimeEnd",
                        DbType.DateTime,
                        filter.GuaranteeTimeEnd);
                    this.DbInstance.AddInParameter(command, "@ConsumptionTimeStart", DbType.DateTime,
                        filter.ConsumptionTimeStart);
                    this.DbInstance.AddInParameter(command, "@ConsumptionTimeEnd", DbType.DateTime,
                        filter.ConsumptionTimeEnd);
                    this.DbInstance.AddInParameter(command, "@InterunitTypeId", DbType.String,
                        filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(command, "@ProductTypeId", DbType.String,
                        filter.ProductTypeId);

                    // Paging values are passed as given; this method does not check that PageIndex
                    // or PageSize are positive.
                    this.DbInstance.AddInParameter(
                        command, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(
                        command, "@PageSize", DbType.Int32, filter.PageSize);
                    // Size 4 is the byte width of an Int32; whatever the procedure leaves in
                    // @RecordCount becomes filter.TotalCount below.
                    this.DbInstance.AddOutParameter(
                        command, "@RecordCount", DbType.Int32, 4);

                    // ExecuteDataSet reads every result set to the end before returning, which is
                    // why the output parameter can be read on the next line; output values are
                    // only filled in once execution has finished.
                    DataSet ds = this.DbInstance.ExecuteDataSet(command);
                    // The filter is changed in place, so the caller gets the page rows as the
                    // return value and the overall count through filter.TotalCount;
                    // Convert.ToInt32 turns a null value into 0.
                    filter.TotalCount = Convert.ToInt32(
                        this.DbInstance.GetParameterValue(command, "@RecordCount"));

                    // Only the first result set is returned; if the procedure produced none,
                    // Tables[0] throws and the general catch below rewraps it as ProgramException.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows CrmCustomException with its original stack trace and
                // without logging; C# requires this more specific clause to come before catch
                // (Exception).
                throw;
            }
            catch (DbException ex)
            {
                // The log entry joins the localized data-access message and the full exception
                // text, stack trace included, with a CRLF line break.
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Callers get ProgramException built from the database message, null and -1; the
                // original exception object is only logged above, not handed on.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other exception, for example a null filter being dereferenced above or a
                // failed cast, is logged with the unknown-error message instead.
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位产品详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectInterunitProductDetail(int id)
        {
            try
            {
                using (DbCommand command =
                    DbInstance.GetStoredProcCommand("spCRM_InterunitProductDetail"))
                {
                    // The id is bound as given and its range is not checked.
                    this.DbInstance.AddInParameter(command, "@Id", DbType.Int32, id);

                    DataSet ds = this.DbInstance.ExecuteDataSet(command);
                    // The first table is returned without checking its row count, so an unknown id
                    // yields whatever rows the procedure returns, possibly none, and no error from
                    // this method.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除往来单位产品
        /// </summary>
        /// <param name="id"></param>
        public bool DeleteInterunitProduct(int id)
        {
            try
            {
                // The id goes in as the @Id parameter, so its value never becomes part of the SQL
                // text.
                string sql = "DELETE FROM CRM_InterunitProduct WHERE Id = @Id";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "@Id", DbType.Int32, id);

                    // ExecuteNonQuery returns the number of rows the DELETE removed.
                    int cnt = this.DbInstance.ExecuteNonQuery(command);
                    // True only when exactly one row was removed; an id with no row gives 0 and
                    // false, so callers can tell an unknown id from a successful delete.
                    return cnt == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入往来单位产品
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int InsertInterunitProduct(InterunitProductInfo info)
        {
            try
            {
                using (DbCommand command =
                    this.DbInstance.GetStoredProcCommand("spCRM_InsertInterunitProduct"))
                {
                    // This parameter set mirrors UpdateInterunitProduct field for field, except
                    // that insert adds @SourceType and @SourceTypeId and sends no @Id.
                    this.DbInstance.AddInParameter(
                        command, "@InterunitTypeId", DbType.String, info.InterunitTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ProductTypeId", DbType.String, info.ProductTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ProductStandard", DbType.String, info.ProductStandard);
                    this.DbInstance.AddInParameter(
                        command, "@ProductModel", DbType.String, info.ProductModel);
                    this.DbInstance.AddInParameter(
                        command, "@ProductSN", DbType.String, info.ProductSN);
                    this.DbInstance.AddInParameter(
                        command, "@ProductCount", DbType.Decimal, info.ProductCount);
                    this.DbInstance.AddInParameter(
                        command, "@OldInterunitProductId", DbType.Int32, info.OldInterunitProductId);
                    this.DbInstance.AddInParameter(
                        command, "@BuyTime", DbType.DateTime, info.BuyTime);
                    this.DbInstance.AddInParameter(
                        command, "@BuyMoney", DbType.Decimal, info.BuyMoney);
                    this.DbInstance.AddInParameter(command,
                        "@GuaranteeBeginTime",
                        DbType.DateTime,
                        info.GuaranteeBeginTime);
                    this.DbInstance.AddInParameter(command,
                        "@ConsumptionCycle",
                        DbType.Int32,
                        info.ConsumptionCycle);
                    this.DbInstance.AddInParameter(
                        command, "@Remark", DbType.String, info.Remark);
                    this.DbInstance.AddInParameter(
                        command, "@OperationStatus", DbType.Int32, info.OperationStatus);
                    this.DbInstance.AddInParameter(
                        command, "@CreateTime", DbType.DateTime, info.CreateTime);
                    this.DbInstance.AddInParameter(
                        command, "@CreatorTypeId", DbType.String, info.CreatorTypeId);
                    // The numbered ShortText, LongText, NumberBox, DatetimeBox and ComBox
                    // parameters are each copied from the property of info with the same name and
                    // number.
                    this.DbInstance.AddInParameter(
                        command, "@ShortText1", DbType.String, info.ShortText1);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText2", DbType.String, info.ShortText2);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText3", DbType.String, info.ShortText3);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText4", DbType.String, info.ShortText4);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText5", DbType.String, info.ShortText5);
                    this.DbInstance.AddInParameter(
                        command, "@LongText1", DbType.String, info.LongText1);
                    this.DbInstance.AddInParameter(
                        command, "@LongText2", DbType.String, info.LongText2);
                    this.DbInstance.AddInParameter(
                        command, "@LongText3", DbType.String, info.LongText3);
                    this.DbInstance.AddInParameter(
                        command, "@LongText4", DbType.String, info.LongText4);
                    this.DbInstance.AddInParameter(
                        command, "@LongText5", DbType.String, info.LongText5);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox1", DbType.Int32, info.NumberBox1);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox2", DbType.Int32, info.NumberBox2);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox3", DbType.Int32, info.NumberBox3);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox4", DbType.Int32, info.NumberBox4);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox5", DbType.Int32, info.NumberBox5);
                    this.DbInstance.AddInParameter(
                        command, "@DatetimeBox1", DbType.DateTime, info.DatetimeBox1);
                    this.DbInstance.AddInParameter(
                        command, "@DatetimeBox2", DbType.DateTime, info.DatetimeBox2);
                    this.DbInstance.AddInParameter(
                        command, "@ComBox1", DbType.Int32, info.ComBox1);
                    this.DbInstance.AddInParameter(
                        command, "@ComBox2", DbType.Int32, info.ComBox2);
                    // SourceType is read through .Value and cast to int; if it has no value that
                    // read throws, and the general catch below logs it and wraps it as
                    // ProgramException.
                    this.DbInstance.AddInParameter(
                        command, "@SourceType", DbType.Int32, (int)info.SourceType.Value);
                    this.DbInstance.AddInParameter(
                        command, "@SourceTypeId", DbType.String, info.SourceTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@IsAfterSales", DbType.Boolean, info.IsAfterSales);

                    // ExecuteScalar returns the first column of the first row of the first result
                    // set, which this method treats as the new row's id.
                    object id = this.DbInstance.ExecuteScalar(command);
                    // A null result, meaning no row came back, maps to 0, so callers must read 0
                    // as "no id returned" rather than as a real key. Convert.ToInt32 also accepts
                    // a long or decimal within range, so the id column need not be exactly int.
                    return id == null ? 0 : Convert.ToInt32(id);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新往来单位产品
        /// </summary>
        /// <param name="info"></param>
        public void UpdateInterunitProduct(InterunitProductInfo info)
        {
            try
            {
                using (DbCommand command =
                    this.DbInstance.GetStoredProcCommand("spCRM_UpdateInterunitProduct"))
                {
                    // @Id picks the row to change; no source fields are sent, so this method
                    // cannot change SourceType or SourceTypeId.
                    this.DbInstance.AddInParameter(
                        command, "@Id", DbType.Int32, info.Id);
                    this.DbInstance.AddInParameter(
                        command, "@InterunitTypeId", DbType.String, info.InterunitTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ProductTypeId", DbType.String, info.ProductTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ProductStandard", DbType.String, info.ProductStandard);
                    this.DbInstance.AddInParameter(
                        command, "@ProductModel", DbType.String, info.ProductModel);
                    this.DbInstance.AddInParameter(
                        command, "@ProductSN", DbType.String, info.ProductSN);
                    this.DbInstance.AddInParameter(
                        command, "@ProductCount", DbType.Decimal, info.ProductCount);
                    this.DbInstance.AddInParameter(
                        command, "@OldInterunitProductId", DbType.Int32, info.OldInterunitProductId);
                    this.DbInstance.AddInParameter(
                        command, "@BuyTime", DbType.DateTime, info.BuyTime);
                    this.DbInstance.AddInParameter(
                        command, "@BuyMoney", DbType.Decimal, info.BuyMoney);
                    this.DbInstance.AddInParameter(command,
                        "@GuaranteeBeginTime",
                        DbType.DateTime,
                        info.GuaranteeBeginTime);
                    this.DbInstance.AddInParameter(command,
                        "@ConsumptionCycle",
                        DbType.Int32,
                        info.ConsumptionCycle);
                    this.DbInstance.AddInParameter(
                        command, "@Remark", DbType.String, info.Remark);
                    this.DbInstance.AddInParameter(
                        command, "@OperationStatus", DbType.Int32, info.OperationStatus);
                    this.DbInstance.AddInParameter(
                        command, "@CreateTime", DbType.DateTime, info.CreateTime);
                    this.DbInstance.AddInParameter(
                        command, "@CreatorTypeId", DbType.String, info.CreatorTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText1", DbType.String, info.ShortText1);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText2", DbType.String, info.ShortText2);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText3", DbType.String, info.ShortText3);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText4", DbType.String, info.ShortText4);
                    this.DbInstance.AddInParameter(
                        command, "@ShortText5", DbType.String, info.ShortText5);
                    this.DbInstance.AddInParameter(
                        command, "@LongText1", DbType.String, info.LongText1);
                    this.DbInstance.AddInParameter(
                        command, "@LongText2", DbType.String, info.LongText2);
                    this.DbInstance.AddInParameter(
                        command, "@LongText3", DbType.String, info.LongText3);
                    this.DbInstance.AddInParameter(
                        command, "@LongText4", DbType.String, info.LongText4);
                    this.DbInstance.AddInParameter(
                        command, "@LongText5", DbType.String, info.LongText5);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox1", DbType.Int32, info.NumberBox1);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox2", DbType.Int32, info.NumberBox2);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox3", DbType.Int32, info.NumberBox3);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox4", DbType.Int32, info.NumberBox4);
                    this.DbInstance.AddInParameter(
                        command, "@NumberBox5", DbType.Int32, info.NumberBox5);
                    this.DbInstance.AddInParameter(
                        command, "@DatetimeBox1", DbType.DateTime, info.DatetimeBox1);
                    this.DbInstance.AddInParameter(
                        command, "@DatetimeBox2", DbType.DateTime, info.DatetimeBox2);
                    this.DbInstance.AddInParameter(
                        command, "@ComBox1", DbType.Int32, info.ComBox1);
                    this.DbInstance.AddInParameter(
                        command, "@ComBox2", DbType.Int32, info.ComBox2);
                    this.DbInstance.AddInParameter(
                        command, "@IsAfterSales", DbType.Boolean, info.IsAfterSales);

                    // The affected row count is discarded, so updating an id that matches no row
                    // returns normally with no signal.
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 往来单位产品升级
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="id"></param>
        /// <param name="type"></param>
        public void UpgradeInterunitProduct(int sourceId, int id, InterunitProductStatusType type)
        {
            try
            {
                using (DbCommand command =
                    this.DbInstance.GetStoredProcCommand("spCRM_UpgradeInterunitProduct"))
                {
                    this.DbInstance.AddInParameter(
                        command, "@sourceId", DbType.Int32, sourceId);
                    this.DbInstance.AddInParameter(
                        command, "@Id", DbType.Int32, id);
                    // The status enum is sent as its underlying int, so renumbering
                    // InterunitProductStatusType members changes what the procedure receives.
                    this.DbInstance.AddInParameter(
                        command, "@OperationStatus", DbType.Int32, (int)type);

                    // Nothing is returned: the caller gets neither a result nor a row count, only
                    // an exception on failure.
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 续费往来单位产品 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time"></param>
        public void RenewInterunitProduct(int id, DateTime time)
        {
            try
            {
                // One statement sets the new guarantee start and appends a renewal note to Remark.
                // ISNULL turns a null Remark into '' first, so the result always ends in ' | '
                // plus the note. CONVERT style 120 gives yyyy-mm-dd hh:mi:ss, and VARCHAR(10)
                // keeps only the yyyy-mm-dd part. That date is the database server's GETDATE, not
                // the time argument, which only sets GuaranteeBeginTime.
                string sql =
                    @"UPDATE dbo.CRM_InterunitProduct SET GuaranteeBeginTime = @GuaranteeBeginTime,Remark =ISNULL(Remark,'') + ' | 已在' + CONVERT(VARCHAR(10), GETDATE(),120) + '进行了续费！' WHERE Id = @Id ";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@Id", DbType.Int32, id);
                    DbInstance.AddInParameter(command, "@GuaranteeBeginTime", DbType.DateTime, time);

                    // The row count is ignored, so an unknown id changes nothing and returns
                    // normally; each call appends another note, so repeated renewals keep growing
                    // Remark.
                    this.DbInstance.ExecuteNonQuery(command);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 服务到期提醒

        /// <summary>
        /// 获取服务到期提醒列表
        /// </summary>
        /// <param name="userTypeId">当前用户</param>
        /// <param name="filter">数据筛选类</param>
        /// <returns></returns>
        public DataTable SelectInterunitServiceFeeWarning(string userTypeId,
            ServiceFeeWarningFilter filter)
        {
            try
            {
                using (DbCommand command =
                    this.DbInstance.GetStoredProcCommand("spCRM_InterunitServiceFeeWarningList"))
                {
                    // Unlike the product list, no keyword is sent, and the caller chooses the
                    // ordering through SortColumn and SortOrder.
                    this.DbInstance.AddInParameter(
                        command, "@CurrentUserTypeId", DbType.String, userTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@InterunitTypeId", DbType.String, filter.InterunitTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@DueDateStart", DbType.DateTime, filter.DueDateStart);
                    this.DbInstance.AddInParameter(
                        command, "@DueDateEnd", DbType.DateTime, filter.DueDateEnd);
                    this.DbInstance.AddInParameter(
                        command, "@ProductTypeId", DbType.String, filter.ProductTypeId);
                    this.DbInstance.AddInParameter(
                        command, "@ServiceFeeType", DbType.Int32, filter.ServiceFeeType);

                    this.DbInstance.AddInParameter(
                        command, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(
                        command, "@PageSize", DbType.Int32, filter.PageSize);
                    // AnsiString binds both sort values as non-Unicode strings.
                    this.DbInstance.AddInParameter(
                        command, "@SortColumn", DbType.AnsiString, filter.SortColumn);
                    this.DbInstance.AddInParameter(
                        command, "@SortOrder", DbType.AnsiString, filter.SortOrder);
                    // The total comes back through @TotalCount here, not @RecordCount as in
                    // SelectInterunitProductList.
                    this.DbInstance.AddOutParameter(
                        command, "@TotalCount", DbType.Int32, 4);

                    DataSet ds = this.DbInstance.ExecuteDataSet(command);
                    object totalCount = this.DbInstance.GetParameterValue(command, "@TotalCount");
                    // A null value becomes 0; any other value is unboxed straight to int, so it
                    // must arrive as a boxed Int32 or the cast throws and the general catch
                    // rewraps it.
                    filter.TotalCount = totalCount == null ? 0 : (int)totalCount;

                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion 

        #region 导入往来单位产品数据验证重复

        /// <summary>
        /// 验证往来单位产品是否已经存在
        /// true:存在
        /// false:不存在
        /// </summary>
        /// <param name="interunitTypeId"></param>
        /// <param name="productTypeId"></param>
        /// <returns></returns>
        public bool SelectInterunitProductCount(string interunitTypeId, string productTypeId)
        {
            try
            {
                // COUNT(*) always returns exactly one row, even when nothing matches, so
                // ExecuteScalar never yields null here.
                string sql = @"SELECT COUNT(*) FROM dbo.CRM_InterunitProduct WHERE InterunitTypeId = @InterunitTypeId AND ProductTypeId = @ProductTypeId";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "@InterunitTypeId", DbType.String, interunitTypeId);
                    this.DbInstance.AddInParameter(command, "@ProductTypeId", DbType.String, productTypeId);

                    // In SQL Server COUNT(*) is an int, so the direct unboxing cast matches its
                    // type; any value above zero means the unit and product type pair already
                    // exists.
                    int cnt = (int)this.DbInstance.ExecuteScalar(command);
                    return cnt > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 根据来源类型删除数据 
        /// <summary>
        /// 删除往来单位产品 
        /// </summary>
        /// <param name="SourceType"></param>
        /// <param name="SourceTypeId"></param>
        public Boolean DeleteInterunitProductBySource(int SourceType, string SourceTypeId)
        {
            try
            {
                // Removes every product row stored with this source type and source id pair, which
                // may be more than one row.
                string sql = @"DELETE FROM dbo.CRM_InterunitProduct WHERE SourceType = @SourceType AND SourceTypeId = @SourceTypeId";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "@SourceType", DbType.Int32, SourceType);
                    this.DbInstance.AddInParameter(command, "@SourceTypeId", DbType.String, SourceTypeId);

                    int cnt = this.DbInstance.ExecuteNonQuery(command);
                    // True when at least one row was removed and false when none matched; unlike
                    // DeleteInterunitProduct, removing several rows still counts as success.
                    return cnt > 0;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 往来单位产品验证重复
        /// <summary>
        /// 往来单位产品验证重复
        /// </summary>
        /// <param name="interunitTypeId"></param>
        /// <param name="productTypeId"></param>
        /// <param name="productSN"></param>
        /// <param name="pId"></param>
        /// <returns></returns>
        public Boolean ValidateInterunitProductSN(string interunitTypeId, string productTypeId, string productSN, int pId)
        {
            try
            {
                // Id <> @Id leaves the product being edited out of the check, so saving an
                // unchanged serial number does not clash with itself. Example: if the only row
                // with this unit, product type and serial has Id 5, pId 5 gives count 0 and false,
                // while pId 7 gives 1 and true. An id that matches no row checks against all rows.
                string sql = @"SELECT COUNT(*) FROM dbo.CRM_InterunitProduct WHERE InterunitTypeId = @InterunitTypeId AND ProductTypeId = @ProductTypeId AND ProductSN = @ProductSN AND Id <> @Id";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "@InterunitTypeId", DbType.String, interunitTypeId);
                    this.DbInstance.AddInParameter(command, "@ProductTypeId", DbType.String, productTypeId);
                    // Under SQL Server's default null comparison, a null productSN equals no row,
                    // so the count is 0 and the method returns false.
                    this.DbInstance.AddInParameter(command, "@ProductSN", DbType.String, productSN);
                    this.DbInstance.AddInParameter(command, "@Id", DbType.Int32, pId);

                    int cnt = (int)this.DbInstance.ExecuteScalar(command);
                    // True means another row already uses this serial for the same unit and
                    // product type; false means the serial is free.
                    return cnt > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 根据往来单位获取往来单位大客户
        /// <summary>
        /// Returns every column of every crm_interunitVip row whose interunittypeId equals typeId,
        /// as the first result table; the table is empty when no rows match.
        /// </summary>
        public DataTable SelectInterunitVip(string typeId)
        {
            try
            {
                string sql = "select * from crm_interunitVip where interunittypeId =@typeid";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(
                        command, "@typeid", DbType.String,typeId);
                    DataSet ds = this.DbInstance.ExecuteDataSet(command);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 根据往来单位删除公共池数据
        /// <summary>
        /// 删除公共池数据
        /// </summary>
        /// <param name="creatorTypeID"></param>
        /// <param name="interunitTypeID"></param>
        /// <param name="objectType"></param>
        public void DeleteAllocationInterunit(string creatorTypeID, string interunitTypeID, CrmBizObjectType objectType)
        {
            try
            {
                // The batch first checks that both public-pool tables exist as user tables, so on
                // a database without them it does nothing and raises no error. It then acts only
                // if a setting row turns on the flag for this object type: IsAllocationComplete
                // for SalesRegister, IsAllocationDeal for SalesTask. ISNULL(..., -1) makes a null
                // flag count as off.
                string sql = @"
                    IF EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID('dbo.T_ZalvoLioPliugin_PublicSetting') AND OBJECTPROPERTY(id, N'IsUserTable') = 1) and EXISTS(SELECT 1 FROM sysobjects WHERE id=OBJECT_ID('dbo.T_ZalvoLioPliugin_PublicPool_AllocationInterunit') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    begin
                        if EXISTS(select 1 from T_ZalvoLioPliugin_PublicSetting where (isnull(IsAllocationComplete,-1)=1 and @objectType='SalesRegister') or (isnull(IsAllocationDeal,-1)=1 and @objectType='SalesTask') )
                        begin
	                        INSERT INTO dbo.T_ZalvoLioPliugin_PublicPool_Log
	                            ( OperationType ,
	                                HandlerTypeId ,
	                                HandleDate ,
	                                InterunitTypeId ,
	                                EmployeeTypeId ,
	                                IsAutoRecover 
	                            )
	                        SELECT top 1 0 AS OperationType,'0000000000' AS HandlerTypeId,GETDATE() AS HandleDate,InterunitTypeID,EmployeeTypeID,0 AS IsAutoRecover FROM T_ZalvoLioPliugin_PublicPool_AllocationInterunit where InterunitTypeID=@InterunitTypeID and EmployeeTypeID=@EmployeeTypeID;
                    
                            INSERT INTO dbo.CRM_InterunitTypeIDCache(InterunitTypeID,EmployeeTypeID,OP)values(@InterunitTypeID,@EmployeeTypeID,@OP);
                    
                            DELETE FROM T_ZalvoLioPliugin_PublicPool_AllocationInterunit where InterunitTypeID=@InterunitTypeID and EmployeeTypeID=@EmployeeTypeID ; 
                        end
                    end
                    
                ";
                // Inside the batch, the log insert must run before the DELETE because it copies
                // one matching allocation row that the DELETE then removes. If no allocation row
                // matches, the log insert adds nothing, but the CRM_InterunitTypeIDCache row is
                // still written.
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // creatorTypeID is bound as @EmployeeTypeID, so the allocation rows logged and
                    // deleted are those of this creator and this interunit.
                    this.DbInstance.AddInParameter(
                        command, "@EmployeeTypeID", DbType.String,creatorTypeID);
                    this.DbInstance.AddInParameter(
                        command, "@InterunitTypeID", DbType.String, interunitTypeID);
                    // @OP is always the fixed text publicpooldel and is written to the OP column
                    // of the cache row.
                    this.DbInstance.AddInParameter(
                        command, "@OP", DbType.String, "publicpooldel");
                    // The enum member's name is compared in SQL with 'SalesRegister' and
                    // 'SalesTask'; any other object type meets neither condition, so nothing
                    // changes.
                    this.DbInstance.AddInParameter(
                        command, "@objectType", DbType.String,objectType.ToString());
                    // The row count is not used, so the caller gets no sign of whether anything
                    // was logged, cached or deleted.
                    this.DbInstance.ExecuteNonQuery(command);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
