/*
 * Reads and writes schedule form templates and their per-field settings. SelectTemplate finds a
 * template row by object type and optional subtype. DeleteTemplateCoResource removes a schedule
 * template's field settings only when no schedule uses it. SetTemplateSetting saves a template in
 * two steps: a stored procedure first creates or edits the form and returns its ID, because the
 * copy statement needs that ID; then one batch clears the template's settings, re-copies them from
 * the default Schedule template and applies the add-form flags. The remaining methods read
 * schedule styles joined to their templates' descriptions, and every method wraps failures the
 * same way.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Template;
using System.Data.Common;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// CRM_ConstDefineCusSetting日程表单数据处理类
    /// </summary>
    public class ScheduleTemplateDAL : CRMSystemTemplateManagerDAL
    {
        #region 查询某类型下的默认模板
        /// <summary>
        ///  查询对象的默认模板
        /// </summary>
        /// <param name="CobjectType">对象名称</param>
        /// <param name="SubType">对象子类型</param>
        /// <returns></returns>
        public DataRow SelectTemplate(ZalvoLio.Model.CrmBizObjectType CobjectType, string SubType)
        {
            // CrmCustomException is rethrown untouched so its message reaches the caller.
            // DbException and any other exception are logged with full detail and rethrown as
            // ProgramException carrying only the message.
            try
            {
                DataTable dt;
                string sql = string.Empty;
                // A blank or whitespace subtype selects the default template (IsDefault = 1) whose
                // SubType is NULL or empty. A non-blank subtype matches that subtype exactly,
                // whatever IsDefault holds.
                if (string.IsNullOrWhiteSpace(SubType))
                {
                    sql = "SELECT * FROM dbo.CRM_SystemTemplet where IsDefault = 1 AND CobjectType=@CobjectType AND ISNULL(SubType,'')='' ";
                }
                else {
                    sql = "SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND SubType=@SubType ";
                }
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.AnsiString, CrmBizObjectTypeDBMap.ToDBString(CobjectType));
                    // The SubType parameter is added in both branches; the blank-subtype query
                    // simply does not reference it.
                    this.DbInstance.AddInParameter(dbCommand, "SubType", DbType.AnsiString, SubType);
                    dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
               
                // Only the first matching row is returned, and the caller gets null when nothing
                // matches.
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 删除模板的相关设置
        /// <summary>
        /// 删除模板的相关设置
        /// </summary>
        /// <param name="templateid">模板id</param>
        /// <returns></returns>
        public int DeleteTemplateCoResource(int templateid)
        {
            try
            {
                // The existence check and the delete run in one batch. If any CRM_Schedule row
                // references the template, @useTemplateID is set to 1 and nothing is deleted.
                // Otherwise the template's Schedule rows in CRM_ConstDefineCusSetting are removed
                // and 0 is set.
                string Sql = @"
                            if EXISTS (select TemplateID from CRM_Schedule where TemplateID=@templateID)
                            begin
                                set @useTemplateID = 1 --有使用的，不能删除
                            end
                            else
                            begin
                                DELETE dbo.CRM_ConstDefineCusSetting WHERE CoObject='Schedule' AND CoTempletID = @templateID;
                                set @useTemplateID = 0
                            end
                            ";
                using (DbCommand Cmd = this.DbInstance.GetSqlStringCommand(Sql))
                {
                    this.DbInstance.AddInParameter(Cmd, "templateID", DbType.Int32, templateid);
                    this.DbInstance.AddOutParameter(Cmd, "useTemplateID", DbType.Int32, 4);
                    this.DbInstance.ExecuteNonQuery(Cmd);
                    // The output value can be read only after ExecuteNonQuery has run. A caller
                    // sees 1 for "in use, kept" and 0 for "settings deleted".
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(Cmd, "@useTemplateID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 保存模板设置
        /// <summary>
        /// 保存模板设置
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="templateName"></param>
        /// <param name="strID"></param>
        /// <param name="strIsShowAdd"></param>
        public void SetTemplateSetting(int? templateId, string templateName, string strID,
            string strIsShowAdd)
        {
            // strID and strIsShowAdd are parallel comma-separated lists. For example, "12,15" with
            // "1,0" marks field 12 as shown in the add form and field 15 as hidden. Splitting
            // happens before the try, so a null argument surfaces as a NullReferenceException
            // rather than a ProgramException.
            string[] arrIds = strID.Split(',');
            string[] arrIsShowAdd = strIsShowAdd.Split(',');
            try
            {
                #region 第一步 添加自定义表单
                int formID;
                // The stored procedure creates or edits the form for this template and returns its
                // ID in the formID output parameter. That ID is stamped onto every copied setting
                // row below.
                using (DbCommand Cmd = this.DbInstance.GetStoredProcCommand("spCRM_AddOrEditForm"))
                {
                    this.DbInstance.AddInParameter(Cmd, "coobject", DbType.String, ZalvoLio.Model.CrmBizObjectType.Schedule);
                    this.DbInstance.AddInParameter(Cmd, "templeteID", DbType.Int32, templateId);
                    this.DbInstance.AddInParameter(Cmd, "Name", DbType.String, templateName);
                    this.DbInstance.AddInParameter(Cmd, "Flag", DbType.Int32, 0);
                    this.DbInstance.AddOutParameter(Cmd, "formID", DbType.Int32, 4);
                    this.DbInstance.ExecuteNonQuery(Cmd);
                    formID = Convert.ToInt32(this.DbInstance.GetParameterValue(Cmd, "@formID"));
                }
                #endregion
                #region 第二步:更新控件设置
                StringBuilder strSql = new StringBuilder();
                //复制默认模板数据到新建表单中
                if (arrIds.Length != 0)
                {
                    // String.Split always returns at least one element, even for an empty string,
                    // so this delete-and-copy always runs. It first clears this template's
                    // Schedule settings so the copy cannot duplicate rows.
                    strSql.Append(string.Format("DELETE FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' and CoTempletID={1};",
                        CrmBizObjectTypeDBMap.ToDBString(ZalvoLio.Model.CrmBizObjectType.Schedule), templateId));
                    // Copies every Schedule setting row of the first default Schedule template.
                    // The copy substitutes this template's ID for CoTempletID and the new form ID
                    // for FormID, and keeps all other columns.
                    strSql.Append(string.Format(@"INSERT INTO dbo.CRM_ConstDefineCusSetting (ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, 
                                            IsShow, CanEdit, SortOrder, IsSecrecy, CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault,
                                            ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, 
                                            FormID, MaxLength, TablePrefix) SELECT ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, IsShow, CanEdit, 
                                            SortOrder, IsSecrecy, '{1}' as CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault, ShowType, DefaultValueArray, isDetail, 
                                            Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, '{2}' as FormID, MaxLength, TablePrefix FROM dbo.CRM_ConstDefineCusSetting
                                            WHERE CoObject='{0}' AND CoTempletID=(SELECT TOP 1 TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType = '{0}' AND isDefault = 1);",
                        CrmBizObjectTypeDBMap.ToDBString(ZalvoLio.Model.CrmBizObjectType.Schedule), templateId, formID));

                }
                // Adds one UPDATE per ID, with an index suffix on the parameter names so all
                // statements fit in one command. Two IDs give @isShowInAdd0/@ID0 and
                // @isShowInAdd1/@ID1.
                for (int i = 0; i < arrIds.Length; i++)
                {
                    strSql.AppendFormat("UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd=@isShowInAdd{0} WHERE CoObject=@CoObject AND CoTempletID=@CoTempletID AND ID=@ID{0};", i);
                }
                // The delete, copy and updates run as a single batch in that order. As a result,
                // the isShowInAdd values land on the freshly copied rows.
                using (DbCommand Cmd = this.DbInstance.GetSqlStringCommand(strSql.ToString()))
                {
                    this.DbInstance.AddInParameter(Cmd, "CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(ZalvoLio.Model.CrmBizObjectType.Schedule));
                    this.DbInstance.AddInParameter(Cmd, "CoTempletID", DbType.Int32, templateId);
                    for (int i = 0; i < arrIds.Length; i++)
                    {
                        // Pairs the i-th flag with the i-th ID, both bound as strings.
                        this.DbInstance.AddInParameter(Cmd, string.Format("isShowInAdd{0}", i), DbType.String, arrIsShowAdd[i]);
                        this.DbInstance.AddInParameter(Cmd, string.Format("ID{0}", i), DbType.String, arrIds[i]);
                    }
                    this.DbInstance.ExecuteNonQuery(Cmd);
                }

                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion


        #region 查询所有的日程类型
        /// <summary>
        /// Returns every schedule style with the Description of the Schedule template whose SubType
        /// equals the style's ID. The LEFT JOIN keeps styles that have no template, with a null
        /// Description, and a style repeats once per matching template. Rows are ordered by
        /// SortOrder, then ID descending.
        /// </summary>
        public DataTable SelectAllScheduleStyle()
        {
            try
            {
                string sql = "SELECT a.*,b.Description FROM dbo.CRM_ScheduleStyle a LEFT JOIN dbo.CRM_SystemTemplet b ON b.CobjectType = 'Schedule' AND a.ID = b.SubType ORDER BY a.SortOrder,a.ID DESC";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// The INNER JOIN limits the result to the style whose ID is the SubType of the given
        /// Schedule template. The method returns null when the template is not a Schedule template
        /// or its SubType matches no style.
        /// </summary>
        public DataRow SelectScheduleStyleByTemplateId(int TemplateId)
        {
            try
            {
                string sql = "SELECT a.*,b.Description FROM dbo.CRM_ScheduleStyle a INNER JOIN dbo.CRM_SystemTemplet b ON b.CobjectType = 'Schedule' AND a.ID = b.SubType AND  b.TempletID=@TemplateId ORDER BY a.SortOrder";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.Int32, TemplateId);
                    DataTable table = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (table.Rows.Count > 0)
                    {
                        return table.Rows[0];
                    }
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e.ToString()));
                throw new ProgramException(e.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
