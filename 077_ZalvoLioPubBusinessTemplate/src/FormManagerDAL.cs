/*
 * Reads and writes custom form definitions, their fields, their stored HTML templates and their
 * usage data through the Enterprise Library database object DbInstance inherited from CrmDalBase.
 * Each public method builds one command, either inline SQL with named parameters or a stored
 * procedure, runs it, and returns a DataTable, DataSet, DataRow, scalar string or an integer read
 * from an output parameter. Every method shares the same error wrapper: CrmCustomException passes
 * through, a DbException is logged with the data-access message, and any other exception is logged
 * with the unknown-error message, both then rethrown as ProgramException. SaveForm is the only
 * method that runs several commands on one explicitly opened connection inside a single
 * transaction.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 自定义表单管理
    /// </summary>
    public class FormManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取表单字段
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public DataTable SelectFormFieldUsedList(int formId)
        {
            try
            {
                // SELECT * means the returned columns follow the table definition. Rows with
                // isUsed other than 1 are filtered out, as are rows whose FieldName is null or
                // empty, because ISNULL maps null to '' before the comparison. Rows come back in
                // FormDesignOrder, and a form with no matching fields yields an empty table rather
                // than null.
                string strSql = "SELECT *"
                     + " FROM CRM_FormFieldUsedInfo WHERE FormID=@formId and isUsed=1 and isnull(FieldName,'')<>'' order by FormDesignOrder";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "formId", DbType.Int32, formId);
                    // A single SELECT produces exactly one table, so Tables[0] is the whole
                    // result; the using block disposes the command after the table has been read.
                    return DbInstance.ExecuteDataSet(sc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Catch order matters here: the CRM-specific exception must be caught before
                // DbException and Exception. Otherwise it would be logged and rewrapped as
                // ProgramException, and callers could no longer tell it apart from an
                // infrastructure failure.
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                // Only se.Message is carried into the ProgramException, so the inner exception and
                // its stack survive only in the log line written just above.
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 保存表单字段
        /// </summary>
        /// <param name="fieldxml"></param>
        /// <param name="formId"></param>
        public void SaveFormFieldUsedList(string fieldxml, int formId)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_SaveFormFieldUsedList"))
                {
                    // The whole field list travels as one XML string, so a single procedure call
                    // handles the full set. Parsing the XML and applying it to formId are left
                    // entirely to spCRM_SaveFormFieldUsedList.
                    DbInstance.AddInParameter(sc, "fieldxml", DbType.String, fieldxml);
                    DbInstance.AddInParameter(sc, "formId", DbType.Int32, formId);
                    // The affected-row count from ExecuteNonQuery is discarded; this method
                    // signals failure only by throwing.
                    DbInstance.ExecuteNonQuery(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #region 自定义表单
        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="formType">表单类型</param>
        /// <param name="filedType">表单（视图|编辑|筛选）</param>
        /// <param name="isEssenceCRM">是否是系统表单</param>
        /// <param name="strFormName">表单名称</param>
        /// <param name="pageindex">当前页码</param>
        /// <param name="pagesize">每页显示记录数</param>
        /// <returns></returns>
        public DataSet GetFormListTable(FormType? formType, FormFieldType? filedType, bool isEssenceCRM, string strFormName, int pageindex, int pagesize)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_ListForm"))
                {
                    // filedType and formType are nullable enums bound directly. Enterprise Library
                    // binds a null value as a database null, so the procedure receives NULL when
                    // no type is chosen.
                    DbInstance.AddInParameter(sc, "FieldType", DbType.Int32, filedType);
                    DbInstance.AddInParameter(sc, "FormName", DbType.String, strFormName);
                    DbInstance.AddInParameter(sc, "CoObject", DbType.String, formType);
                    DbInstance.AddInParameter(sc, "IsEssenceCRM", DbType.Boolean, isEssenceCRM);
                    // Page size and row offset are both sent as strings, not integers, matching
                    // the DbType.String declarations.
                    DbInstance.AddInParameter(sc, "pagesize", DbType.String, pagesize.ToString());
                    // RecoundCount is the number of rows before the requested page, with pageindex
                    // treated as 1-based. For example, pagesize 20 and pageindex 3 give 20 * (3 -
                    // 1) = 40, and pageindex 1 gives 0.
                    DbInstance.AddInParameter(sc, "RecoundCount", DbType.String, (pagesize * (pageindex - 1)).ToString());
                    // The whole DataSet is returned rather than Tables[0], so callers see every
                    // result set spCRM_ListForm emits.
                    return DbInstance.ExecuteDataSet(sc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询表单基本资料
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectForm(int id)
        {
            try
            {
                // Explain is coalesced to an empty string so callers never see DBNull in that
                // column. An id with no row yields an empty table, not null.
                string strSql = "select id, Name,isnull(Explain,'')as Explain ,CoObject,FieldType,CoTemplateID,IsValidateRight from CRM_CustomHtml where ID=@id";
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "@Id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(sc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 查询表单基本资料
        /// </summary>
        /// <param name="fieldType"></param>
        /// <param name="coTemplateID"></param>
        /// <returns></returns>
        public DataTable SelectForm(FormFieldType fieldType, int? coTemplateID)
        {
            try
            {
                // Only system forms (CoObject = 'System') of the given FieldType are selected. The
                // CoTemplateID condition is spliced into the text only when coTemplateID has a
                // value; with no value, forms of every template ID are returned.
                string strSql = string.Format(@"SELECT  id ,
                                        Name ,
                                        ISNULL(Explain, '') AS Explain ,
                                        CoObject ,
                                        FieldType ,
                                        CoTemplateID,
                                        IsValidateRight
                                FROM    dbo.CRM_CustomHtml
                                WHERE   FieldType = @FieldType AND CoObject = 'System' {0}", coTemplateID.HasValue ? " AND CoTemplateID=@CoTemplateID" : string.Empty);
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "FieldType", DbType.Int32, fieldType);
                    // The CoTemplateID parameter is added in both cases. When coTemplateID is
                    // null, the SQL text contains no @CoTemplateID placeholder, so the value is
                    // never read.
                    DbInstance.AddInParameter(sc, "CoTemplateID", DbType.Int32, coTemplateID);
                    return DbInstance.ExecuteDataSet(sc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除表单
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public int DeleteForm(int formId)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_FormDel"))
                {
                    DbInstance.AddInParameter(sc, "@FormID", DbType.Int32, formId);
                    // The procedure reports its outcome through @ErrCode; the 4 is the parameter
                    // size, the byte width of an Int32.
                    DbInstance.AddOutParameter(sc, "@ErrCode", DbType.Int32, 4);
                    // ExecuteDataSet is used only to run the procedure, and any result sets it
                    // returns are discarded. The output parameter can be read only after execution
                    // completes.
                    DbInstance.ExecuteDataSet(sc);
                    // The raw ErrCode is returned unchanged; interpreting the code is left to the
                    // caller.
                    return (int)DbInstance.GetParameterValue(sc, "@ErrCode");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询表单于哪些模块中使用
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public DataTable SelectFormUseInfo(int formId)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_SelectFormUsedInfo"))
                {
                    DbInstance.AddInParameter(sc, "@FormID", DbType.Int32, formId);
                    DataSet ds = DbInstance.ExecuteDataSet(sc);
                    // If spCRM_SelectFormUsedInfo emits no result set at all, null is returned
                    // instead of failing on Tables[0]. Callers must therefore handle null as well
                    // as an empty table.
                    return ds.Tables.Count > 0 ? ds.Tables[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取表单所有字段列表
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public DataTable SelectFormFields(int formId, int isDetail)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_FormGetAllField"))
                {
                    DbInstance.AddInParameter(sc, "FormID", DbType.Int32, formId);
                    // isDetail is forwarded as an int with no checking here; its effect on which
                    // fields come back is decided inside spCRM_FormGetAllField.
                    DbInstance.AddInParameter(sc, "isDetail", DbType.Int32, isDetail);
                    return DbInstance.ExecuteDataSet(sc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取模板设计字段
        /// </summary>
        /// <param name="formId">表单ID</param>
        /// <param name="flag">值:0代表表单设计换行排版布局,1代表打印布局</param>
        /// <returns></returns>
        public DataTable SelectFormTemplateDesignFields(int formId, int flag)
        {
            try
            {
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_FormGetField"))
                {
                    DbInstance.AddInParameter(sc, "FormID", DbType.Int32, formId);
                    // flag is forwarded unchanged, and no range check is made on this side.
                    DbInstance.AddInParameter(sc, "Flag", DbType.Int32, flag);
                    return DbInstance.ExecuteDataSet(sc).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 调用模板
        /// </summary>
        /// <param name="FormID">模板ID</param>
        /// <param name="Flag">模板类型(0:换行表单 1:打印模板 2:换行表单预览 3:打印模板预览)</param>
        /// <param name="isDesign">是否是设计器</param>
        /// <returns></returns>
        public string SelectFormTemplate(int FormID, int Flag, bool isDesign)
        {
            try
            {
                string strSql;
                // Two switches pick one of four columns. isDesign chooses designer HTML
                // (DesignHtml, PrintHtml) over rendered HTML (ShowHtml, PrintShowHtml), and Flag
                // chooses the layout. Only Flag == 0 selects a line-layout column, so 1, 2, 3 or
                // any other value reads a print column. For example, isDesign false with Flag 3
                // reads PrintShowHtml.
                if (!isDesign)
                {
                    if (Flag == 0)
                    {
                        strSql = "select ShowHtml from CRM_CustomHtml where id=@FormID";
                    }
                    else
                    {
                        strSql = "select PrintShowHtml from CRM_CustomHtml where id=@FormID";
                    }
                }
                else
                {
                    if (Flag == 0)
                    {
                        strSql = "select DesignHtml from CRM_CustomHtml where id=@FormID";
                    }
                    else
                    {
                        strSql = "select PrintHtml from CRM_CustomHtml where id=@FormID";
                    }
                }

                // Only the column name differs between the four SQL strings; the form id always
                // goes in through the @FormID parameter.
                using (DbCommand sc = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(sc, "FormID", DbType.Int32, FormID);
                    // Convert.ToString turns both a missing row (null scalar) and a NULL column
                    // (DBNull) into an empty string. Callers therefore get "" rather than null for
                    // a form with no stored HTML.
                    return Convert.ToString(DbInstance.ExecuteScalar(sc));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        ///模板保存
        ///  设计器保存formHtml的设计html，且items有值
        /// 模块预览页面保存的html预览效果html，且不存items
        /// </summary>
        /// <param name="FormID">模板ID</param>
        /// <param name="Flag">模板类型(0:换行表单 1:打印模板)</param>
        /// <param name="DesignHtml">模板的设计器Html</param>
        /// <param name="showHtml">模块预览页面保存的html预览效果html</param>
        /// <returns></returns>
        public int SaveFormTemplateHtml(int FormID, int Flag, string DesignHtml, string showHtml)
        {
            try
            {
                // Both HTML strings are always sent; which columns they are written to for a given
                // Flag is decided by spCRM_FormHtml.
                using (DbCommand sc = DbInstance.GetStoredProcCommand("spCRM_FormHtml"))
                {
                    DbInstance.AddInParameter(sc, "FormID", DbType.Int32, FormID);
                    DbInstance.AddInParameter(sc, "Flag", DbType.Int32, Flag);
                    DbInstance.AddInParameter(sc, "DesignHtml", DbType.String, DesignHtml);
                    DbInstance.AddInParameter(sc, "showhtml", DbType.String, showHtml);
                    // ErrCode is an Int32 output parameter, and its value after execution becomes
                    // the method's return value.
                    DbInstance.AddOutParameter(sc, "ErrCode", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(sc);
                    // The output value is only available after ExecuteNonQuery returns, which is
                    // why it is read on this line and not before.
                    return Convert.ToInt32(DbInstance.GetParameterValue(sc, "ErrCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="form">表单对象</param>
        /// <param name="fields">字段列表</param>
        /// <param name="delfields">删除字段列表</param>
        /// <returns></returns>
        public int SaveForm(FormInfo form, List<FormField> fields, List<int> delfields = null)
        {
            try
            {
                // Only the FieldType values listed here take the full path, which writes the form
                // row and its fields in one transaction. Any other type falls to the else branch,
                // which only rewrites display names of constant settings.
                if (form.FieldType == FormFieldType.自定义表单 || form.FieldType == FormFieldType.视图表单 || form.FieldType == FormFieldType.筛选表单 || form.FieldType == FormFieldType.公海表单
                    || form.FieldType == FormFieldType.销售机会表单 || form.FieldType == FormFieldType.内容表单 || form.FieldType == FormFieldType.理由表单 || form.FieldType == FormFieldType.导入表单
                    || form.FieldType == FormFieldType.导出表单 || form.FieldType == FormFieldType.报销表单 || form.FieldType == FormFieldType.会签表单 || form.FieldType == FormFieldType.更新表单)
                {
                    // hasDetail and hasMaster are 1 when at least one field carries the matching
                    // isDetail value, else 0. For example, three master fields and one detail
                    // field give hasMaster 1 and hasDetail 1, while an empty list gives 0 for
                    // both.
                    int hasDetail = fields.FindAll(item => item.isDetail == (int)FormFieldIsDetail.Detail).Count > 0 ? 1 : 0;
                    int hasMaster = fields.FindAll(item => item.isDetail == (int)FormFieldIsDetail.Master).Count > 0 ? 1 : 0;
                    // Captured before saving because form.ID is overwritten with the ID the
                    // procedure returns; the deletion step later needs to know whether the form
                    // was new.
                    bool isAdd = form.ID == 0;
                    
                    #region 表单的添修改
                    // All three commands are defined before the connection opens and are attached
                    // to it and to the transaction only afterwards, so none of them executes
                    // outside the transaction.
                    using (DbConnection conn = DbInstance.CreateConnection())
                    {
                        
                        //保存表单主体信息的命令定义
                        DbCommand upForm = DbInstance.GetStoredProcCommand("spCRM_Form");
                        DbInstance.AddInParameter(upForm, "FormID", DbType.Int32, form.ID);
                        DbInstance.AddInParameter(upForm, "FormName", DbType.String, form.Name);
                        DbInstance.AddInParameter(upForm, "hasDetail", DbType.Int32, hasDetail);
                        DbInstance.AddInParameter(upForm, "hasMaster ", DbType.Int32, hasMaster);
                        DbInstance.AddInParameter(upForm, "CoObject ", DbType.String, form.CoObject);
                        DbInstance.AddInParameter(upForm, "FieldType ", DbType.Int32, form.FieldType);
                        DbInstance.AddInParameter(upForm, "Explain ", DbType.String, form.Explain);
                        DbInstance.AddInParameter(upForm, "Visible ", DbType.Int32, 1);
                        DbInstance.AddInParameter(upForm, "CoTemplateID", DbType.Int32, form.CoTempleteID);
                        
                        //新增则保存创建人ID，修改则保存编辑人ID
                        DbInstance.AddInParameter(upForm, "EmployeeTypeID ", DbType.String, form.ID == 0 ? form.CreatorTypeID : form.EditorTypeID);
                        
                        // After execution, ErrCode carries the saved form's ID, which replaces
                        // form.ID below.
                        DbInstance.AddOutParameter(upForm, "ErrCode", DbType.Int32, 0);

                        //删除字段的命令定义
                        DbCommand delField = DbInstance.GetStoredProcCommand("spCRM_DelFormField");
                        // Placeholder that fixes the parameter's name and type; the real FieldID
                        // is set for each deleted field inside the transaction.
                        DbInstance.AddInParameter(delField, "FieldID", DbType.Int32, 0);

                        //保存字段的命令定义
                        DbCommand upField = DbInstance.GetStoredProcCommand("spCRM_FormField");
                        // These calls fix each parameter's name and type once; the loop below then
                        // overwrites most values per field. FormID is reset after the form row is
                        // saved, because for a new form it is still 0 here. Digital, styleClass,
                        // getValueFlag and valueChangeFunc are never set in the loop, so every
                        // field row is written with the defaults given here.
                        DbInstance.AddInParameter(upField, "FormID", DbType.Int32, form.ID);
                        DbInstance.AddInParameter(upField, "FieldID", DbType.Int32, 0);
                        DbInstance.AddInParameter(upField, "FieldName", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "ShowType", DbType.Int32, 0);
                        DbInstance.AddInParameter(upField, "DefaultValueArray", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "isDetail", DbType.Int32, 0);
                        DbInstance.AddInParameter(upField, "DisplayName", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "Digital", DbType.Int32, -1);
                        DbInstance.AddInParameter(upField, "styleClass", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "getValueFlag", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "clickFunction", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "valueChangeFunc", DbType.String, string.Empty);
                        DbInstance.AddInParameter(upField, "IsShow", DbType.Boolean, true);
                        DbInstance.AddInParameter(upField, "isShowInAdd", DbType.Boolean, true);
                        DbInstance.AddInParameter(upField, "IsSecrecy", DbType.Boolean, false);
                        DbInstance.AddInParameter(upField, "isAllowNull", DbType.Boolean, true);
                        DbInstance.AddInParameter(upField, "CoTempletID", DbType.Int32, 1);
                        DbInstance.AddInParameter(upField, "TablePrefix", DbType.Int32, 1);
                        DbInstance.AddInParameter(upField, "IsDefault", DbType.Int32, 1);
                        // TableName is declared without a value; it receives item.TableName for
                        // each field in the loop.
                        DbInstance.AddInParameter(upField, "TableName", DbType.String);

                        // The connection opens only here, and the transaction begun next covers
                        // every write that follows.
                        conn.Open();
                        DbTransaction trans = conn.BeginTransaction();


                        try
                        {

                            upForm.Connection = conn;
                            upForm.Transaction = trans;

                            delField.Connection = conn;
                            delField.Transaction = trans;

                            upField.Transaction = trans;
                            upField.Connection = conn;

                            
                            // The form row is written first because its returned ID is needed as
                            // FormID for every field row.
                            upForm.ExecuteNonQuery();

                            //获取返回的表单id
                            form.ID = Convert.ToInt32(DbInstance.GetParameterValue(upForm, "ErrCode"));
                            // A returned ID of zero or less means the procedure refused the save,
                            // and the message reports a duplicate form name. Throwing here lands
                            // in the inner catch, which rolls back before the exception leaves.
                            if (form.ID <= 0)
                            {
                                throw new BusinessException("表单名称已经存在。");
                            }
                            #region 删除指定的字段信息
                            // Deletions run only when editing an existing form and a non-empty
                            // list is supplied; for a new form, delfields is ignored.
                            if (!isAdd && delfields != null && delfields.Count > 0)
                            {
                                foreach (int item in delfields)
                                {
                                    // The same command is reused for each ID, and only FieldID
                                    // changes between executions.
                                    DbInstance.SetParameterValue(delField, "FieldID", item);
                                    delField.ExecuteNonQuery();
                                }
                            }
                            #endregion 删除指定的字段信息

                            //循环执行保存字段
                            DbInstance.SetParameterValue(upField, "FormID", form.ID);

                            #region 循环保存字段
                            // Each field is one upField execution in the same transaction. A
                            // failure on any field therefore undoes the form row, the deletions
                            // and every earlier field row.
                            foreach (FormField item in fields)
                            {
                                DbInstance.SetParameterValue(upField, "FieldID", item.ID);
                                DbInstance.SetParameterValue(upField, "FieldName", item.FieldName);
                                DbInstance.SetParameterValue(upField, "ShowType", (int)item.ShowType);
                                DbInstance.SetParameterValue(upField, "DefaultValueArray", item.DefaultValueArray);
                                DbInstance.SetParameterValue(upField, "DisplayName", item.DisplayName);
                                DbInstance.SetParameterValue(upField, "isDetail", item.isDetail);
                                DbInstance.SetParameterValue(upField, "clickFunction", item.ClickFunction);
                                DbInstance.SetParameterValue(upField, "IsShow", item.IsShow);
                                DbInstance.SetParameterValue(upField, "isShowInAdd", item.IsShowInAdd);
                                DbInstance.SetParameterValue(upField, "IsSecrecy", item.IsSecrecy);
                                DbInstance.SetParameterValue(upField, "isAllowNull", item.IsAllowNull);
                                // The template ID comes from the form, not from the field, so
                                // every field row gets the form's CoTempleteID.
                                DbInstance.SetParameterValue(upField, "CoTempletID", form.CoTempleteID);
                                // TablePrefix is only kept for detail fields. A detail field uses
                                // its own TablePrefix, or CrmBizObjectDetail when that is null,
                                // and any master field gets null. For example, a detail field with
                                // TablePrefix null is saved with the CrmBizObjectDetail value.
                                DbInstance.SetParameterValue(upField, "TablePrefix", item.isDetail == (int)FormFieldIsDetail.Detail ? item.TablePrefix ?? (int?)TableNamePrefix.CrmBizObjectDetail : null);
                                DbInstance.SetParameterValue(upField, "IsDefault", item.IsDefault);
                                DbInstance.SetParameterValue(upField, "TableName", item.TableName);
                                upField.ExecuteNonQuery();
                            }
                            #endregion 循环保存字段
                            // Commit happens only after the form row, all deletions and all fields
                            // have succeeded. The returned ID is the one from spCRM_Form, so a
                            // caller that passed ID 0 learns the new form's ID.
                            trans.Commit();
                            return form.ID;
                        }
                        catch (Exception e)
                        {
                            // The transaction is rolled back first, then the exception is rethrown
                            // so the outer catches can log and wrap it.
                            trans.Rollback();
                            throw e;
                        }
                        finally
                        {
                            // Runs whether the save committed or failed, so the connection never
                            // stays open; the using block then disposes it.
                            conn.Close();
                        } 
                    }
                    #endregion 表单的添修改
                }
                else
                {
                    #region 修改显示值
                    // For form types outside the list, no form row or field row is saved and
                    // delfields is ignored; only display names change, still inside one
                    // transaction.
                    using (DbConnection conn = DbInstance.CreateConnection())
                    {
                        //修改常量值
                        DbCommand dbCmd = DbInstance.GetSqlStringCommand("update CRM_ConstDefineCusSetting set TagObjectValue=@DisplayName where FormID=@FormID and id=@id");
                        // Parameters are declared without values here and filled for each field in
                        // the loop below.
                        DbInstance.AddInParameter(dbCmd, "DisplayName", DbType.String);
                        DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32);
                        DbInstance.AddInParameter(dbCmd, "id", DbType.Int32);
                        dbCmd.Connection = conn;

                        conn.Open();
                        DbTransaction trans = conn.BeginTransaction();
                        try
                        {
                            dbCmd.Connection = conn;
                            dbCmd.Transaction = trans;

                            #region 修改显示值
                            // Each field updates the CRM_ConstDefineCusSetting row matched by its
                            // FormID and OldID. A pair that matches no row changes nothing and
                            // raises no error.
                            foreach (FormField item in fields)
                            {
                                DbInstance.SetParameterValue(dbCmd, "DisplayName", item.DisplayName);
                                DbInstance.SetParameterValue(dbCmd, "FormID", item.FormID);
                                DbInstance.SetParameterValue(dbCmd, "id", item.OldID);
                                dbCmd.ExecuteNonQuery();
                            }
                            #endregion 修改显示值

                            trans.Commit();
                            // This path always returns 0, whereas the full save path returns the
                            // form's ID.
                            return 0;
                        }
                        catch (Exception e)
                        {
                            trans.Rollback();
                            throw e;
                        }
                        finally
                        {
                            conn.Close();
                        } 
                    }
                    #endregion 修改显示值
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据Relationid读取补充表单数据
        /// </summary>
        /// <param name="relationid"></param>
        /// <returns></returns>
        public DataRow SelectCoFormInfo(int relationid)
        {
            try
            {
                // The LEFT JOIN keeps the form row even when no employee matches creatorTypeId, in
                // which case CreateorName is DBNull.
                string sql = @"SELECT a.*,b.Name AS CreateorName FROM crm_formInfo AS a
                                LEFT JOIN dbo.CRM_Employee AS b ON a.creatorTypeId = b.TypeID
                                WHERE a.id=@RelationID";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@RelationID", DbType.Int32, relationid);
                    DataTable dtForm = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    // Only the first row is returned, and an unknown relationid yields null rather
                    // than an empty row.
                    return dtForm.Rows.Count > 0 ? dtForm.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 自定义表单按模块筛选
        /// </summary>
        /// <param name="crmObj"></param>
        /// <param name="curUserId"></param>
        /// <returns></returns>
        public DataTable SelectFormListForComboxByRight(CrmBizObjectType crmObj, string curUserId, string keyWords = "")
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_ListFormForSysSelect"))
                {
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, curUserId);
                    // The module enum is turned into its database string by CrmBizObjectTypeDBMap
                    // before binding.
                    DbInstance.AddInParameter(dbCmd, "sysModule", DbType.String, CrmBizObjectTypeDBMap.ToDBString(crmObj));
                    // Null, empty or whitespace-only keywords become an empty string; any other
                    // text goes through ReplaceSqlInjectChar before it is bound.
                    DbInstance.AddInParameter(dbCmd, "keyWords", DbType.String, string.IsNullOrWhiteSpace(keyWords) ? "" : keyWords.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 手动清除权限数据
        /// </summary>
        /// <param name="formId"></param>
        public void FormClearSet(int formId)
        {
            try
            {
                // Sets IsValidateRight to 0 on the form row, the same column both SelectForm
                // overloads return. No other column or table is touched.
                string sql = @"update dbo.CRM_CustomHtml SET IsValidateRight = 0 where id = @FormID;";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@FormID", DbType.Int32, formId);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 复制表单
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="formName"></param>
        /// <param name="employeeTypeId"></param>
        public int FormCopy(int formId, string formName, string employeeTypeId)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_FormCopy"))
                {
                    DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32, formId);
                    DbInstance.AddInParameter(dbCmd, "FormName", DbType.String, formName);
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, employeeTypeId);
                    // As in DeleteForm, the 4 is the Int32 output size, and the value can be read
                    // only after execution.
                    DbInstance.AddOutParameter(dbCmd, "ErrCode", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // The integer in ErrCode is returned unchanged for the caller to interpret.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@ErrCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns the first result table of spCRM_GetFormFieldCoPropertyies for one form id.
        /// Failures surface through the same log-and-wrap catches as the other readers, never as a
        /// null return.
        /// </summary>
        public DataTable GetFormFieldCoPropertyies(int formId)
        {
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_GetFormFieldCoPropertyies"))
                {
                    DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32, formId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException se)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, se));
                throw new ProgramException(se.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion 自定义表单
    }
}
