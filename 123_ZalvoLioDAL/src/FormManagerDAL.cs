/*
 * Reads and writes custom form definitions in the CRM database through DbInstance. It covers paged
 * and single form lookups, deletion with a usage check, field lists, the four stored HTML
 * templates, and saving a form with its fields. Most methods build one command from a stored
 * procedure or parameterized SQL, execute it, and return a DataTable, DataSet, string or output
 * code. SaveForm is the only multi-command path: for customer form types it runs three procedures
 * in order on one connection and transaction, passing the form ID returned by the first to the
 * other two. Every method handles exceptions the same way: CrmCustomException passes through, and
 * anything else is logged and rethrown as ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 单据管理 数据层
    /// </summary>
    public class FormManagerDAL : CrmDalBase
    {
        #region 表单管理
        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="formType">表单类型</param>
        /// <param name="filedType">表单字段类型</param>
        /// <param name="strFormName">自定义表单名字</param>
        /// <param name="pageindex">当前页</param>
        /// <param name="pagesize">页大小</param>
        /// <returns>返回表单列表</returns>
        public System.Data.DataSet GetFormListTable(FormType? formType, FormFieldType? filedType, string strFormName, int pageindex, int pagesize)
        {
            try
            {
                // The whole DataSet is returned, so every result set the procedure produces
                // reaches the caller unchanged.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ListForm"))
                {

                    // A null filedType or formType is handed to the parameter as is, and the
                    // procedure decides how an absent filter is treated.
                    DbInstance.AddInParameter(cmd, "FieldType", DbType.Int32, filedType);
                    DbInstance.AddInParameter(cmd, "FormName", DbType.String, strFormName);
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.String, formType);
                    // Both paging values are sent as strings, not integers.
                    DbInstance.AddInParameter(cmd, "pagesize", DbType.String, pagesize.ToString());
                    // RecoundCount carries the number of rows before the requested page, not a
                    // total. With pagesize 20 and pageindex 3 it is 20 * (3 - 1) = 40, and
                    // pageindex 1 gives 0.
                    DbInstance.AddInParameter(cmd, "RecoundCount", DbType.String, (pagesize * (pageindex - 1)).ToString());

                    return DbInstance.ExecuteDataSet(cmd);

                }
            }
            catch (CrmCustomException)
            {
                // Caught first so the application's own exceptions pass through unlogged and
                // unwrapped; the later catches would otherwise turn them into ProgramException.
                throw;
            }
            catch (DbException dbex)
            {
                // Database errors are logged with the localized data-access message plus the full
                // exception text, then replaced by a ProgramException carrying only the message
                // and code -1, so callers never see the DbException itself.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error message and wrapped the same
                // way; the remaining methods repeat this three-catch shape.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取表单
        /// </summary>
        /// <param name="id">表单id</param>
        /// <returns>返回表单</returns>
        public DataTable SelectForm(int id)
        {
            try
            {
                // Explain is turned into an empty string when NULL, so callers can read the column
                // without a DBNull check.
                string sqlstring = "select id, Name,isnull(Explain,'')as Explain ,CoObject,FieldType,CoTemplateID from CRM_CustomHtml where ID=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstring))
                {

                    DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, id);
                    // A plain SELECT always yields one result set, so Tables[0] is present and
                    // simply empty when no form has this ID.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="fieldType">表单类型</param>
        /// <returns>返回表单列表</returns>
        public DataTable SelectForm(FormFieldType fieldType, int? coTemplateID)
        {
            try
            {
                // Only forms with CoObject = 'System' and the given field type are returned, and
                // the template filter is appended only when coTemplateID has a value. With
                // coTemplateID null the text ends after the CoObject test and forms of every
                // template match; with coTemplateID 5 it gains AND CoTemplateID=@CoTemplateID.
                string sqlstring = string.Format(@"SELECT  id ,
                                        Name ,
                                        ISNULL(Explain, '') AS Explain ,
                                        CoObject ,
                                        FieldType ,
                                        CoTemplateID
                                FROM    dbo.CRM_CustomHtml
                                WHERE   FieldType = @FieldType AND CoObject = 'System' {0}",
                                                        coTemplateID.HasValue ? " AND CoTemplateID=@CoTemplateID" : string.Empty);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlstring))
                {
                    DbInstance.AddInParameter(cmd, "FieldType", DbType.Int32, fieldType);
                    // The parameter is added even when coTemplateID is null, and in that case the
                    // SQL text never references it.
                    DbInstance.AddInParameter(cmd, "CoTemplateID", DbType.Int32, coTemplateID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除表单
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <returns></returns>
        public int DeleteForm(int formId)
        {
            try
            {
                // The outcome comes back only through the @ErrCode output; the result sets the
                // procedure returns are discarded.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FormDel"))
                {
                    DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, formId);
                    DbInstance.AddOutParameter(cmd, "@ErrCode", DbType.Int32, 4);
                    // Output parameters are filled only after execution completes, so the read
                    // below must follow this call.
                    DbInstance.ExecuteDataSet(cmd);
                    // The direct cast needs a non-null integer; a DBNull output fails the cast and
                    // surfaces as a ProgramException from the generic catch.
                    int i = (int)DbInstance.GetParameterValue(cmd, "@ErrCode");
                    return i;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 表单要删除时，查看表单是否被使用
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public DataTable SelectFormUseInfo(int formId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectFormUsedInfo"))
                {
                    DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, formId);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // Callers get null, not an empty table, when the procedure returns no result
                    // set, so they must check for null before reading rows.
                    return ds.Tables.Count > 0 ? ds.Tables[0] : null;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 表单模板管理
        /// <summary>
        /// 获取表单字段
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <returns></returns>
        public DataTable SelectFormFields(int formId, int isDetail)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FormGetAllField"))
                {
                    DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                    DbInstance.AddInParameter(cmd, "isDetail", DbType.Int32, isDetail);
                    // Tables[0] throws if the procedure returns no result set, and that error
                    // reaches the caller as a ProgramException.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// DESIGN模板时获取的表单字段
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <returns></returns>
        public DataTable SelectFormTemplateDesignFields(int formId)
        {
            try
            {
                // Uses a different procedure from SelectFormFields and passes no isDetail value.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FormGetField"))
                {
                    DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, formId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取表单模板
        /// </summary>
        /// <param name="FormID">表单id</param>
        /// <param name="Flag">模板Flag,0为编辑模板,1为打印模板</param>
        /// <param name="isDesign">需要的是html的背景格式还是显示格式,true为背景格式</param>
        /// <returns></returns>
        public string SelectFormTemplate(int FormID, int Flag, bool isDesign)
        {
            try
            {
                string seleSql;
                // Four columns hold the templates, chosen by two switches. isDesign true picks
                // DesignHtml or PrintHtml, false picks ShowHtml or PrintShowHtml; Flag 0 picks the
                // first of each pair and any other Flag value the second. For example, isDesign
                // false with Flag 1 reads PrintShowHtml, and isDesign true with Flag 2 reads
                // PrintHtml.
                if (!isDesign)
                {
                    if (Flag == 0)
                    {
                        seleSql = "select ShowHtml from CRM_CustomHtml where id=@FormID";
                    }
                    else
                    {
                        seleSql = "select PrintShowHtml from CRM_CustomHtml where id=@FormID";
                    }
                }
                else if (Flag == 0)
                {
                    seleSql = "select DesignHtml from CRM_CustomHtml where id=@FormID";
                }
                else
                {
                    seleSql = "select PrintHtml from CRM_CustomHtml where id=@FormID";
                }

                // Only the column name varies between the four texts; the form ID is always bound
                // as a parameter.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(seleSql))
                {
                    DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, FormID);
                    // Convert.ToString turns both a missing row (null) and a NULL column (DBNull)
                    // into an empty string, so callers never receive null.
                    return Convert.ToString(DbInstance.ExecuteScalar(cmd));

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存表单模板
        /// </summary>
        /// <param name="FormID">表单id</param>
        /// <param name="Flag">模板Flag,0为编辑模板,1为打印模板</param>
        /// <param name="DesignHtml">模板格式</param>
        /// <param name="showHtml">模板显示格式</param>
        /// <returns></returns>
        public int SaveFormTemplateHtml(int FormID, int Flag, string DesignHtml, string showHtml)
        {
            try
            {
                // Both HTML strings go to the procedure in one call together with Flag; the result
                // code comes back only through the ErrCode output, which is read after
                // ExecuteNonQuery.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FormHtml"))
                {
                    DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, FormID);
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, Flag);
                    DbInstance.AddInParameter(cmd, "DesignHtml", DbType.String, DesignHtml);
                    DbInstance.AddInParameter(cmd, "showhtml", DbType.String, showHtml);
                    DbInstance.AddOutParameter(cmd, "ErrCode", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "ErrCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Saves a form in one of two ways, chosen by form.FieldType. For CustomerForm and
        /// CustomerFormInOpprrtunity it writes the form header, then its fields, then runs
        /// spCRM_FormTable, all in one transaction, and returns the form ID from the header
        /// procedure. For any other field type it only updates display names in
        /// CRM_ConstDefineCusSetting and returns 0. hasDetail and hasMaster are used only in the
        /// first path.
        /// </summary>
        public int SaveForm(FormInfo form, int hasDetail, int hasMaster, List<FormField> lst)
        {
            try
            {
                if (form.FieldType == FormFieldType.CustomerForm || form.FieldType == FormFieldType.CustomerFormInOpprrtunity)
                {

                    // The three commands share this connection and one transaction, so the header,
                    // the field rows and the final procedure commit or roll back together.
                    using (DbConnection cnn = DbInstance.CreateConnection())
                    {
                        DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_Form");

                        #region 添加参数
                        DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, form.ID);
                        DbInstance.AddInParameter(cmd, "FormName", DbType.String, form.Name);
                        DbInstance.AddInParameter(cmd, "hasDetail", DbType.Int32, hasDetail);
                        DbInstance.AddInParameter(cmd, "hasMaster ", DbType.Int32, hasMaster);
                        DbInstance.AddInParameter(cmd, "CoObject ", DbType.String, form.CoObject);
                        DbInstance.AddInParameter(cmd, "FieldType ", DbType.Int32, form.FieldType);
                        DbInstance.AddInParameter(cmd, "Explain ", DbType.String, form.Explain);
                        DbInstance.AddInParameter(cmd, "Visible ", DbType.Int32, 1);
                        DbInstance.AddInParameter(cmd, "CoTemplateID", DbType.Int32, form.CoTempleteID);
                        // ErrCode brings back the saved form's ID, and a value of zero or less is
                        // treated below as a duplicate name.
                        DbInstance.AddOutParameter(cmd, "ErrCode", DbType.Int32, 0);
                        DbCommand cmd2 = DbInstance.GetStoredProcCommand("spCRM_FormField");
                        // These are starting values only. The loop overwrites most of them for
                        // each field, but Digital, styleClass, getValueFlag and valueChangeFunc
                        // are never reset and keep these values for every call. CoTempletID stays
                        // 1 for the Flag -1 call and takes form.CoTempleteID only inside the loop.
                        // FormID is replaced before first use.
                        DbInstance.AddInParameter(cmd2, "Flag", DbType.Int32, -1);
                        DbInstance.AddInParameter(cmd2, "FormID", DbType.Int32, form.ID);
                        DbInstance.AddInParameter(cmd2, "FieldName", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "ShowType", DbType.Int32, 0);
                        DbInstance.AddInParameter(cmd2, "oldShowType", DbType.Int32, 0);
                        DbInstance.AddInParameter(cmd2, "oldName", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "DefaultValueArray", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "isDetail", DbType.Int32, 0);
                        DbInstance.AddInParameter(cmd2, "DisplayName", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "Digital", DbType.Int32, -1);
                        DbInstance.AddInParameter(cmd2, "styleClass", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "getValueFlag", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "clickFunction", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "valueChangeFunc", DbType.String, string.Empty);
                        DbInstance.AddInParameter(cmd2, "oldid", DbType.Int32, 0);
                        DbInstance.AddInParameter(cmd2, "IsShow", DbType.Boolean, true);
                        DbInstance.AddInParameter(cmd2, "isShowInAdd", DbType.Boolean, true);
                        DbInstance.AddInParameter(cmd2, "IsSecrecy", DbType.Boolean, false);
                        DbInstance.AddInParameter(cmd2, "isAllowNull", DbType.Boolean, true);
                        DbInstance.AddInParameter(cmd2, "CoTempletID", DbType.Int32, 1);


                        DbCommand cmd3 = DbInstance.GetStoredProcCommand("spCRM_FormTable");
                        // intFormID is likewise reset to the returned ID before this command runs.
                        DbInstance.AddInParameter(cmd3, "intFormID", DbType.Int32, form.ID);

                        #endregion

                        #region 数据访问

                        cnn.Open();
                        DbTransaction tran = cnn.BeginTransaction();

                        try
                        {
                            // All three commands are bound to this connection and transaction
                            // before any runs, so their work commits or rolls back as one unit.
                            cmd.Connection = cnn;

                            cmd.Transaction = tran;
                            cmd2.Transaction = tran;
                            cmd2.Connection = cnn;
                            cmd3.Transaction = tran;
                            cmd3.Connection = cnn;
                            cmd.ExecuteNonQuery();
                            // form.ID is overwritten with the procedure's result before the check,
                            // so the caller's object holds this value even if a later step fails
                            // and rolls back.
                            form.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "ErrCode"));
                            // A result of 0 or less aborts the save with the duplicate-name
                            // BusinessException, and the catch below rolls back the header write
                            // first.
                            if (form.ID <= 0)
                            {
                                throw new BusinessException("表单名称已经存在。", null, -1);
                            }
                            // The field procedure must use the ID just returned, not the one
                            // passed in, so the fields attach to the ID the header procedure
                            // reported.
                            DbInstance.SetParameterValue(cmd2, "FormID", form.ID);
                            // One call runs with Flag -1 and the placeholder field values before
                            // any field is sent; Flag is then switched to 0 for every field in
                            // lst.
                            cmd2.ExecuteNonQuery();
                            DbInstance.SetParameterValue(cmd2, "Flag", 0);
                            // An empty lst skips the loop, leaving only the Flag -1 call and the
                            // table procedure.
                            foreach (FormField  l in lst)
                            {
                                DbInstance.SetParameterValue(cmd2, "FieldName", l.FieldName);
                                DbInstance.SetParameterValue(cmd2, "ShowType", (int)l.ShowType);
                                DbInstance.SetParameterValue(cmd2, "oldShowType", l.OldShowType);
                                DbInstance.SetParameterValue(cmd2, "oldName", l.OldFieldName);
                                DbInstance.SetParameterValue(cmd2, "DefaultValueArray", l.DefaultValueArray);
                                DbInstance.SetParameterValue(cmd2, "DisplayName", l.DisplayName);
                                DbInstance.SetParameterValue(cmd2, "isDetail", l.isDetail);
                                DbInstance.SetParameterValue(cmd2, "clickFunction", l.ClickFunction);
                                DbInstance.SetParameterValue(cmd2, "oldid", l.OldID);
                                DbInstance.SetParameterValue(cmd2, "IsShow", l.IsShow);
                                DbInstance.SetParameterValue(cmd2, "isShowInAdd", l.IsShowInAdd);
                                DbInstance.SetParameterValue(cmd2, "IsSecrecy", l.IsSecrecy);
                                DbInstance.SetParameterValue(cmd2, "isAllowNull", l.IsAllowNull);
                                DbInstance.SetParameterValue(cmd2, "CoTempletID", form.CoTempleteID);
                                cmd2.ExecuteNonQuery();
                            }

                            DbInstance.SetParameterValue(cmd3, "intFormID", form.ID);
                            // Runs once, after all fields are written, with the same form ID.
                            cmd3.ExecuteNonQuery();
                            // Commit happens only after all three steps succeed, and the returned
                            // value is the ID from ErrCode.
                            tran.Commit();
                            return form.ID;

                        }
                        catch (Exception exc)
                        {
                            // Any failure above, including the duplicate-name check, undoes the
                            // whole transaction before the exception goes on to the outer catches.
                            tran.Rollback();
                            throw exc;
                        }
                        finally
                        {
                            // The connection is closed here whether the transaction committed or
                            // rolled back.
                            cnn.Close();
                        }
                        #endregion
                    }
                }
                else
                {
                    // For every other field type only display names change. Each field's
                    // DisplayName is written to the CRM_ConstDefineCusSetting row matched by that
                    // field's own FormID and its OldID, not by form.ID.
                    using (DbConnection cnn = DbInstance.CreateConnection())
                    {
                        var cmd = DbInstance.GetSqlStringCommand("update CRM_ConstDefineCusSetting set TagObjectValue=@DisplayName where FormID=@FormID and id=@id");
                        #region 添加参数
                        // Parameters are declared without values and filled for each field in the
                        // loop, so one command is reused for every update.
                        DbInstance.AddInParameter(cmd, "DisplayName", DbType.String);
                        DbInstance.AddInParameter(cmd, "FormID", DbType.Int32);
                        DbInstance.AddInParameter(cmd, "id", DbType.Int32);
                        
                       
                        #endregion

                        #region 数据访问
                        cmd.Connection = cnn;
                        cnn.Open();
                        DbTransaction tran = cnn.BeginTransaction();

                        try
                        {
                            cmd.Connection = cnn;
                            cmd.Transaction = tran;
                            // The row count from each update is not checked, so a field that
                            // matches no row is skipped without error. An empty lst commits an
                            // empty transaction and still returns 0.
                            foreach (FormField dr in lst)
                            {
                                DbInstance.SetParameterValue(cmd, "DisplayName", dr.DisplayName);
                                DbInstance.SetParameterValue(cmd, "FormID", dr.FormID);
                                DbInstance.SetParameterValue(cmd, "id", dr.OldID);
                                cmd.ExecuteNonQuery();
                            }
                            
                            tran.Commit();
                            // This path always returns 0, unlike the first path, which returns the
                            // form ID.
                            return 0;
                        }
                        catch (Exception exc)
                        {
                            // A failure on any field also rolls back the display names already
                            // written for earlier fields.
                            tran.Rollback();
                            throw exc;
                        }
                        finally
                        {
                            cnn.Close();
                        }
                        #endregion
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        #endregion

        #region 针对对象动作类别的表单标识
        /// <summary>
        /// 获取对象动作类别表单列表
        /// </summary>
        /// <param name="mainObjectType">主对象类型</param>
        /// <param name="mainObjectId">主对象标识</param>
        /// <param name="maxCount">返回最大条数</param>
        /// <param name="pageIndex">页码索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataTable SelectCoFormList(CrmBizObjectType mainObjectType, string mainObjectId, int maxCount = 0, int pageIndex = -1, int pageSize = 30)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    // Object types go to the procedure as database strings through
                    // CrmBizObjectTypeDBMap, and the B side is always FormInfo.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.FormInfo));
                    DbInstance.AddInParameter(cmd, "@intMaxRecorderCount", DbType.Int32, maxCount);
                    // The current user's TypeID from the base class goes with every call; if
                    // CurrentUserInfo is null, the access throws and surfaces as a
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    // The defaults maxCount 0, pageIndex -1 and pageSize 30 are passed on as is,
                    // and the procedure decides what they mean.
                    DbInstance.AddInParameter(cmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@pageSize", DbType.Int32, pageSize); 
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据关联标志获取关联信息
        /// </summary>
        /// <param name="relationid">关联ID</param>
        /// <returns></returns>
        public DataRow SelectCoFormInfo(int relationid)
        {
            try
            {
                // The LEFT JOIN keeps the form row even when no employee matches creatorTypeId;
                // CreateorName is then NULL.
                string sqlString = @"SELECT a.*,b.Name AS CreateorName FROM crm_formInfo AS a
                                LEFT JOIN dbo.CRM_Employee AS b ON a.creatorTypeId = b.TypeID
                                WHERE a.id=@RelationID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                {
                    DbInstance.AddInParameter(cmd, "@RelationID", DbType.Int32, relationid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns the first row, or null when nothing matches, so callers must check
                    // for null; if several rows match, only the first is returned.
                    return (dt.Rows.Count > 0) ? dt.Rows[0] : null;

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
