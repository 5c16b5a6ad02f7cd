/*
 * Data access for customer templates, built on the system template layer. The template queries
 * join each template to its validation parameter, named 'InterunitValidateChoose' plus the
 * template id, so template 7 uses 'InterunitValidateChoose7'. Other methods manage template field
 * settings, the parameter row's lifecycle, and which customer styles use a template. The simple
 * queries go through SelectTable, SelectOneRow and Execute, which share one error policy: custom
 * exceptions pass through, database errors are logged as data-access errors, and everything else
 * is logged as unknown. Other failures are rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户模板的数据访问：客户模板存在系统模板表（CRM_SystemTemplet，CobjectType='System'）中，
    /// 这里加上客户特有的部分：校验设置（CRM_SystemParameter 的 InterunitValidateChoose+模板ID）、
    /// 模板字段设置（CRM_ConstDefineCusSetting，CoObject='Interunit'）、客户类型所用模板（CRM_InterunitStyle.UsetempletID）。
    /// 写法与服务、日程、合同模板的数据访问相同。
    /// </summary>
    public class InterunitTemplateManageDAL : CRMSystemTemplateManagerDAL
    {
        /// <summary>
        /// The LEFT JOIN keeps templates that have no validation parameter row, with
        /// HasValidateRequirementFields then null. The trailing space lets callers append a WHERE
        /// clause or a further JOIN directly.
        /// </summary>
        private const string TemplateSelect = @"SELECT  a.* ,
                                                        b.Value AS HasValidateRequirementFields
                                                FROM    dbo.CRM_SystemTemplet AS a
                                                        LEFT JOIN dbo.CRM_SystemParameter AS b ON b.[Parameter] = 'InterunitValidateChoose' + CONVERT(VARCHAR(50), a.TempletID) ";

        /// <summary>
        /// 按模板ID取客户模板（带校验设置）；没有时返回 null
        /// </summary>
        public override DataRow SelectTemplate(int templateId)
        {
            // Returns the first matching row, or null when no template has this id.
            return SelectOneRow(TemplateSelect + "WHERE a.TempletID = @TempletID", "TempletID", DbType.Int32, templateId);
        }

        /// <summary>
        /// 取某客户类型所用的模板（带校验设置）；没有时返回 null
        /// </summary>
        public DataRow SelectTemplate(string interunitStyle)
        {
            // The inner join keeps only the template named by the style's UsetempletID. A style
            // that is missing, or whose template does not exist, gives null.
            return SelectOneRow(TemplateSelect + "INNER JOIN dbo.CRM_InterunitStyle AS s ON s.UsetempletID = a.TempletID WHERE s.TypeID = @TypeID", "TypeID", DbType.String, interunitStyle);
        }

        /// <summary>
        /// 查询校验需求字段
        /// </summary>
        public DataTable SelectValidateRequirementFields(int templateId)
        {
            // Only these eleven columns can be validation fields. Rows come back in ID order, the
            // order of the settings rows.
            string sql = @"SELECT  *
                           FROM    CRM_ConstDefineCusSetting
                           WHERE   CoObject = 'Interunit'
                                   AND CoTempletID = @CoTempletID
                                   AND CoTableField IN ( 'Name', 'Telephone', 'Fax', 'Email', 'Field1',
                                                         'Field2', 'Field3', 'Field4', 'Field5', 'Field6','MobilePhone' )
                           ORDER BY ID ASC;";
            return SelectTable(sql, "CoTempletID", DbType.Int32, templateId);
        }

        /// <summary>
        /// 批量新增时用到的客户与联系人字段（标签名与显示名）
        /// </summary>
        public DataTable SelectBtchAddFields(int templateid)
        {
            // The customer fields are limited to the given template, but the linkman fields are
            // read from every linkman settings row. UNION drops any identical name and value
            // pairs.
            string sql = @"SELECT  TagObjectName ,
                                   TagObjectValue
                           FROM    dbo.CRM_ConstDefineCusSetting
                           WHERE   CoObject = 'interunit'
                                   AND CoTempletID = @CoTempletID
                                   AND TagObjectName IN ( 'TAG_INTERUNIT_SERIALNUMBER', 'TAG_INTERUNIT_NAME', 'TAG_INTERUNIT_TELEPHONE' )
                           UNION
                           SELECT  TagObjectName ,
                                   TagObjectValue
                           FROM    dbo.CRM_ConstDefineCusSetting
                           WHERE   CoObject = 'Linkman'
                                   AND TagObjectName IN ( 'TAG_LINKMAN_NAME', 'TAG_LINKMAN_SEX', 'TAG_LINKMAN_JOB', 'TAG_LINKMAN_OFFICEPHONE',
                                                          'TAG_LINKMAN_MOBILEPHONE', 'TAG_LINKMAN_PERSONEMAIL' );";
            return SelectTable(sql, "CoTempletID", DbType.Int32, templateid);
        }

        /// <summary>
        /// 删除模板的相关设置：仍有客户类型使用该模板时什么也不删并返回 1；否则删除其字段设置和校验设置，返回 0
        /// </summary>
        public int DeleteTemplateCoResource(int templateid)
        {
            // Runs as one batch. The EXISTS check and the deletes happen in the same command, and
            // the outcome comes back through the output parameter.
            string sql = @"
                            if EXISTS (select 1 from CRM_InterunitStyle where UsetempletID=@templateID)
                            begin
                                set @useTemplateID = 1
                            end
                            else
                            begin
                                DELETE dbo.CRM_ConstDefineCusSetting WHERE CoObject='Interunit' AND CoTempletID = @templateID;
                                DELETE dbo.CRM_SystemParameter WHERE [Parameter] = 'InterunitValidateChoose' + CONVERT(VARCHAR(50), @templateID);
                                set @useTemplateID = 0
                            end
                            ";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "templateID", DbType.Int32, templateid);
                    DbInstance.AddOutParameter(cmd, "useTemplateID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The output is 1 when some style still uses the template, and 0 when its
                    // field settings and validation parameter were deleted.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@useTemplateID"));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
            catch (Exception e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
        }

        /// <summary>
        /// 新模板的相关设置：建立它的校验设置行（复制模板时取被复制模板的值，否则为空）
        /// </summary>
        public void CreateTemplateCoResource(int templateID, int copyTemplateID)
        {
            // When copyTemplateID has no parameter row (for example, a new template not copied
            // from another), @value stays NULL and the new row gets an empty value. The NOT EXISTS
            // guard lets a repeated call leave an existing row as it is.
            string sql = @"
                            DECLARE @value VARCHAR(200)
                            SELECT @value = Value FROM dbo.CRM_SystemParameter WHERE [Parameter] = 'InterunitValidateChoose' + CONVERT(VARCHAR(50), @copyTemplateID)
                            IF NOT EXISTS (SELECT 1 FROM dbo.CRM_SystemParameter WHERE [Parameter] = 'InterunitValidateChoose' + CONVERT(VARCHAR(50), @templateID))
                                INSERT INTO dbo.CRM_SystemParameter ([Parameter], Value) VALUES ('InterunitValidateChoose' + CONVERT(VARCHAR(50), @templateID), ISNULL(@value, ''))
                            ";
            Execute(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "templateID", DbType.Int32, templateID);
                DbInstance.AddInParameter(cmd, "copyTemplateID", DbType.Int32, copyTemplateID);
            });
        }

        /// <summary>
        /// 保存校验设置：客户名称是否按拼音首字母校验（全局）和该模板的校验字段
        /// </summary>
        public void UpdateFieldValidateSetting(CRMSystemTemplateInfo template, bool nameValidateIsByFirstEnLetter)
        {
            // Both statements are UPDATEs, so a parameter row that does not exist yet is not
            // created here. The pinyin setting is a single global row shared by all templates.
            string sql = @"
                            UPDATE dbo.CRM_SystemParameter
                            SET Value=@IsPy
                            WHERE [Parameter]='InterunitValidateSelectIsPy'

                            UPDATE dbo.CRM_SystemParameter
                            SET Value=@ValidateChoose
                            WHERE [Parameter]='InterunitValidateChoose' + CONVERT(VARCHAR(50), @TemplateId)
                            ";
            Execute(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "@IsPy", DbType.String, nameValidateIsByFirstEnLetter ? "1" : "0");
                // string.Format turns a null HasValidateRequirementFields into an empty string, so
                // the column gets "" rather than a database null.
                DbInstance.AddInParameter(cmd, "@ValidateChoose", DbType.String, string.Format("{0}", template.HasValidateRequirementFields));
                DbInstance.AddInParameter(cmd, "@TemplateId", DbType.Int32, template.TempletID);
            });
        }

        /// <summary>
        /// 使用该模板的客户类型
        /// </summary>
        public DataTable SelectStylesToUseTemplate(int templateID)
        {
            // Returns the styles currently using the template, in the same three columns as
            // SelectInterunitAllStyles.
            return SelectTable("SELECT TypeID, Name, UsetempletID FROM dbo.CRM_InterunitStyle WHERE UsetempletID = @templateID", "templateID", DbType.Int32, templateID);
        }

        /// <summary>
        /// 全部客户类型（及各自所用的模板）
        /// </summary>
        public DataTable SelectInterunitAllStyles()
        {
            try
            {
                // Has no parameter, so it builds its own command instead of using SelectTable,
                // with the same error handling.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT TypeID, Name, UsetempletID FROM dbo.CRM_InterunitStyle"))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
            catch (Exception e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
        }

        /// <summary>
        /// 保存客户类型所用模板：选中的类型改用该模板；取消选中且正用该模板的类型改回默认客户模板
        /// （check、uncheck 为逗号分隔的类型TypeID）
        /// </summary>
        public void SaveStyleSetting(int templateID, string check, string uncheck)
        {
            // Split on an empty string gives one empty item, so an empty check or uncheck still
            // builds one statement, matching TypeID ''. Example: check "A,B" gives parameters
            // checkTypeId0='A' and checkTypeId1='B'.
            string[] checks = check.Split(',');
            string[] unchecks = uncheck.Split(',');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < checks.Length; i++)
            {
                // Each TypeID gets its own numbered parameter, so the ids reach the database as
                // parameter values and not as SQL text.
                sb.Append("UPDATE dbo.CRM_InterunitStyle SET UsetempletID=@templateID WHERE TypeID=@checkTypeId" + i + ";");
            }
            for (int i = 0; i < unchecks.Length; i++)
            {
                // An unchecked style goes back to the default system template only when it uses
                // this template now. A style already moved to another template is left alone.
                sb.Append(@"IF EXISTS( SELECT 1 FROM CRM_InterunitStyle WHERE TypeID=@uncheckTypeId" + i + @" AND UsetempletID = @templateID)
                            BEGIN
                                UPDATE dbo.CRM_InterunitStyle SET UsetempletID=(SELECT TempletID FROM dbo.CRM_SystemTemplet WHERE CobjectType='System' AND isDefault = 1) WHERE TypeID=@uncheckTypeId" + i + @"
                            END;");
            }
            // Every statement built above runs as one command, and all numbered parameters are
            // added before it executes.
            Execute(sb.ToString(), cmd =>
            {
                DbInstance.AddInParameter(cmd, "templateID", DbType.Int32, templateID);
                for (int i = 0; i < checks.Length; i++)
                {
                    DbInstance.AddInParameter(cmd, "checkTypeId" + i, DbType.String, checks[i]);
                }
                for (int i = 0; i < unchecks.Length; i++)
                {
                    DbInstance.AddInParameter(cmd, "uncheckTypeId" + i, DbType.String, unchecks[i]);
                }
            });
        }

        /// <summary>
        /// 该模板是否生成二维码
        /// </summary>
        public bool isMakeQrCode(int templateID)
        {
            DataRow row = SelectOneRow("SELECT EnabledQRcode FROM dbo.CRM_SystemTemplet WHERE TempletID = @TempletID", "TempletID", DbType.Int32, templateID);
            // Returns false when the template does not exist or EnabledQRcode is NULL.
            return row != null && row["EnabledQRcode"] != DBNull.Value && Convert.ToBoolean(row["EnabledQRcode"]);
        }

        /// <summary>
        /// Takes a single parameter and returns only the first result table of the query.
        /// </summary>
        private DataTable SelectTable(string sql, string parameter, DbType type, object value)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, parameter, type, value);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
            catch (Exception e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
        }

        private DataRow SelectOneRow(string sql, string parameter, DbType type, object value)
        {
            DataTable dt = SelectTable(sql, parameter, type, value);
            // Gives null when the query returns no rows, otherwise the first row.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        private void Execute(string sql, Action<DbCommand> addParameters)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The callback adds the parameters the SQL needs before the command runs. A
                    // missing parameter shows up as a database error, which is logged and wrapped.
                    addParameters(cmd);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
            catch (Exception e) { Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e)); throw new ProgramException(e.Message, null, -1); }
        }
    }
}
