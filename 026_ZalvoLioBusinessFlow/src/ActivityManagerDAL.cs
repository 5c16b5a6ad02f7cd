/*
 * Reads and writes activity records and their related rows through stored procedures and inline
 * SQL, returning DataTables, row counts or procedure return codes to callers. Each public method
 * builds one command on DbInstance, binds its parameters and runs it. All public methods share the
 * same error handling: custom CRM exceptions pass through unchanged, while database errors and any
 * other errors are written to Logger and rethrown as ProgramException carrying only the message.
 * The four list queries first pass their filter through GetAdvancedConditionList, which loads
 * field settings via SelectAdvancedFieldList and turns each advanced condition into an " AND
 * a.<field> ..." line that is sent to the procedure as one text parameter.
 */
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// The class holds no instance fields and every method works through DbInstance, so calls do
    /// not depend on one another. The one exception is GetAdvancedConditionList, which the list
    /// queries run before they build their own command.
    /// </summary>
    public class ActivityManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 高级查询允许的比较运算符
        /// </summary>
        private static readonly string[] AllowedOperators = { "=", "<>", "!=", ">", ">=", "<", "<=" };

        #region 公文添加，修改，删除

        /// <summary>
        /// 添加公文
        /// </summary>
        /// <param name="model"></param>
        public int Add(ref ActivityDetail model)
        {
            // Inserts a new activity through spCRM_ActivityAdd and returns the procedure's RETURN
            // status. Only when that status is 0 is the TypeID generated by the procedure copied
            // into model.TypeID.
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, model.StyleID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, model.SerialNumber);                  
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, model.Description);                    
                    // DescriptionLen is taken from the model as given; it is not recomputed from
                    // Description here.
                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, model.DescriptionLen);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                    // CheckStatus, CheckType and SignType are read through .Value, so each must
                    // hold a value. An empty one throws InvalidOperationException before anything
                    // reaches the database, and the general catch below logs it and rewraps it as
                    // ProgramException.
                    DbInstance.AddInParameter(dbCommand, "@chvStatus", DbType.String, CheckStateTypeDBMap.ToDBString(model.CheckStatus.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    // A null classification is sent as 0 rather than as NULL. For example,
                    // Classification2 = null is bound as @intClassification2 = 0.
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, model.Classification1.HasValue ? model.Classification1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, model.Classification2.HasValue ? model.Classification2.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, model.Classification3.HasValue ? model.Classification3.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, model.Department);
                    // The bool is turned into the integer 1 or 0 because the procedure parameter
                    // is declared as Int32.
                    DbInstance.AddInParameter(dbCommand, "@intUseDes", DbType.Int32, model.UseDescription ? 1 : 0);
                    DbInstance.AddInParameter(dbCommand, "@intFormID", DbType.Int32, model.FormID);
                    // The department-range, data-type, parent, emotion, lock, password and IP
                    // parameters are always bound to fixed 0 or empty-string values. Nothing from
                    // the model is used for them.
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@intDataType", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@chvEmotion", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@intLocked", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvPassword", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@chvIpAddress", DbType.String, "");
                    // The numeric, text, date and combo extension values are passed as the model
                    // holds them, with no defaulting. This differs from the classifications above.
                    DbInstance.AddInParameter(dbCommand, "@Num1", DbType.Decimal, model.Num1);
                    DbInstance.AddInParameter(dbCommand, "@Num2", DbType.Decimal, model.Num2);
                    DbInstance.AddInParameter(dbCommand, "@Num3", DbType.Decimal, model.Num3);
                    DbInstance.AddInParameter(dbCommand, "@Num4", DbType.Decimal, model.Num4);
                    DbInstance.AddInParameter(dbCommand, "@Num5", DbType.Decimal, model.Num5);
                    DbInstance.AddInParameter(dbCommand, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(dbCommand, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(dbCommand, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(dbCommand, "@Field4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(dbCommand, "@Field5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(dbCommand, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(dbCommand, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(dbCommand, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(dbCommand, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, model.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);
                    // This output parameter receives the new TypeID. Its value can only be read
                    // after ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
                    // The ReturnValue direction captures the procedure's RETURN status rather than
                    // a result set. The remaining arguments give the source column, row version
                    // and initial value, which this command leaves empty.
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // GetParameterValue returns object, so Convert.ToInt32 turns the status into
                    // the int that is returned.
                    int retValue = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                    // A non-zero status is returned unchanged and leaves model.TypeID as it was.
                    // Callers therefore need to check the result before they rely on TypeID.
                    if (retValue == 0)
                    {
                        model.TypeID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                    }
                    return retValue;
                }
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are caught first and rethrown with a bare throw, so their
                // type and stack trace reach the caller intact. Without this, they would fall into
                // the general catch below and be rewrapped.
                throw;
            }
            catch (DbException exp)
            {
                // The full exception text is logged under the DATA_ACCESS_ERROR message. The
                // ProgramException thrown next carries only exp.Message, so the original stack
                // trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                // Any other failure is logged under UNKNOWN_ERROR and rewrapped the same way. This
                // includes a null model or a missing nullable value.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 修改公文
        /// </summary>
        /// <param name="model"></param>
        public int Update(string userTypeId, ActivityDetail model, bool isForLog)
        {
            // Saves an edited activity through spCRM_ActivityEdit and returns the procedure's
            // RETURN status. Unlike Add, it sends no status or creator parameter. userTypeId is
            // bound as the editor instead.
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityEdit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, model.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSerialNumber", DbType.String, model.SerialNumber);
                    // CheckType and SignType must hold values here too, for the same .Value reason
                    // as in Add.
                    DbInstance.AddInParameter(dbCommand, "@chvOrderOfSign", DbType.String, CheckMethodTypeDBMap.ToDBString(model.CheckType.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvWayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(model.SignType.Value));
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, model.StyleID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, model.Description);

                    DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.Int32, model.DescriptionLen);
                    // Null classifications become 0 exactly as in Add, so an edit can turn a
                    // stored classification into 0 when the model leaves it null.
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, model.Classification1.HasValue ? model.Classification1.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, model.Classification2.HasValue ? model.Classification2.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@intClassification3", DbType.Int32, model.Classification3.HasValue ? model.Classification3.Value : 0);
                    DbInstance.AddInParameter(dbCommand, "@chvDepartment", DbType.String, model.Department);
                    DbInstance.AddInParameter(dbCommand, "@intFormID", DbType.Int32, model.FormID);
                    DbInstance.AddInParameter(dbCommand, "@EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddInParameter(dbCommand, "@isForLog", DbType.Boolean, isForLog);//表示是否记日志
                    // These are the same fixed placeholder values that Add sends for the same
                    // parameter names.
                    DbInstance.AddInParameter(dbCommand, "@intDepartmentRange", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@intDataType", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvParentTypeID", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@chvEmotion", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@intLocked", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvPassword", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@chvIpAddress", DbType.String, "");
                    DbInstance.AddInParameter(dbCommand, "@Num1", DbType.Decimal, model.Num1);
                    DbInstance.AddInParameter(dbCommand, "@Num2", DbType.Decimal, model.Num2);
                    DbInstance.AddInParameter(dbCommand, "@Num3", DbType.Decimal, model.Num3);
                    DbInstance.AddInParameter(dbCommand, "@Num4", DbType.Decimal, model.Num4);
                    DbInstance.AddInParameter(dbCommand, "@Num5", DbType.Decimal, model.Num5);
                    DbInstance.AddInParameter(dbCommand, "@Field1", DbType.String, model.Field1);
                    DbInstance.AddInParameter(dbCommand, "@Field2", DbType.String, model.Field2);
                    DbInstance.AddInParameter(dbCommand, "@Field3", DbType.String, model.Field3);
                    DbInstance.AddInParameter(dbCommand, "@Field4", DbType.String, model.Field4);
                    DbInstance.AddInParameter(dbCommand, "@Field5", DbType.String, model.Field5);
                    DbInstance.AddInParameter(dbCommand, "@date1", DbType.DateTime, model.Date1);
                    DbInstance.AddInParameter(dbCommand, "@date2", DbType.DateTime, model.Date2);
                    DbInstance.AddInParameter(dbCommand, "@combox1", DbType.Int32, model.Combox1);
                    DbInstance.AddInParameter(dbCommand, "@combox2", DbType.Int32, model.Combox2);
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, model.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, model.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, model.DataCleaningOk);
                    DbInstance.AddParameter(dbCommand, "@return", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Original, null);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The status is returned as is. No output value is read back into the model,
                    // so TypeID and the other fields stay as the caller set them.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@return"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                // Same logging and rewrapping path as in Add.
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 删除公文 删除将删除所有相关信息 包括关联表
        /// </summary>
        /// <param name="typeId"></param>
        public void Delete(string typeId, string szMode)
        {
            // szMode selects one of three actions. "delete" runs spCRM_ActivityDel, while
            // "delmark" and "undelmark" only set CRM_Activity.IsDeleted to 1 or 0 for that TypeID.
            try
            {
                if (!string.IsNullOrWhiteSpace(szMode))
                {
                    // The mode is lower-cased and trimmed so that " DelMark " still becomes
                    // "delmark". A null or blank mode skips this step and then matches none of the
                    // branches.
                    szMode = szMode.ToLower().Trim();
                }
                // Any other mode, including null or an unrecognised word, falls through all three
                // branches. The method then returns without running a command or raising an error.
                if (szMode == "delete")
                {
                    using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityDel"))
                    {
                        DbInstance.AddInParameter(dbCommand, "typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
                else if (szMode == "delmark")
                {
                    // This is a soft delete: the row stays in the table. SelectActivityTotal,
                    // which has no IsDeleted filter, still counts it.
                    using (var dbCommand = DbInstance.GetSqlStringCommand(
                        "UPDATE [CRM_Activity] SET [IsDeleted] = 1 WHERE [TypeID] = @typeId"))
                    {
                        DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
                else if (szMode == "undelmark")
                {
                    // Reverses delmark for the same TypeID. Running it on a row that was never
                    // marked just writes 0 again, and an unknown TypeID changes no rows.
                    using (var dbCommand = DbInstance.GetSqlStringCommand(
                        "UPDATE [CRM_Activity] SET [IsDeleted] = 0 WHERE [TypeID] = @typeId"))
                    {
                        DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 要签发的公文
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <param name="isDesc"></param>
        /// <returns></returns>
        public DataTable GetListMine(ActivitySearchMyFilter search, int pageIndex, int pageSize, int returnAll, bool isDesc = false)
        {
            // Returns one page of activities from spCRM_ActivityListMine. The advanced-condition
            // text is built first so it can be bound alongside the other filters.
            try
            {
                string custormConditionStr;
                // Field show types are looked up in the settings of template 1 for every search
                // made through this method.
                GetAdvancedConditionList(search, 1, out custormConditionStr);
                //传入的查询字符串长度做检查，如果大于预定义值长度，截断多余字符
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords) && search.ChvKeywords.Length > 50)
                {
                    // The keyword is shortened on the search object itself, so the caller sees the
                    // cut value afterwards. For example, a 60-character keyword keeps only its
                    // first 50 characters.
                    search.ChvKeywords = search.ChvKeywords.Substring(0, 50);
                }
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityListMine"))
                {
                    // A blank keyword is sent as an empty string. Any other keyword passes through
                    // ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : search.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, search.ChvStyle);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.Int32, search.IntClassification1);
                    DbInstance.AddInParameter(dbCommand, "@intClassification2", DbType.Int32, search.IntClassification2);
                    DbInstance.AddInParameter(dbCommand, "chvDepartment", DbType.String, search.ChvDepartment);
                    // An unset status or sign-state filter is sent as an empty string rather than
                    // NULL. A set one is turned into its database text by the matching DBMap.
                    DbInstance.AddInParameter(dbCommand, "chvStatus", DbType.String, search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "chvSignState", DbType.String, search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, search.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "chvDelFlag", DbType.String, search.ChvDelFlag);
                    DbInstance.AddInParameter(dbCommand, "chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "chvInterunitTypeID", DbType.String, search.ChvInterunitTypeID);
                    // pageIndex, pageSize, isDesc and returnAll go to the procedure unchanged.
                    // This method does not check their ranges.
                    DbInstance.AddInParameter(dbCommand, "intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "intCount", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "isDesc", DbType.Boolean, isDesc);

                    DbInstance.AddInParameter(dbCommand, "signer", DbType.String, search.signer);
                    DbInstance.AddInParameter(dbCommand, "checker", DbType.String, search.checker);

                    // The condition text is sent as one string parameter. It is empty when the
                    // filter has no usable advanced conditions.
                    DbInstance.AddInParameter(dbCommand, "chvCustormCondition", DbType.String, custormConditionStr);
                    DbInstance.AddInParameter(dbCommand, "returnAll", DbType.Int32, returnAll);

                    // Only the first result set is returned. Any further tables the procedure
                    // produces are dropped.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 待办公文
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <param name="isDesc"></param>
        /// <returns></returns>
        public DataTable GetListCheck(ActivityCheckFilter search, int pageIndex, int pageSize, int returnAll, bool isDesc = false)
        {
            // Lists the activities for the checker view from spCRM_ActivityListMineSign. The
            // values are passed without parameter names, so their order in this list is the only
            // thing tying each one to a procedure parameter. Inserting or moving a value shifts
            // every later one.
            try
            {
                string custormConditionStr;
                GetAdvancedConditionList(search, 1, out custormConditionStr);
                // Keyword handling matches GetListMine, except that no 50-character cut is made
                // here. An unset CheckActionType or sign state becomes an empty string.
                return DbInstance.ExecuteDataSet(
                    "spCRM_ActivityListMineSign",
                    string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : search.ChvKeywords.ReplaceSqlInjectChar(),
                    search.ChvStyle,
                    search.DtmDateLowerLimit,
                    search.DtmDateUpperLimit,
                    search.IntClassification1,
                    search.IntClassification2,
                    search.ChvDepartment,
                    search.CheckActionType.HasValue ? CheckActionTypeDBMap.ToDBString(search.CheckActionType.Value) : "",
                    search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "",
                    search.CheckorTypeID,
                    search.ChvDelFlag,
                    search.ChvSortField,
                    search.CreatorName,
                    pageIndex,
                    search.ChvInterunitTypeID,
                    pageSize,
                    isDesc,
                    custormConditionStr,
                    returnAll).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 收文
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <param name="isDesc"></param>
        /// <returns></returns>
        public DataTable GetListReceive(ActivityMineReceiveFilter search, int pageIndex, int pageSize, int returnAll, bool isDesc = false)
        {
            // Uses the same positional call shape as GetListCheck. Here the action filter comes
            // from SignActionType and the status from ChvStatus, each sent as an empty string when
            // unset. ReceiveTypeID takes the slot that CheckorTypeID fills in GetListCheck.
            try
            {
                string custormConditionStr;
                GetAdvancedConditionList(search, 1, out custormConditionStr);
                // As with the other positional calls, the list order must match the parameter
                // order of spCRM_ActivityListMineReceive. Only Tables[0] of the result is
                // returned.
                return DbInstance.ExecuteDataSet(
                    "spCRM_ActivityListMineReceive",
                    string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : search.ChvKeywords.ReplaceSqlInjectChar(),
                    search.ChvStyle,
                    search.DtmDateLowerLimit,
                    search.DtmDateUpperLimit,
                    search.IntClassification1,
                    search.IntClassification2,
                    search.ChvDepartment,
                    search.SignActionType.HasValue ? SignActionTypeDBMap.ToDBString(search.SignActionType.Value) : "",
                    search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "",
                    search.ReceiveTypeID,
                    search.ChvDelFlag,
                    search.ChvSortField,
                    search.CreatorName,
                    pageIndex,
                    search.ChvInterunitTypeID,
                    pageSize,
                    isDesc,
                    custormConditionStr,
                    returnAll).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询公文列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <param name="isDesc"></param>
        /// <returns></returns>
        public DataTable GetListAll(ActivityAllFilter search, int pageIndex, int pageSize, int returnAll, bool isDesc = false)
        {
            // Runs the general activity search through spCRM_ActivityList. Its positional order
            // differs from the other lists: CreatorName and EmployeeTypeID come before the delete
            // flag, CreatorTypeID follows pageSize, and signer and checker sit between isDesc and
            // the condition text.
            try
            {
                string custormConditionStr;
                GetAdvancedConditionList(search, 1, out custormConditionStr);
                return DbInstance.ExecuteDataSet(
                    "spCRM_ActivityList",
                    string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : search.ChvKeywords.ReplaceSqlInjectChar(),
                    search.ChvStyle,
                    search.DtmDateLowerLimit,
                    search.DtmDateUpperLimit,
                    search.IntClassification1,
                    search.IntClassification2,
                    search.ChvDepartment,
                    search.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(search.ChvStatus.Value) : "",
                    search.ChvSignState.HasValue ? SignStateTypeDBMap.ToDBString(search.ChvSignState.Value) : "",
                    search.CreatorName,
                    search.EmployeeTypeID,
                    search.ChvDelFlag,
                    search.ChvSortField,
                    pageIndex,
                    search.ChvInterunitTypeID,
                    pageSize,
                    search.CreatorTypeID,
                    isDesc,
                    search.signer,
                    search.checker,
                    custormConditionStr,
                    returnAll).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询公文信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectActivityDetail(string typeId)
        {
            // Returns the activity row together with display names. Every join is a LEFT JOIN, so
            // a missing style, employee, department, classification or combo entry gives a NULL
            // name column instead of dropping the row. An unknown typeId gives an empty table.
            try
            {
                // CRM_Employee is joined three times under different aliases: d for the creator,
                // ed for the editor and rm for the Replacement column. Each name therefore comes
                // from its own lookup.
                string sql = @"SELECT 
	                    a.*,
	                    c.[Name] AS [StyleName],
	                    d.[Name] AS [CreatorName],
	                    e.[Name] AS [DepartmentName],
	                    f.[Name] AS [Classification1Name],
	                    g.[Name] AS [Classification2Name],
	                    h.[Name] AS [Classification3Name],ed.Name as EditorName
                        ,[ac1].[Name] AS Combox1Name,[ac2].[Name] AS Combox2Name
                        ,rm.Name AS ReplacementName
                    FROM 
	                    [CRM_Activity] AS a
	                    LEFT JOIN [CRM_ActivityStyle] AS c ON c.[TypeID] = a.[Style]
	                    LEFT JOIN [CRM_Employee] AS d ON d.[TypeID] = a.[CreatorTypeID]
                        LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
	                    LEFT JOIN [CRM_Department] AS e ON e.[TypeID] = a.[Department]
	                    LEFT JOIN [CRM_ActivityClassification1] AS f ON f.[ID] = a.[Classification1] 
	                    LEFT JOIN [CRM_ActivityClassification2] AS g ON g.[ID] = a.[Classification2] 
	                    LEFT JOIN [CRM_ActivityClassification3] AS h ON h.[ID] = a.[Classification3] 
                        LEFT JOIN [dbo].[CRM_ActivityCombox1] AS ac1 ON a.[combox1] = ac1.[ID]
                        LEFT JOIN [dbo].[CRM_ActivityCombox2] AS ac2 ON a.[combox2] = ac2.[ID]
                        LEFT JOIN CRM_EMPLOYEE AS rm ON a.Replacement=rm.TypeID
                    WHERE 
	                    a.[TypeID]=@typeId
                ";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // The caller receives a table with at most the rows matching this TypeID,
                    // holding every CRM_Activity column plus the joined names.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 公文数量统计
        /// </summary>
        /// <returns></returns>
        public int SelectActivityTotal()
        {
            // Counts every CRM_Activity row with no WHERE clause, whatever its IsDeleted or status
            // value.
            try
            {
                string sql = "select count(*) from CRM_Activity";

                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteScalar returns the count as object, and Convert.ToInt32 turns it into
                    // the int result.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion 公文添加，修改，删除

        #region 批示

        /// <summary>
        /// 查询批示列表
        /// </summary>
        /// <param name="typeId">公文typeid</param>
        /// <returns></returns>
        public DataTable GetProgressList(string typeId)
        {
            // Lists the records attached to one activity, newest first by createdate. The inner
            // JOIN to CRM_Employee drops any record whose CreatorTypeID has no matching employee,
            // so the result can hold fewer rows than the table stores for that activity.
            try
            {
                string sql = @"SELECT A.*,B.Name FROM [CRM_ActivityRecord] A JOIN CRM_Employee B ON (A.CreatorTypeID=B.TypeID) 
                    WHERE A.CoActivityTypeID =@typeId Order By a.createdate desc";
                var dbCommand = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 添加批示
        /// </summary>
        /// <param name="model"></param>
        public void AddUpdateProgressNote(ActivityProgressRecordInfo model)
        {
            // Inserts a record through spCRM_ActivityRecord with Flag fixed at 0. The Id generated
            // by the procedure is then copied into model.ID.
            try
            {
                var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityRecord");
                DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, 0);
                DbInstance.AddInParameter(dbCommand, "@CoActivityTypeID", DbType.String, model.CoActivityTypeID);
                DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, model.CreatorTypeID);
                DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, model.Description);
                // The length is taken from Description.Length, so a null Description throws
                // NullReferenceException before the call. The general catch logs that as an
                // unknown error.
                DbInstance.AddInParameter(dbCommand, "@intDescriptionLen", DbType.String, model.Description.Length);
                // CreateDate comes from this process's local clock at the moment of the call, not
                // from the model.
                DbInstance.AddInParameter(dbCommand, "@CreateDate", DbType.DateTime, DateTime.Now);
                DbInstance.AddOutParameter(dbCommand, "@Id", System.Data.DbType.Int32, 4);
                DbInstance.ExecuteNonQuery(dbCommand);
                // The direct (int) cast unboxes the output value, so a DBNull in @Id would make it
                // throw InvalidCastException.
                model.ID = (int)DbInstance.GetParameterValue(dbCommand, "@Id");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion 批示

        /// <summary>
        /// 选择相关公文列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectCoActivityList(string usertypeid, ActivityAllFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            // Returns one page of activities from spCRM_CoActivityAddList for the given employee
            // and related object. The procedure's @RowCount output is reported through totalCount.
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_CoActivityAddList"))
                {
                    // Keywords, CoObjectTypeId, ChvDepartment and CreatorTypeID pass through
                    // ReplaceSqlInjectChar directly, without the blank check that the list methods
                    // apply to keywords.
                    DbInstance.AddInParameter(dbCommand, "@chvKeywords", DbType.String, filter.ChvKeywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvStyle", DbType.String, filter.ChvStyle);
                    // CoObjectType is turned into its database text by CrmBizObjectTypeDBMap.
                    // ObjectB is sent as an empty string when unset, and as its ToString() text
                    // otherwise.
                    DbInstance.AddInParameter(dbCommand, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    DbInstance.AddInParameter(dbCommand, "@chvObjectATypeID", DbType.String, filter.CoObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    DbInstance.AddInParameter(dbCommand, "@intClassification1", DbType.String, filter.IntClassification1);
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@chvSortField", DbType.String, filter.ChvSortField);
                    DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, pageSize);
                    DbInstance.AddInParameter(dbCommand, "@DepartmentTypeID", DbType.String, filter.ChvDepartment.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, filter.CreatorTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, filter.DtmDateLowerLimit);
                    DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, filter.DtmDateUpperLimit);
                    DbInstance.AddOutParameter(dbCommand, "@RowCount", System.Data.DbType.Int32, 14);
                    // Only the first table is kept, and it is held in dt so the output count can
                    // be read before returning.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // The output value is read after ExecuteDataSet has finished reading the
                    // results. The direct cast assumes the procedure assigns @RowCount, because a
                    // DBNull would throw.
                    totalCount = (int)DbInstance.GetParameterValue(dbCommand, "@RowCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询下一个需要签发的公文校对人
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public DataTable SelectNextCheck(string TypeId)
        {
            // Picks the lowest-ID row in CRM_ActivityCoEmployee for this activity whose Style is
            // 'Signatary' and whose opinion is NULL. ISNULL turns NULL into the text 'Null', so an
            // opinion stored as exactly that text is matched as well. An empty table means no such
            // row is left.
            string sql = "SELECT TOP 1 * FROM [CRM_ActivityCoEmployee] WHERE [ActivityTypeID]=@TypeId and ISNULL(opinion,'Null')='Null' AND [Style]='Signatary' ORDER BY [ID]";
            try
            {
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TypeId", DbType.String, TypeId);
                    // The parameter is named without an @ prefix and bound to the @TypeId
                    // placeholder of the SQL text.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 已修改过的、已发送成功的公文不允许删除
        /// </summary>
        /// <param name="szCoObject">CrmBizObjectType.Communique:修改或删除的是收文表，此时需要将收文对象（包括多收文、负责人、有ા为参数传入；
        /// CrmBizObjectType.Activity:修改或删除的是发文表，此时需要判定相应的文件是否已经被修改过（是否存在以此文件为修改对象的收文）</param>
        public bool HasHistory(string szTypeID, CrmBizObjectType szCoObject = CrmBizObjectType.Activity)
        {
            // Returns true when CRM_CoObject links this activity, on the ObjectB side, to another
            // activity on the ObjectA side, with both sides tagged with the szCoObject type, and
            // that other activity has the Checking status.
            try
            {
                using (var dbCommand = DbInstance.GetSqlStringCommand(@"
                Select top 1 1 From CRM_CoObject as a inner Join CRM_Activity as b on a.ObjectBTypeID = b.TypeID  and a.ObjectB=@CoObject
                inner join CRM_Activity c on a.ObjectATypeID=c.typeid and a.ObjectA=@CoObject
                where b.TypeID=@TypeID and c.Status=@Status"))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(szCoObject));
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, szTypeID);
                    // The status is compared by its database text from CheckStateTypeDBMap, so it
                    // must match how Checking is stored in CRM_Activity.Status.
                    DbInstance.AddInParameter(dbCommand, "@Status", DbType.String, CheckStateTypeDBMap.ToDBString(CheckStateType.Checking));//已发送
                    // Select top 1 1 yields either one row or none, and ExecuteScalar returns null
                    // when there are no rows, so the null test alone decides the answer.
                    return DbInstance.ExecuteScalar(dbCommand) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// Runs spCRM_ActivityResubmit with the employee and the two TypeIDs exactly as given.
        /// Nothing is read back, so success is signalled only by the absence of an exception.
        /// </summary>
        public void ActivityResubmit(string EmployeeTypeId, string orignalTypeId, string TypeID)
        {
            try
            {
                using (var dbCommand = DbInstance.GetStoredProcCommand("spCRM_ActivityResubmit"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, EmployeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvorignalTypeID", DbType.String, orignalTypeId);
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 查询上一次发文表信息
        /// </summary>
        /// <param name="currentTypeId"></param>
        /// <returns></returns>
        public DataTable SelectActivityDetailOfMyLast(string currentTypeId)
        {
            // Returns the creator's most recent activity with display names, choosing the row with
            // the highest ID whose CreatorTypeID equals currentTypeId. The subquery applies no
            // IsDeleted filter, and a creator with no activities gives an empty table.
            try
            {
                // Unlike SelectActivityDetail, this query does not join the editor, combo or
                // replacement names, so those name columns are absent from the result.
                string sql = @"SELECT 
	                    a.*,
	                    c.[Name] AS [StyleName],
	                    d.[Name] AS [CreatorName],
	                    e.[Name] AS [DepartmentName],
	                    f.[Name] AS [Classification1Name],
	                    g.[Name] AS [Classification2Name],
	                    h.[Name] AS [Classification3Name]
                    FROM 
	                    [CRM_Activity] AS a
	                    LEFT JOIN [CRM_ActivityStyle] AS c ON c.[TypeID] = a.[Style]
	                    LEFT JOIN [CRM_Employee] AS d ON d.[TypeID] = a.[CreatorTypeID]
	                    LEFT JOIN [CRM_Department] AS e ON e.[TypeID] = a.[Department]
	                    LEFT JOIN [CRM_ActivityClassification1] AS f ON f.[ID] = a.[Classification1] 
	                    LEFT JOIN [CRM_ActivityClassification2] AS g ON g.[ID] = a.[Classification2] 
	                    LEFT JOIN [CRM_ActivityClassification3] AS h ON h.[ID] = a.[Classification3] 
                    WHERE 
	                    a.[TypeID]=(select top 1 TypeID from CRM_Activity where CreatorTypeID=@CreatorTypeID order by ID desc)
                ";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, currentTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// Writes isEnabled, whatever int it is, into CRM_ContentTemplate.EnabledFlow for the
        /// template with this ID. An ID that matches no row updates nothing and raises no error.
        /// </summary>
        public void UpdateTemplateFlowEnabled(int templateID, int isEnabled)
        {
            try
            {
                string sql = "update CRM_ContentTemplate set EnabledFlow=@IsFlowEnabled where ID=@TempletID";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "TempletID", DbType.Int32, templateID);
                    DbInstance.AddInParameter(dbCommand, "IsFlowEnabled", DbType.Int32, isEnabled);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// Loads one template's advanced-search field settings as two tables. Tables[0] holds
        /// system fields (isSysData = 1) ordered by isDetail then SortOrder. Tables[1] holds custom
        /// fields (isSysData = 0) ordered by SortOrder and excludes one more ShowType. Both select
        /// the same columns, with IsDynamic fixed to 0, so GetAdvancedConditionList scans them with
        /// the same code.
        /// </summary>
        public DataSet SelectAdvancedFieldList(int template)
        {
            try
            {
                // Only rows with CoObject 'Activity', isShowInAdd = 1 and the given CoTempletID
                // are returned in either table.
                string sql = @"
                                SELECT  TagObjectName,TagObjectValue,CoTableField,isSysData,ShowType,
                                        0 AS IsDynamic,FormID,ID AS RowID,CoTempletID AS TemplateID
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'Activity' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1
                                AND CoTempletID=@CoTempletID 
                                AND ShowType not in(30,34) 
                                ORDER BY isDetail, SortOrder asc ;

                                SELECT  TagObjectName,TagObjectValue,CoTableField,isSysData,ShowType,
                                        0 AS IsDynamic,FormID,ID AS RowID,CoTempletID AS TemplateID
                                FROM    dbo.CRM_ConstDefineCusSetting 
                                WHERE   CoObject = 'Activity'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                        AND CoTempletID=@CoTempletID
                                       AND ShowType not in(30,34,105) 
                                ORDER BY SortOrder ASC;
                        ";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CoTempletID", DbType.Int32, template);
                    // The whole DataSet is returned because callers index both result tables by
                    // position: 0 for system fields and 1 for custom fields.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// Turns the filter's advanced conditions into SQL text, one " AND a.&lt;field&gt;
        /// &lt;test&gt;" line per usable condition, returned through custormConditionStr. A
        /// condition is skipped when it is null, when its field name or operator is blank, when the
        /// field name holds other than word characters, when Value and MaxValue are both blank, or
        /// when a plain operator is not in AllowedOperators. For example, Field1 with "in" and
        /// Value "a,b'c", when DataType is not EnumableMulti, gives " AND a.Field1 IN
        /// ('a','b''c')".
        /// </summary>
        private void GetAdvancedConditionList(ActivityBaseFilter searchFilter, int templeateId, out string custormConditionStr)
        {
            // Starts as an empty string, so a filter with no conditions yields an empty string
            // rather than null.
            custormConditionStr = string.Empty;
            var tmpStringWriter = new System.IO.StringWriter();
            if (searchFilter.AdvancedConditionList != null && searchFilter.AdvancedConditionList.Count > 0)
            {
                // The settings query runs once per call, before the loop, and every condition
                // reuses its result.
                DataSet fieldSource = this.SelectAdvancedFieldList(templeateId);
                foreach (var item in searchFilter.AdvancedConditionList)
                {
                    if (item != null && !string.IsNullOrWhiteSpace(item.FieldName) && !string.IsNullOrWhiteSpace(item.Condition))
                    {
                        //字段名只允许字母、数字和下划线
                        if (!Regex.IsMatch(item.FieldName, @"^\w+$"))
                        {
                            // Skipping means an invalid field name silently drops that condition.
                            // In .NET, \w also matches non-ASCII letters and digits, so such names
                            // still pass this check.
                            continue;
                        }
                        // The between branch can work with only MaxValue, so either bound being
                        // filled is enough to keep the condition.
                        if (!string.IsNullOrWhiteSpace(item.Value) || !string.IsNullOrWhiteSpace(item.MaxValue))
                        {
                            // value holds only the part after the column name, such as "IN (...)"
                            // or "LIKE ..."; the column is added when the line is written below.
                            var value = string.Empty;
                            #region 转换数据
                            // For "in", the field's control type decides how the list is matched.
                            // Multi-line text and remark fields are forced to String, and
                            // drop-downs become EnumableMulti. The system fields are searched first,
                            // and the custom fields only if no match was found there.
                            if (item.Condition.ToLower() == "in")
                            {
                                // isfiltter stays true until a matching field with a text or
                                // drop-down show type is found. Only then is the custom-field
                                // table skipped.
                                bool isfiltter = true;
                                // Rows are read as "showType" while the query returns "ShowType".
                                // DataRow still finds the column because column lookup falls back
                                // to a case-insensitive match when there is no exact one.
                                foreach (DataRow dr in fieldSource.Tables[0].Rows)
                                {
                                    if (dr["CoTableField"].ToString() == item.FieldName)
                                    {
                                        // A matching field with any other show type leaves
                                        // DataType as the caller set it, and the scan moves on to
                                        // the remaining rows.
                                        if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.LongTextbox
                                            || int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.RemarkTextbox)
                                        {
                                            item.DataType = FieldAbstractDataType.String;
                                            isfiltter = false;
                                            break;
                                        }
                                        else if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.DropDownList)
                                        {
                                            item.DataType = FieldAbstractDataType.EnumableMulti;
                                            isfiltter = false;
                                            break;
                                        }
                                    }
                                }
                                if (isfiltter)
                                {
                                    foreach (DataRow dr in fieldSource.Tables[1].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == item.FieldName)
                                        {
                                            if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.LongTextbox
                                                || int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.RemarkTextbox)
                                            {
                                                item.DataType = FieldAbstractDataType.String;
                                                isfiltter = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.DropDownList)
                                            {
                                                item.DataType = FieldAbstractDataType.EnumableMulti;
                                                isfiltter = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // EnumableMulti fields hold several values in one column, so each
                                // wanted value is matched as a substring and the matches are
                                // joined with OR. For example, Value "x,y" on Field1 gives " (
                                // a.Field1 like '%x%' or a.Field1 like '%y%' ) ".
                                if (item.DataType == FieldAbstractDataType.EnumableMulti)
                                {
                                    List<string> lsStr = item.Value.Split(',').Select((str) => { return str ?? ""; }).ToList();
                                    List<string> results = new List<string>();
                                    foreach (string singleStr in lsStr)
                                    {
                                        // Quotes are doubled, but % and _ inside a value are not
                                        // escaped, so they act as LIKE wildcards.
                                        results.Add(" a." + item.FieldName + " like '%" + singleStr.Replace("'", "''") + "%'");
                                    }
                                    if (results.Count > 0)
                                    {
                                        // value already holds the full "a.Field like ..."
                                        // expression here, so it is written without the generic
                                        // " AND a.{0} {1}" prefix below.
                                        value = " ( " + string.Join(" or ", results) + " ) ";
                                        if (!item.IsDynamic)
                                        {
                                            // IsDynamic conditions are still turned into value but
                                            // never written. The continue below skips the common
                                            // writer in both cases.
                                            tmpStringWriter.WriteLine(" AND" + value);
                                        }
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Each comma-separated item is quoted and its single quotes
                                    // are doubled, while spaces around commas are kept. For
                                    // example, "a, b" becomes IN ('a',' b').
                                    value = string.Format("IN ({0})", string.Join(",", item.Value.Split(',').Select((str) => { return "'" + str.Replace("'", "''") + "'"; }).ToList()));
                                }
                            }
                            else if (item.Condition.ToLower() == "notin")
                            {
                                // Field-type detection is identical to the "in" branch, so a field
                                // resolves to the same DataType for both operators. Only the
                                // generated tests differ.
                                bool isfiltter = true;
                                foreach (DataRow dr in fieldSource.Tables[0].Rows)
                                {
                                    if (dr["CoTableField"].ToString() == item.FieldName)
                                    {
                                        if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.LongTextbox
                                            || int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.RemarkTextbox)
                                        {
                                            item.DataType = FieldAbstractDataType.String;
                                            isfiltter = false;
                                            break;
                                        }
                                        else if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.DropDownList)
                                        {
                                            item.DataType = FieldAbstractDataType.EnumableMulti;
                                            isfiltter = false;
                                            break;
                                        }
                                    }
                                }
                                if (isfiltter)
                                {
                                    foreach (DataRow dr in fieldSource.Tables[1].Rows)
                                    {
                                        if (dr["CoTableField"].ToString() == item.FieldName)
                                        {
                                            if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.LongTextbox
                                            || int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.RemarkTextbox)
                                            {
                                                item.DataType = FieldAbstractDataType.String;
                                                isfiltter = false;
                                                break;
                                            }
                                            else if (int.Parse(dr["showType"].ToString()) == (int)FormFieldShowType.DropDownList)
                                            {
                                                item.DataType = FieldAbstractDataType.EnumableMulti;
                                                isfiltter = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Each value becomes a "not like" test on its own, and the tests
                                // are joined with AND, so a row must contain none of the values.
                                if (item.DataType == FieldAbstractDataType.EnumableMulti)
                                {
                                    List<string> lsStr = item.Value.Split(',').Select((str) => { return str ?? ""; }).ToList();
                                    List<string> results = new List<string>();
                                    foreach (string singleStr in lsStr)
                                    {
                                        // Quotes are doubled the same way as in the "in" branch.
                                        // For example, Value "x,y" on Field1 gives " ( a.Field1
                                        // not like '%x%' and a.Field1 not like '%y%' ) ".
                                        results.Add(" a." + item.FieldName + " not like '%" + singleStr.Replace("'", "''") + "%'");
                                    }
                                    if (results.Count > 0)
                                    {
                                        value = " ( " + string.Join(" and ", results) + " ) ";
                                        if (!item.IsDynamic)
                                        {
                                            // Written with the same " AND" prefix as the "in"
                                            // case, and skipped for IsDynamic items.
                                            tmpStringWriter.WriteLine(" AND" + value);
                                        }
                                        continue;
                                    }
                                }
                                else
                                {
                                    // NOT IN uses the same quoting as IN. For example, Value "x"
                                    // gives NOT IN ('x').
                                    value = string.Format("NOT IN ({0})", string.Join(",", item.Value.Split(',').Select((str) => { return "'" + str.Replace("'", "''") + "'"; }).ToList()));
                                }
                            }
                            else if (item.Condition.ToLower() == "like")
                            {
                                // Joining a one-element array yields just that cleaned value. For
                                // example, Value abc becomes LIKE '%abc%' when
                                // ReplaceSqlInjectChar leaves it unchanged.
                                value = string.Format("LIKE '%{0}%'", string.Join(",", new string[] { item.Value.ReplaceSqlInjectChar() }));
                            }
                            else if (item.Condition.ToLower() == "between")
                            {
                                // Between only produces text for Number and DateTime conditions.
                                // The DataType here is whatever the caller set, since the
                                // field-type lookup runs only for "in" and "notin".
                                if (item.DataType == FieldAbstractDataType.Number)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        // With both bounds, the upper one is rounded up to a whole
                                        // number and written back into item.MaxValue. For example,
                                        // Value 2.5 and MaxValue 7.2 give "  BETWEEN 2.5 AND 8"
                                        // under a culture that reads '.' as the decimal point.
                                        item.MaxValue = Math.Ceiling(Convert.ToDouble(item.MaxValue)).ToString();
                                        value = string.Format("  BETWEEN {0} AND {1}", Convert.ToDouble(item.Value).ToString(CultureInfo.InvariantCulture), item.MaxValue);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        value = string.Format("  >= '{0}'", item.Value.Replace("'", "''"));
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        // With only an upper bound, the value is written as a
                                        // plain unquoted number and not rounded. For example,
                                        // MaxValue 10 gives "  <= 10".
                                        value = string.Format("  <= {0}", Convert.ToDouble(item.MaxValue).ToString(CultureInfo.InvariantCulture));
                                    }
                                }
                                else if (item.DataType == FieldAbstractDataType.DateTime)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        // The lower date is moved back one day before ToLateNight
                                        // and ToCommonFormat turn it into text. item.Value is
                                        // overwritten with that text.
                                        item.Value = Convert.ToDateTime(item.Value).AddDays(-1).ToLateNight().ToCommonFormat();
                                    }
                                    if (!string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        // The upper date goes through ToLateNight without a day
                                        // shift. MaxValue is overwritten as well, so the item no
                                        // longer holds the caller's original text after this call.
                                        item.MaxValue = Convert.ToDateTime(item.MaxValue).ToLateNight().ToCommonFormat();
                                    }
                                    if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        // Both formatted dates are written inside quotes, one on
                                        // each side of BETWEEN.
                                        value = string.Format(" BETWEEN '{0}' AND '{1}'", item.Value, item.MaxValue);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.Value))
                                    {
                                        value = string.Format("  >= '{0}'", item.Value);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(item.MaxValue))
                                    {
                                        value = string.Format("  <= '{0}'", item.MaxValue);
                                    }
                                }
                            }
                            else
                            {
                                // A plain comparison must be one of the seven listed operators
                                // after trimming. Anything else, such as "like%" or a stray word,
                                // drops the condition.
                                if (!AllowedOperators.Contains(item.Condition.Trim()))
                                {
                                    continue;
                                }
                                // The operator is written as the caller gave it, including any
                                // surrounding spaces, and the value is always quoted. For example,
                                // ">=" with Value 5 gives ">= '5' " when ReplaceSqlInjectChar
                                // leaves 5 unchanged.
                                value = string.Format("{0} '{1}' ", item.Condition, item.Value.ReplaceSqlInjectChar());
                            }
                            #endregion 转换数据

                            // IsDynamic items reach this point with a built value but are not
                            // written, so they never appear in the returned text.
                            if (!item.IsDynamic)
                            {
                                // The name is matched lower-cased, so "StyleName" and "stylename"
                                // both map to a.Style. Only three display names are remapped. Any
                                // other name is used directly as a column of alias a, which relies
                                // on the word-character check above.
                                switch (item.FieldName.ToLower())
                                {
                                    case "stylename":
                                        tmpStringWriter.WriteLine(string.Format(" AND a.Style {0}", value));
                                        break;
                                    case "classification1name":
                                        tmpStringWriter.WriteLine(string.Format(" AND a.Classification1 {0}", value));
                                        break;
                                    case "classification2name":
                                        tmpStringWriter.WriteLine(string.Format(" AND a.Classification2 {0}", value));
                                        break;
                                    default:
                                        tmpStringWriter.WriteLine(string.Format(" AND a.{0} {1}", item.FieldName, value));
                                        break;
                                }
                            }
                        }
                    }
                }
                // Each written condition ends with WriteLine's line break, so the result is a run
                // of " AND ..." lines passed to the procedure as one string.
                custormConditionStr = tmpStringWriter.ToString();
            }
        }

        /// <summary>
        /// Stores the cleaned abstract and mobile text for one activity and always sets
        /// DataCleaningOk to true, whatever the topic object holds. An unknown TypeID updates no
        /// rows and raises no error.
        /// </summary>
        public void UpdateAbstractAndMobileDescption(ActivityInfo topic)
        {
            try
            {
                using (var dbCommand = DbInstance.GetSqlStringCommand("update CRM_Activity set ClearHtmlAbstract=@ClearHtmlAbstract,MobileDescription=@MobileDescription,DataCleaningOk=@DataCleaningOk where typeid=@typeid"))
                {
                    DbInstance.AddInParameter(dbCommand, "@ClearHtmlAbstract", DbType.String, topic.ClearHtmlAbstract);
                    DbInstance.AddInParameter(dbCommand, "@MobileDescription", DbType.String, topic.MobileDescription);
                    DbInstance.AddInParameter(dbCommand, "@DataCleaningOk", DbType.Boolean, true);
                    DbInstance.AddInParameter(dbCommand, "@typeid", DbType.String, topic.TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                // Same logging and rewrapping path as every other public method in this class.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
    }
}
