/*
 * Reads, saves and deletes content templates and the employee links that hang off them, all
 * through DbInstance, and returns query results as the first DataTable of each result set. A
 * template row in CRM_ContentTemplate is written by a stored procedure that reports the row id
 * back. That id keys the CRM_ContentTemplateCoEmployee rows through MasterID. TemplateCoEmployee
 * and DeleteTypeTemplate write those rows, and SelectCoEmployee reads them. Every method shares
 * one error pattern: CrmCustomException passes through unchanged, while database and other
 * failures are logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;

using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 类型模板管理
    /// </summary>
    public class TypeTemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取模板列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectTypeTemplateList(TypeTemplateFilter filter, out int totalCount)
        {
            try
            {
                // Paging is done by the stored procedure, which is given the page index and size
                // and reports a row count through an output parameter.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FlowTypeTemplateList"))
                {
                    // The TypeTemplate enum is sent by its member name. A null filter throws
                    // NullReferenceException here, which the general handler below logs and wraps.
                    DbInstance.AddInParameter(cmd, "@CoObjectType", System.Data.DbType.String, filter.TypeTemplate.ToString());
                    DbInstance.AddInParameter(cmd, "@PageIndex", System.Data.DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", System.Data.DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@RowCount", System.Data.DbType.Int32, 14);

                    DataSet set = DbInstance.ExecuteDataSet(cmd);
                    DataTable dt = set.Tables[0];

                    // The output parameter is read only after ExecuteDataSet, because its value is
                    // filled in once the command has run.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                // This catch comes first so custom exceptions keep their type and stack trace
                // instead of falling into the general Exception handler and being wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // The log gets the localized data-access prefix followed by the full exception
                // text, including its stack trace.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Callers receive only the message text; the original exception is not attached as
                // an inner exception.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null argument or a failed conversion, is logged
                // with the unknown-error prefix and wrapped the same way.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板的详细
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public DataTable GetTypeTemplateDetails(int templateID)
        {
            try
            {
                string sql = "SELECT * FROM CRM_ContentTemplate WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The lookup is by row ID, so the result normally has zero or one row; a
                    // missing ID gives an empty table, not an exception.
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, templateID);

                    DataSet set = DbInstance.ExecuteDataSet(cmd);
                    return set.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板详细
        /// </summary>
        /// <param name="templateTypeID"></param>
        /// <param name="typeTemplate"></param>
        /// <returns></returns>
        public DataTable GetTypeTemplateDetails(string templateTypeID, TypeTemplate typeTemplate)
        {
            try
            {
                // Both conditions must match, so a template type can have a separate row for each
                // OpType value.
                string sql = "SELECT * FROM CRM_ContentTemplate WHERE TemplateType = @TemplateTypeID AND OpType = @OpType";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The type id passes through ReplaceSqlInjectChar before being bound, and
                    // OpType is bound as the enum member name, matching how CreateTypeTemplate
                    // stores it.
                    DbInstance.AddInParameter(cmd, "@TemplateTypeID", DbType.String, templateTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@OpType", DbType.String, typeTemplate.ToString());

                    DataSet set = DbInstance.ExecuteDataSet(cmd);
                    return set.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///删除模板
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteTypeTemplate(string ids)
        {
            try
            {
                List<string> idList = new List<string>();
                // A null ids string is treated as empty. Each entry is trimmed and kept only if it
                // parses as an int, so " 3, x,7" becomes "3,7".
                foreach (string id in (ids ?? string.Empty).Split(','))
                {
                    int value;
                    if (int.TryParse(id.Trim(), out value))
                    {
                        // Each id is written back from the parsed int, so only integer text is
                        // concatenated into the SQL below.
                        idList.Add(value.ToString());
                    }
                }
                string idText = string.Join(",", idList);
                // Both deletes run in one batch with the same ID list, so a template's employee
                // links are removed together with the template by matching MasterID.
                string sql = "DELETE FROM CRM_ContentTemplate WHERE ID IN (" + idText + "); DELETE FROM CRM_ContentTemplateCoEmployee WHERE MasterID IN (" + idText + ")";
                DbInstance.ExecuteNonQuery(System.Data.CommandType.Text, sql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新建或修改模板
        /// </summary>
        /// <param name="typeTemplate"></param>
        /// <param name="templateID"></param>
        public void CreateTypeTemplate(TypeTemplateInfo typeTemplate,out int templateID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ContentTemplate"))
                {
                    // The employee type comes from the current user's TypeID, not from the
                    // typeTemplate argument.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    // The existing ID goes to the procedure together with the content fields; the
                    // procedure decides whether this creates or updates a row.
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, typeTemplate.ID);
                    DbInstance.AddInParameter(cmd, "@OpType", DbType.String, typeTemplate.OpType.ToString());
                    DbInstance.AddInParameter(cmd, "@OrderOfSign", DbType.String, typeTemplate.OrderOfSign.ToString());
                    // WayOfSendMessage is converted with SignMethodTypeDBMap.ToDBString, while
                    // OpType and OrderOfSign are sent by their ToString text.
                    DbInstance.AddInParameter(cmd, "@WayOfSendMessage", DbType.String, SignMethodTypeDBMap.ToDBString(typeTemplate.WayOfSendMessage));
                    DbInstance.AddInParameter(cmd, "@Content", DbType.String, typeTemplate.Content);
                    DbInstance.AddInParameter(cmd, "@ContentLen", DbType.Int32, typeTemplate.ContentLen);
                    DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, typeTemplate.FormID);
                    DbInstance.AddInParameter(cmd, "@TemplateType", DbType.String, typeTemplate.TemplateType);
                    DbInstance.AddInParameter(cmd, "@useDes", DbType.Int32, typeTemplate.UseDes);
                    DbInstance.AddInParameter(cmd, "@useForm", DbType.Int32, typeTemplate.UseForm);
                    DbInstance.AddOutParameter(cmd, "@Identity", System.Data.DbType.Int32, 14);

                    DbInstance.ExecuteNonQuery(cmd);

                    // The id reported through @Identity is read after execution and can be passed
                    // to TemplateCoEmployee as the templateID.
                    templateID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Identity"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存模板与人员的关联
        /// </summary>
        /// <param name="checkerIds"></param>
        /// <param name="signerIds"></param>
        /// <param name="templateID"></param>
        public void TemplateCoEmployee(string checkerIds, string signerIds, int templateID)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                List<string> employeeIds = new List<string>();
                // Existing links are deleted first, so each call replaces the template's whole
                // set. If both id lists are blank, only this delete runs and every link is
                // cleared.
                sql.Append("DELETE FROM CRM_ContentTemplateCoEmployee WHERE MasterID = @ID;");
                if (!string.IsNullOrWhiteSpace(checkerIds))
                {
                    // RemoveEmptyEntries drops empty pieces such as those from "a,,b", but pieces
                    // are not trimmed, so "a, b" stores " b" with its space.
                    foreach (string id in checkerIds.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // The placeholder index is employeeIds.Count before the Add, shared across
                        // both loops. For checkers "a,b" and signers "c", this gives
                        // @EmployeeTypeID0 and @EmployeeTypeID1 as 'Signatary' and
                        // @EmployeeTypeID2 as 'Receiver'.
                        sql.AppendFormat("INSERT  CRM_ContentTemplateCoEmployee(MasterID,Style,EmployeeTypeID) VALUES(@ID,'Signatary',@EmployeeTypeID{0});", employeeIds.Count);
                        employeeIds.Add(id);
                    }
                }
                if (!string.IsNullOrWhiteSpace(signerIds))
                {
                    foreach (string id in signerIds.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Signer ids are stored with the 'Receiver' style and continue the
                        // numbering where the checker loop stopped.
                        sql.AppendFormat("INSERT  CRM_ContentTemplateCoEmployee(MasterID,Style,EmployeeTypeID) VALUES(@ID,'Receiver',@EmployeeTypeID{0});", employeeIds.Count);
                        employeeIds.Add(id);
                    }
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, templateID);
                    // Each Append is paired with exactly one Add, so employeeIds holds one value
                    // per placeholder, in the same order as the placeholders.
                    for (int i = 0; i < employeeIds.Count; i++)
                    {
                        // The parameter name is the index appended as text, so @EmployeeTypeID1
                        // and @EmployeeTypeID10 are distinct names.
                        DbInstance.AddInParameter(cmd, "@EmployeeTypeID" + i, DbType.String, employeeIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取表单的列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectFromList()
        {
            try
            {
                // The query takes no parameters and lists only rows with Flag and Visible both 1
                // and CoObject 'Form', highest ID first.
                return DbInstance.ExecuteDataSet(System.Data.CommandType.Text, "SELECT ID,Name FROM CRM_CustomHtml WHERE Flag=1 AND Visible=1 AND CoObject='Form' ORDER BY ID DESC").Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单列checker或signer
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="coType">Checker/Signer</param>
        /// <returns></returns>
        public DataTable SelectCoEmployee(int templateID, string coType)
        {
            try
            {
                // The LEFT JOIN keeps links whose employee type has no CRM_Employee row, and
                // ISNULL turns their Name into an empty string. Rows come back in link id order.
                string sql = @"SELECT 
                                    a.EmployeeTypeID AS TypeID,
                                    ISNULL(b.Name,'') AS Name
                                FROM CRM_ContentTemplateCoEmployee a 
                                    LEFT JOIN CRM_Employee AS b ON a.EmployeeTypeID = b.TypeID 
                                WHERE a.MasterID = @ID AND a.Style = @Style ORDER BY a.id Asc";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, templateID);
                    // coType is compared with the stored Style value, which TemplateCoEmployee
                    // writes as 'Signatary' or 'Receiver'. Any other value returns an empty table.
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, coType.ReplaceSqlInjectChar());

                    DataSet set = DbInstance.ExecuteDataSet(cmd);
                    return set.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
