/*
 * Reads and writes custom form report definitions in the database and runs their preview and data
 * queries. Every method gets its commands from the shared DbInstance of CrmDalBase and uses the
 * same error handling: CrmCustomException passes through unchanged, while database and other
 * errors are written to base.Logger and rethrown as ProgramException. Preview and Update turn the
 * report's forms, join conditions and fields into XML strings for stored procedures. Update saves
 * the report header through a stored procedure, reads back the new report id, and then inserts
 * join conditions, dimension and measure fields, outer fields and condition fields. All of these
 * inserts run in one transaction. SelectReportInfo, SelectFields, SelectConditionFields and
 * SelectOuterFields read back what Update stored.
 */
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;
using System;
using System.Data;
using System.Text;
using System.Linq;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Each public method has its own try block with three catches in the same order, most specific
    /// first. Changing that order would let the general Exception catch take custom or database
    /// errors, so they would be logged and wrapped differently.
    /// </summary>
    public class CustomReportManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询报表列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectReportList(CustomReportFilter filter)
        {
            // All database work and argument access sit inside the try, so a null argument also
            // ends as a logged ProgramException rather than a bare NullReferenceException.
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormReport_ReportList"))
                {
                    // filter is read directly here, so a null filter throws before the command
                    // runs and the final catch reports it as an unknown error.
                    this.DbInstance.AddInParameter(cmd, "@ReportName", DbType.String, filter.ReportName);
                    this.DbInstance.AddInParameter(cmd, "@CoObject", DbType.String, filter.CoObject);

                    // Only the first result set of the procedure is returned; any further tables
                    // it produces are dropped.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Rethrown with a bare throw so custom errors keep their type and stack and are
                // neither logged nor wrapped a second time.
                throw;
            }
            catch (DbException ex)
            {
                // The log entry holds the localized data-access prefix plus the full exception
                // text. The ProgramException is built from the message alone, with null and -1 as
                // its other arguments, and the original exception object is not passed to it, so
                // its stack trace survives only in the log.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Catches everything that is not a database error, such as null arguments or a
                // missing result table, and handles it like the catch above but with the
                // unknown-error prefix.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询报表信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataSet SelectReportInfo(int id)
        {
            try
            {
                // The batch returns three tables, and callers depend on their order. Table 0 is
                // the report header: one row, or none when the id is absent or the creator has no
                // matching CRM_Employee row, because of the inner join. Its FlowName is null when
                // ValueID matches no WF_Main flow. Table 1 lists the report's forms with their
                // table prefixes, and table 2 holds the join conditions between forms. The id is
                // selected twice, as ID and as ReportID.
                string sql = @"SELECT  e.Name AS CreatorName ,
                                        w.FlowName ,
                                        r.ID ,
                                        r.ID AS ReportID ,
                                        r.ReportName ,
                                        r.CreateDate ,
                                        r.comment ,
                                        r.CoObject ,
                                        r.ModifiedDate ,
                                        r.ValueID ,
                                        r.ReportType,
                                        r.TheadHeight,
                                        r.TFootHeight,
                                        MoudleName,
                                        r.HasNotCheck
                                FROM    dbo.CRM_FormReport r
                                        INNER JOIN dbo.CRM_Employee e ON r.CreatorTypeID = e.TypeID
                                        LEFT OUTER JOIN dbo.WF_Main w ON r.ValueID = w.FlowID
                                WHERE   r.id = @id

                                --查询所使用的表单列表
                                SELECT FormID,TablePrefix FROM dbo.CRM_FormReportForms WHERE ReportID=@id;
                                --多表单之间的连接条件
                                SELECT * FROM dbo.CRM_FormReportFromJoinCondition WHERE ReportID=@id;
                                ";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // One parameter feeds all three statements of the batch, so every table is
                    // filtered by the same report id.
                    this.DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);

                    // The whole DataSet is returned so the caller can read the header, forms and
                    // join conditions from one round trip.
                    return this.DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 预览数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="templates"></param>
        /// <returns></returns>
        public DataSet Preview(CustomReportInfo model, List<CustomReportFormJoinInfo> formjoinlst, List<CustomReportFieldInfo> templates)
        {
            try
            {
                // Builds the form list as a single XML string, one empty Form element per form.
                // For example, forms 5 with prefix A and 7 with prefix B give <Root><Form ID="5"
                // TablePrefix="A"/><Form ID="7" TablePrefix="B"/></Root>. model.Forms must not be
                // null, because Select is called on it directly.
                var formsxml = string.Format("<Root>{0}</Root>", string.Join("", model.Forms.Select(form => string.Format("<Form ID=\"{0}\" TablePrefix=\"{1}\"/>", form.FormID, form.TablePrefix))));
                // A null join list still yields "<Root></Root>", so the procedure always receives
                // a root element. With one join from form 5 field X to form 7 field Y, the string
                // is <Root><Form LeftFormID="5" LeftFormField="X" RightFormID="7"
                // RightFormField="Y"/></Root>.
                var fromjoinsxml = string.Format("<Root>{0}</Root>", formjoinlst==null?string.Empty:string.Join("", formjoinlst.Select(item => string.Format("<Form LeftFormID=\"{0}\" LeftFormField=\"{1}\" RightFormID=\"{2}\" RightFormField=\"{3}\"/>", item.LeftFormID, item.LeftFormField, item.RightFormID, item.RightFormField))));
                // Builds the template XML: one Field element per template, in list order, with the
                // numeric attributes on the element and the free-text values as child elements.
                StringBuilder sb = new StringBuilder();
                sb.Append("<Root>");
                // templates must not be null, because foreach over a null list throws and the call
                // ends as an unknown-error ProgramException.
                foreach (var field in templates)
                {
                    // Each nullable flag becomes 1 only when it has a value and that value is
                    // true. Null and false both become 0. For example, ColSumFlag true with
                    // RowSumFlag null gives ColSumFlag="1" RowSumFlag="0".
                    sb.AppendFormat("<Field FieldID=\"{0}\" FormID=\"{1}\" Attribute=\"{2}\" ColSumFlag=\"{3}\" RowSumFlag=\"{4}\" ColSubTotal=\"{5}\" RowSubTotal=\"{6}\">", field.ID, field.FormID, field.Attribute, field.ColSumFlag != null && field.ColSumFlag.Value ? 1 : 0, field.RowSumFlag != null && field.RowSumFlag.Value ? 1 : 0, field.ColSubTotal != null && field.ColSubTotal.Value ? 1 : 0, field.RowSubTotal != null && field.RowSubTotal.Value ? 1 : 0);
                    // Expression, display name and the two subtotal field values go inside CDATA
                    // sections, so characters such as < or & in them do not need escaping.
                    sb.AppendFormat("<Expression><![CDATA[{0}]]></Expression>", field.Expression);
                    sb.AppendFormat("<DisplayName><![CDATA[{0}]]></DisplayName>", field.ReportDisplayName);
                    sb.AppendFormat("<ColSubTotalField><![CDATA[{0}]]></ColSubTotalField>", field.ColSubTotalField);
                    sb.AppendFormat("<RowSubTotalField><![CDATA[{0}]]></RowSubTotalField>", field.RowSubTotalField);
                    // AppendLine closes the element and adds a line break after each Field.
                    sb.AppendLine("</Field>");
                }

                // Closed only after the loop, so an empty template list still produces
                // "<Root></Root>".
                sb.Append("</Root>");

                // Takes most of the header values that Update sends, but has no ReportID, Comment,
                // HasNotCheck or output parameter, so nothing here tells the procedure which saved
                // report this is.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormReportPreview"))
                {
                    // The preview always passes the creator's type id. Update chooses between the
                    // modifier and the creator depending on the report id.
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, model.CreatorTypeID);
                    this.DbInstance.AddInParameter(cmd, "ReportName", DbType.String, model.ReportName);
                    this.DbInstance.AddInParameter(cmd, "FormXML", DbType.String, formsxml);
                    this.DbInstance.AddInParameter(cmd, "MoudleName", DbType.String, model.MoudleName);
                    this.DbInstance.AddInParameter(cmd, "Coobject", DbType.String, model.CoObject);
                    this.DbInstance.AddInParameter(cmd, "ValueID", DbType.Int32, model.ValueID);

                    this.DbInstance.AddInParameter(cmd, "Type", DbType.Int32, model.Type);
                    this.DbInstance.AddInParameter(cmd, "TheadHeight", DbType.Int32, model.TheadHeight);
                    this.DbInstance.AddInParameter(cmd, "TFootHeight", DbType.Int32, model.TFootHeight);
                    // Both XML strings and the template XML are sent as plain string parameters,
                    // and the procedure receives them in this form.
                    this.DbInstance.AddInParameter(cmd, "FromJoinXML", DbType.String, fromjoinsxml);

                    this.DbInstance.AddInParameter(cmd, "TemplateXML", DbType.String, sb.ToString());
                    // Returns every result set the preview procedure produces.
                    return this.DbInstance.ExecuteDataSet(cmd);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新报表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="templates"></param>
        /// <returns></returns>
        public int Update(CustomReportInfo model, List<CustomReportFormJoinInfo> formjoinlst, List<CustomReportFieldInfo> filterFields, List<CustomReportFieldInfo> templates,List<ReportOuterFieldInfo> outerFields)
        {
            try
            {
                // The same form-list XML as in Preview. It is the only way the form list reaches
                // the save procedure; Update inserts no form rows itself.
                string formsxml = string.Format("<Root>{0}</Root>", string.Join("", model.Forms.Select(form => string.Format("<Form ID=\"{0}\" TablePrefix=\"{1}\"/>", form.FormID, form.TablePrefix))));
                // Holds the id reported back by the save procedure; it is the method's return
                // value and the foreign key for every child row inserted below.
                int reportid = 0;
                // Uses an explicit connection so that the header save and all child inserts share
                // one transaction.
                using (DbConnection conn = this.DbInstance.CreateConnection())
                {
                    DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormReport_SaveReport");
                    // The condition reduces to ID has a value and that value is not 0. So ID 12
                    // sends ModifiedTypeid, while ID 0 or a null ID sends CreatorTypeID, the case
                    // of a new report.
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String,
                        ((!model.ID.HasValue || model.ID.Value != 0) && model.ID.HasValue ? model.ModifiedTypeid : model.CreatorTypeID));
                    // The id is passed as given, including null or 0 for a new report.
                    this.DbInstance.AddInParameter(cmd, "ReportID", DbType.Int32, model.ID);
                    this.DbInstance.AddInParameter(cmd, "ReportName", DbType.String, model.ReportName);
                    this.DbInstance.AddInParameter(cmd, "FormXML", DbType.String, formsxml);
                    this.DbInstance.AddInParameter(cmd, "MoudleName", DbType.String,model.MoudleName);
                    this.DbInstance.AddInParameter(cmd, "Coobject", DbType.String,model.CoObject);
                    this.DbInstance.AddInParameter(cmd, "ValueID", DbType.Int32, model.ValueID);
                    this.DbInstance.AddInParameter(cmd, "Comment", DbType.String, model.Comment);
                    this.DbInstance.AddInParameter(cmd, "Type", DbType.Int32, model.Type);
                    this.DbInstance.AddInParameter(cmd, "TheadHeight", DbType.Int32, model.TheadHeight);
                    this.DbInstance.AddInParameter(cmd, "TFootHeight", DbType.Int32, model.TFootHeight);
                    this.DbInstance.AddInParameter(cmd, "HasNotCheck", DbType.Boolean, model.HasNotCheck);
                    // Output parameter the procedure fills with the saved report's id; it is read
                    // right after execution.
                    this.DbInstance.AddOutParameter(cmd, "newReportID", DbType.Int32, 0);
                    // The connection must be open before BeginTransaction can be called on it.
                    conn.Open();

                    DbTransaction tran = conn.BeginTransaction();
                    try
                    {
                        // Each command must be attached to both this connection and the
                        // transaction, or it would not run inside the transaction's scope.
                        cmd.Connection = conn;
                        cmd.Transaction = tran;
                        this.DbInstance.ExecuteNonQuery(cmd, tran);
                        // Read only after the procedure has run. If the output is DBNull,
                        // Convert.ToInt32 throws InvalidCastException, and the catch below rolls
                        // back the header save.
                        reportid = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@newReportID"));

                        #region 关联多表的连接条件
                        //关联多表的连接条件
                        if (model.Forms.Count > 1 && formjoinlst != null && formjoinlst.Count > 0)//关联多表时
                        {
                            // Join conditions are stored only when the report uses more than one
                            // form and a non-empty join list is given. With a single form, any
                            // join list passed in is not saved.
                            var cmd1 = DbInstance.GetSqlStringCommand(
                                    @"INSERT INTO dbo.CRM_FormReportFromJoinCondition
                                                                                ( ReportID ,
                                                                                    LeftFormID ,
                                                                                    LeftFormField ,
                                                                                    RightFormID ,
                                                                                    RightFormField ,
                                                                                    DisplayString
                                                                                )
                                                                        VALUES  ( @ReportID , -- ReportID - int
                                                                                    @LeftFormID , -- LeftFormID - int
                                                                                    @LeftFormField , -- LeftFormField - int
                                                                                    @RightFormID , -- RightFormID - int
                                                                                    @RightFormField , -- RightFormField - int
                                                                                    @DisplayString  -- DisplayString - nvarchar(500)
                                                                                )");
                            // The command is prepared once; the values set here only fix each
                            // parameter's type, and the loop overwrites them for every row.
                            // ReportID stays the new id for all rows.
                            DbInstance.AddInParameter(cmd1, "ReportID", DbType.Int32, reportid);
                            DbInstance.AddInParameter(cmd1, "LeftFormID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd1, "LeftFormField", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd1, "RightFormID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd1, "RightFormField", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd1, "DisplayString", DbType.String, string.Empty);
                            cmd1.Connection = conn;
                            cmd1.Transaction = tran;

                            // One insert per join condition, in list order, all in the same
                            // transaction.
                            foreach (var formjoinmodel in formjoinlst)
                            {
                                DbInstance.SetParameterValue(cmd1, "LeftFormID", formjoinmodel.LeftFormID);
                                DbInstance.SetParameterValue(cmd1, "LeftFormField", formjoinmodel.LeftFormField);
                                DbInstance.SetParameterValue(cmd1, "RightFormID", formjoinmodel.RightFormID);
                                DbInstance.SetParameterValue(cmd1, "RightFormField", formjoinmodel.RightFormField);
                                DbInstance.SetParameterValue(cmd1, "DisplayString", formjoinmodel.DisplayString);
                                this.DbInstance.ExecuteNonQuery(cmd1, tran);
                            }
                        }

                        #endregion 
                    

                        #region 维度，指标字段
                        // Dimension and measure fields are inserted only when the list is
                        // non-empty; a null or empty list leaves this step out.
                        if (templates != null && templates.Count > 0)
                        {
                            // One reusable insert command; its placeholder values set the
                            // parameter types and are replaced field by field in the loop below.
                            var cmd2 = this.DbInstance.GetSqlStringCommand("insert CRM_FormReportField(MasterID,FieldID,FormID,Attribute,ColSumFlag,ColName,SortOrder,Expression,DisplayName,RowSumFlag,ColSubTotal,ColSubTotalField,RowSubTotal,RowSubTotalField) \r\n                                                                              values(@MasterID,@FieldID,@FormID,@Attribute,@ColSumFlag,@ColName,@SortOrder,@Expression,@DisplayName,@RowSumFlag,@ColSubTotal,@ColSubTotalField,@RowSubTotal,@RowSubTotalField)");
                            DbInstance.AddInParameter(cmd2, "MasterID", DbType.Int32, reportid);
                            DbInstance.AddInParameter(cmd2, "FieldID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd2, "FormID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd2, "Attribute", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd2, "ColSumFlag", DbType.Boolean, false);
                            DbInstance.AddInParameter(cmd2, "RowSumFlag", DbType.Boolean, false);
                            DbInstance.AddInParameter(cmd2, "ColName", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd2, "SortOrder", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd2, "Expression", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd2, "DisplayName", DbType.String);
                            DbInstance.AddInParameter(cmd2, "ColSubTotal", DbType.Boolean, false);
                            DbInstance.AddInParameter(cmd2, "ColSubTotalField", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd2, "RowSubTotal", DbType.Boolean, false);
                            DbInstance.AddInParameter(cmd2, "RowSubTotalField", DbType.String, string.Empty);
                            cmd2.Connection = conn;
                            cmd2.Transaction = tran;
                            // Counter for SortOrder, starting at 1 and increased after each
                            // insert, so a field's stored position equals its place in the list:
                            // the third template is saved with SortOrder 3.
                            int sortorder = 1;
                            foreach (CustomReportFieldInfo field in templates)
                            {
                                DbInstance.SetParameterValue(cmd2, "FieldID", field.ID);
                                DbInstance.SetParameterValue(cmd2, "FormID", field.FormID);
                                DbInstance.SetParameterValue(cmd2, "Attribute", field.Attribute);
                                // Null flags are stored as false, matching how Preview writes them
                                // as 0.
                                DbInstance.SetParameterValue(cmd2, "ColSumFlag", field.ColSumFlag.HasValue ? field.ColSumFlag.Value : false);
                                DbInstance.SetParameterValue(cmd2, "RowSumFlag", field.RowSumFlag.HasValue ? field.RowSumFlag.Value : false);
                                DbInstance.SetParameterValue(cmd2, "SortOrder", sortorder);
                                DbInstance.SetParameterValue(cmd2, "Expression", field.Expression);
                                DbInstance.SetParameterValue(cmd2, "DisplayName", field.ReportDisplayName);
                                DbInstance.SetParameterValue(cmd2, "ColSubTotal", field.ColSubTotal.HasValue ? field.ColSubTotal.Value : false);
                                DbInstance.SetParameterValue(cmd2, "ColSubTotalField", field.ColSubTotalField);
                                DbInstance.SetParameterValue(cmd2, "RowSubTotal", field.RowSubTotal.HasValue ? field.RowSubTotal.Value : false);
                                DbInstance.SetParameterValue(cmd2, "RowSubTotalField", field.RowSubTotalField);
                                // Runs one insert per field inside the transaction; a failure in
                                // any row rolls back the whole save.
                                this.DbInstance.ExecuteNonQuery(cmd2, tran);
                                sortorder++;
                            }
                        } 
                        #endregion

                        #region 自定义字段
                        // Outer fields are saved only when the list is non-empty, each as one row
                        // keyed by the new report id.
                        if (outerFields != null && outerFields.Count > 0)
                        {
                            var cmd4 = this.DbInstance.GetSqlStringCommand(@"
                                                        INSERT INTO dbo.CRM_FormReportOuterFields
                                                                (  ReportID,
                                                                    FieldType ,
                                                                    Flag ,
                                                                    TextContent ,
                                                                    Style
                                                                )
                                                        VALUES  (   @ReportID,
                                                                    @FieldType , -- FieldType - varchar(50)
                                                                    @Flag , -- Flag - int
                                                                    @TextContent , -- TextContent - nvarchar(50)
                                                                    @Style  -- Position - Nvarchar(1000)
                                                                )");

                            // Placeholder values fix the parameter types, Flag starting at 1; each
                            // outer field's own values replace them before its insert.
                            DbInstance.AddInParameter(cmd4, "ReportID", DbType.Int32, reportid);
                            DbInstance.AddInParameter(cmd4, "FieldType", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd4, "Flag", DbType.Int32, 1);
                            DbInstance.AddInParameter(cmd4, "TextContent", DbType.String, string.Empty);
                            DbInstance.AddInParameter(cmd4, "Style", DbType.String, string.Empty);
                            cmd4.Connection = conn;
                            cmd4.Transaction = tran;

                            // One insert per outer field, in list order. SelectOuterFields later
                            // reads these rows back by ReportID.
                            foreach (var outerField in outerFields)
                            {
                                DbInstance.SetParameterValue(cmd4, "FieldType", outerField.FieldType);
                                DbInstance.SetParameterValue(cmd4, "Flag", outerField.Flag);
                                DbInstance.SetParameterValue(cmd4, "TextContent", outerField.TextContent);
                                DbInstance.SetParameterValue(cmd4, "Style", outerField.Style);
                                this.DbInstance.ExecuteNonQuery(cmd4, tran);
                            }
                        }
                        #endregion

                        #region 条件字段
                        // Condition fields store only field id, form id and position; each gets
                        // its own row linked to the report by MasterID.
                        if (filterFields != null && filterFields.Count > 0)
                        {
                            var cmd3 = this.DbInstance.GetSqlStringCommand("INSERT CRM_FormReportConditionalField(MasterID,FieldID,FormID,SortOrder) \r\n                                                                                Values(@MasterID,@FieldID,@FormID,@SortOrder)");
                            DbInstance.AddInParameter(cmd3, "MasterID", DbType.Int32, reportid);
                            DbInstance.AddInParameter(cmd3, "FieldID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd3, "FormID", DbType.Int32, 0);
                            DbInstance.AddInParameter(cmd3, "SortOrder", DbType.Int32, 0);
                            cmd3.Connection = conn;
                            cmd3.Transaction = tran;
                            // A separate counter declared in this block, so condition-field
                            // positions restart at 1 and do not continue the template numbering.
                            int sortorder = 1;
                            foreach (var field in filterFields)
                            {
                                DbInstance.SetParameterValue(cmd3, "FieldID", field.ID);
                                DbInstance.SetParameterValue(cmd3, "FormID", field.FormID);
                                DbInstance.SetParameterValue(cmd3, "SortOrder", sortorder);
                                this.DbInstance.ExecuteNonQuery(cmd3, tran);
                                sortorder++;
                            }
                        } 
                        #endregion
                        // Commits only after the header and all four child sections have
                        // succeeded, so a report is never left with part of its rows.
                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        // Any failure, including the output conversion above, undoes the header
                        // and every inserted child row. The exception then goes on to the outer
                        // catches for logging and wrapping.
                        tran.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Closes the connection whether or not the save succeeded; the using block
                        // then disposes it.
                        conn.Close();
                    }
                }

                // Returns the id read from the output parameter, which callers can use to reload
                // the report.
                return reportid;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 批量删除报表
        /// </summary>
        /// <param name="lstId"></param>
        public void Delete(List<int> lstId)
        {
            try
            {
                // The ids are joined with commas into the same IN list for all five statements:
                // [3, 8] gives in(3,8). An empty list produces in(), which the server rejects, so
                // the call ends as a data-access ProgramException. A null list throws before any
                // SQL is built.
                string sql = string.Format(@"Delete from CRM_FormReport where id in({0}); 
                                  Delete CRM_FormReportConditionalField where masterid in({0});
                                  Delete CRM_FormReportField where masterid in({0});
                                  DELETE dbo.CRM_FormReportForms WHERE ReportID IN({0});
                                  DELETE dbo.CRM_FormReportFromJoinCondition WHERE ReportID IN({0})", string.Join(",", lstId));
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The five deletes go to the server as one batch on one command, with no
                    // transaction opened in this method.
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 加载可用的表单列表
        /// </summary>
        /// <param name="workflowid">流程id(传此参数时，只获取流程是此流程的表单列表)</param>
        /// <returns></returns>
        public DataTable SelectForm(int? workflowid)
        {
            try
            {
                // With a workflow id, only active visible forms used by at least one node of that
                // flow are listed; without one, all active visible forms are listed. Either way,
                // the highest id comes first.
                string sql = workflowid.HasValue ?
                    @"select a.* from CRM_CustomHtml as a where a.Flag=1 and a.visible=1 and a.CoObject='Form' AND EXISTS(SELECT 1 from WF_Nodes as b WHERE b.FlowId=@FlowID AND a.ID=b.FormID) order by a.id desc"
                    : @"select * from CRM_CustomHtml where Flag=1 and visible=1 and CoObject='Form' order by id desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is added in both cases. The query chosen for a null workflow
                    // id does not use @FlowID, so the value is not read there.
                    this.DbInstance.AddInParameter(cmd, "@FlowID", DbType.Int32, workflowid);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 获取自动表（表单）名
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectTablePrefix()
        {
            try
            {
                // Grouping by both columns returns each configuration type and table prefix pair
                // once, limited to rows with isDel = 0 and isDetail = 1.
                string sql = @"SELECT  ConfigType ,TablePrefix
                            FROM    dbo.CRM_CustomFieldConfig
                            WHERE   isDel = 0 AND isDetail = 1
                            GROUP BY ConfigType ,TablePrefix";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Returns an open data reader instead of a table; the caller owns it and must
                    // read and close it.
                    return this.DbInstance.ExecuteReader(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取流程已使用的表单信息，未使用的表单信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectWorkFlow()
        {
            try
            {
                // Takes no parameters and returns only the first table of the procedure's results.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormReport_FromUsedInfo"))
                {
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询用户可用的报表列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectReport(string TypeID, string coObject, int IsFlow, string report)
        {
            try
            {
                // Wraps the user-report table function and filters by substring. An empty report
                // string matches every row with a non-null name, and results are ordered by newest
                // createDate.
                string sql = @"select* from (select * from dbo.fn_getUserFormReport(@TypeID,@coObject,@IsFlow)) tb where reportname like '%'+@report+'%' order by createDate desc";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "TypeID", DbType.String, TypeID);
                    this.DbInstance.AddInParameter(cmd, "coObject", DbType.String, coObject);
                    this.DbInstance.AddInParameter(cmd, "IsFlow", DbType.Int32, IsFlow);
                    // Single quotes are removed before binding, so a search for O'Neil looks for
                    // ONeil. A null report throws here and is reported as an unknown error.
                    // Percent signs and underscores are not removed and still act as LIKE
                    // wildcards.
                    this.DbInstance.AddInParameter(cmd, "report", DbType.String, report.Replace("'",""));
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }

        }


        /// <summary>
        /// 查询查询条件可用的字段
        /// </summary>
        /// <returns></returns>
        public DataTable SelectConditionFields(int reportId)
        {
            try
            {
                // Returns the first table from the procedure that lists the fields usable as
                // filter conditions for one report.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_GetConditionFields"))
                {
                    this.DbInstance.AddInParameter(cmd, "ReportID", DbType.Int32, reportId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查询查询条件字段的可选值
        /// </summary>
        /// <returns></returns>
        public DataTable SelectConditionFieldsValue(int FieldType, int FormID, int FieldID)
        {
            try
            {
                // The three values are passed straight to the procedure, and only the first result
                // table is returned.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormQueryReport_GetFieldsValue"))
                {
                    this.DbInstance.AddInParameter(cmd, "FieldType", DbType.Int32, FieldType);
                    this.DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, FormID);
                    this.DbInstance.AddInParameter(cmd, "FieldID", DbType.Int32, FieldID);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查询报表允许使用的函数
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public DataTable SelectFunctions(int? tag)
        {
            try
            {
                // A null tag formats as an empty string, giving an unfiltered SELECT of all
                // functions; tag 2 adds WHERE FunTag=@FunTag. The parameter is added either way
                // and is unused in the unfiltered query.
                string sql = string.Format("SELECT * FROM CRM_FormReportFunctions {0}", tag.HasValue ? " WHERE FunTag=@FunTag" : null);
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@FunTag", DbType.Int32, tag);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询字段
        /// </summary>
        /// <param name="FromID">表单ID，多个之间英文逗号分隔</param>
        /// <param name="type"></param>
        /// <param name="reportid">报表id</param>
        /// <returns></returns>
        public DataTable SelectFields(string FromID, CustomReportFieldType type, int reportid)
        {
            try
            {
                // FromID is passed through unchanged as one string, expected to hold several form
                // ids separated by commas.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_FormReport_GetFields"))
                {
                    this.DbInstance.AddInParameter(cmd, "FormID", DbType.String, FromID);
                    // The field type enum is sent as its integer value in the Flag parameter.
                    this.DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, (int)type);
                    this.DbInstance.AddInParameter(cmd, "ReportID", DbType.Int32, reportid);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Runs a saved report through its stored procedure for one employee type id. conditionSql
        /// is passed as a string parameter to the procedure, and every result set the procedure
        /// returns is handed back in the DataSet.
        /// </summary>
        public DataSet SelectReportData(string employeeTypeID, int ReportID, string conditionSql)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_GetFormReportData"))
                {
                    this.DbInstance.AddInParameter(cmd, "ReportID", DbType.Int32, ReportID);
                    this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "conditionSql", DbType.String, conditionSql);
                    return this.DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 获取自定义列
        /// </summary>
        /// <param name="reportid"></param>
        /// <returns></returns>
        public DataTable SelectOuterFields(int reportid)
        {
            try
            {
                // Returns every outer-field row stored for the report, as inserted by the
                // outer-field section of Update, in whatever order the server returns them.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand("SELECT * FROM CRM_FormReportOuterFields WHERE ReportID=@ReportID"))
                {
                    this.DbInstance.AddInParameter(cmd, "ReportID", DbType.Int32, reportid);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }
    }


}
