/*
 * Adds lookups on the field settings tables. Each lookup binds its values as command parameters
 * and runs through Table, which executes the command and turns errors into the data layer's
 * exceptions. FirstRow cuts single-field lookups down to one row, or null when nothing matches.
 * DbInstance, Logger and UpdateFieldSetting come from the base class.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 模板字段管理数据库访问层: the field-list, name, range, dynamic-field, secrecy and save
    /// queries are the data layer's own (ZalvoLio.DAL.TemplateFieldManagerDAL); the single-field,
    /// detail-field, condition-field and column-length queries that TemplateFieldManager also
    /// needs are added here. Their tables and columns are taken from the callers and from the
    /// queries beside them (CRM_ConstDefineCusSetting, CRM_CustomHtml/CRM_CustomConfigNew); the
    /// database schema itself is not in the files.
    /// </summary>
    public class TemplateFieldManagerDAL : ZalvoLio.DAL.TemplateFieldManagerDAL
    {
        /// <summary>
        /// 查询资源对象模板中的一个字段，没有时返回 null
        /// </summary>
        public DataRow SelectField(CrmBizObjectType coobjecttype, string tagObjectName, int templateid)
        {
            // No ORDER BY, so if several rows match, the one returned is not fixed. ToDBString
            // turns the enum into the string stored in CoObject.
            const string sql = "SELECT TOP 1 * FROM [CRM_ConstDefineCusSetting] WHERE [CoObject]=@objectType AND [TagObjectName]=@tagObjectName AND [CoTempletID]=@coTempletID";
            return FirstRow(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coobjecttype));
                DbInstance.AddInParameter(cmd, "tagObjectName", DbType.String, tagObjectName);
                DbInstance.AddInParameter(cmd, "coTempletID", DbType.Int32, templateid);
            });
        }

        /// <summary>
        /// 查询模板中的一个动态字段（列与 SelectDynamicFields 相同），没有时返回 null
        /// </summary>
        public DataRow SelectDynamicField(FormFieldType fieldType, string tagObjectName, int templateid)
        {
            // Aliases give a dynamic field the same column names as a settings row. Columns such
            // as CoObject, CanEdit, SortOrder, isSysData, Flag and IsDefault are constants,
            // IsDynamic is 1, and FormID is the CRM_CustomHtml id that joins through ConfigType.
            const string sql = @"SELECT TOP 1 b.ID,
                                    b.Name AS TagObjectName ,
                                    b.DisplayName AS TagObjectValue ,
                                    'interunit' AS CoObject ,
                                    b.DisplayName AS OldTagObjectName ,
                                    b.Name AS CoTableField ,
                                    b.IsShow ,
                                    1 AS CanEdit ,
                                    100000000 AS SortOrder ,
                                    IsSecrecy ,
                                    CoTempletID ,
                                    0 AS isSysData ,
                                    b.isShowInAdd ,
                                    b.isAllowNull ,
                                    0 AS Flag ,
                                    0 AS IsDefault ,
                                    ShowType ,
                                    b.DefaultValueArray ,
                                    b.isDetail ,
                                    b.Digital ,
                                    styleClass ,
                                    getValueFlag ,
                                    clickFunction ,
                                    valueChangeFunc ,
                                    a.ID AS FormID,
                                    1 as IsDynamic
                            FROM    dbo.CRM_CustomHtml AS a
                                    INNER JOIN dbo.CRM_CustomConfigNew AS b ON a.ID = b.ConfigType
                            WHERE   a.FieldType = @FieldType
                                    AND a.CoTemplateID = @TemplateId
                                    AND b.Name = @Name";
            return FirstRow(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "FieldType", DbType.Int32, fieldType);
                DbInstance.AddInParameter(cmd, "TemplateId", DbType.Int32, templateid);
                DbInstance.AddInParameter(cmd, "Name", DbType.String, tagObjectName);
            });
        }

        /// <summary>
        /// 按字段ID和字段名查询字段，没有时返回 null
        /// </summary>
        public DataRow GetFieldById(int id, string name)
        {
            // Both id and name must match, so an id paired with another field's name gives null.
            const string sql = "SELECT TOP 1 * FROM [CRM_ConstDefineCusSetting] WHERE [ID]=@id AND [TagObjectName]=@name";
            return FirstRow(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                DbInstance.AddInParameter(cmd, "name", DbType.String, name);
            });
        }

        /// <summary>
        /// 保存明细模板字段：明细字段与表单字段同在一张设置表，按设置ID更新，同一个保存过程
        /// </summary>
        public void UpdateDetailFieldSetting(CrmBizObjectType objectType, int templateid, string settingXML)
        {
            // Detail fields live in the same settings table, so the inherited save handles them
            // unchanged.
            UpdateFieldSetting(objectType, templateid, settingXML);
        }

        /// <summary>
        /// 查询资源模板中某个明细表（TablePrefix）的字段
        /// </summary>
        public DataTable SelectDetailFieldList(CrmBizObjectType coobjecttype, int templateid, int tablePrefix)
        {
            // Only rows with isDetail = 1 for the given TablePrefix match, in ascending SortOrder.
            // An empty table means that detail table has no fields.
            const string sql = "SELECT * FROM [CRM_ConstDefineCusSetting] WHERE [CoObject]=@objectType AND [CoTempletID]=@coTempletID AND [isDetail]=1 AND [TablePrefix]=@tablePrefix ORDER BY [SortOrder] ASC";
            return Table(sql, cmd =>
            {
                DbInstance.AddInParameter(cmd, "objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coobjecttype));
                DbInstance.AddInParameter(cmd, "coTempletID", DbType.Int32, templateid);
                DbInstance.AddInParameter(cmd, "tablePrefix", DbType.Int32, tablePrefix);
            });
        }

        /// <summary>
        /// 查询关联条件的上级字段：同一模板中把本字段作为 MapPropertyField 的字段（CoTableField），
        /// isMaster 表示上级字段是否为主表字段（非明细字段）
        /// </summary>
        public DataTable GetFeildConditionField(ConstDefineCustomSettingInfo field)
        {
            // isMaster is 0 when isDetail is 1 and 1 for any other value, NULL included. Example:
            // a detail field gives isMaster = 0.
            const string sql = @"SELECT [CoTableField], CAST(CASE WHEN [isDetail]=1 THEN 0 ELSE 1 END AS BIT) AS isMaster
                                 FROM [CRM_ConstDefineCusSetting]
                                 WHERE [CoObject]=@objectType AND [CoTempletID]=@coTempletID AND [MapPropertyField]=@coTableField";
            return Table(sql, cmd =>
            {
                // field.CoObject is already a stored string and is used without conversion. A null
                // field fails inside Table's try and comes back as ProgramException.
                DbInstance.AddInParameter(cmd, "objectType", DbType.String, field.CoObject);
                DbInstance.AddInParameter(cmd, "coTempletID", DbType.Int32, field.CoTempletID);
                DbInstance.AddInParameter(cmd, "coTableField", DbType.String, field.CoTableField);
            });
        }

        /// <summary>
        /// 查询资源对象字段对应的数据库列长度（主表 CRM_ + 对象类型库名）
        /// </summary>
        public DataTable SelectColumnsLen(CrmBizObjectType bizType)
        {
            // Lengths are read from syscolumns, so they are storage sizes. Only fields of template
            // 1 are included, and fields with no matching column in the table are dropped by the
            // inner join.
            const string sql = @"SELECT c.[length], c.[xusertype] AS Xusertype, s.[CoTableField], s.[TagObjectValue] AS TagobjectValue, s.[TagObjectName], s.[OldTagObjectName]
                                 FROM [CRM_ConstDefineCusSetting] AS s
                                 INNER JOIN syscolumns AS c ON c.[name]=s.[CoTableField] AND c.[id]=OBJECT_ID(@tableName)
                                 WHERE s.[CoObject]=@objectType AND s.[CoTempletID]=1";
            return Table(sql, cmd =>
            {
                string objectType = CrmBizObjectTypeDBMap.ToDBString(bizType);
                // If "CRM_" plus the type string names no table, OBJECT_ID gives NULL and the
                // result is empty.
                DbInstance.AddInParameter(cmd, "tableName", DbType.String, "CRM_" + objectType);
                DbInstance.AddInParameter(cmd, "objectType", DbType.String, objectType);
            });
        }

        private DataRow FirstRow(string sql, Action<DbCommand> addParameters)
        {
            DataTable dt = Table(sql, addParameters);
            // Callers get null rather than an empty row when nothing matches.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// Runs one query; errors are handled as in the rest of the data layer (a CrmCustomException
        /// goes on unchanged, others are logged and rethrown as ProgramException).
        /// </summary>
        private DataTable Table(string sql, Action<DbCommand> addParameters)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter callback runs inside the try, so its exceptions are wrapped
                    // like query errors.
                    addParameters(dbCommand);
                    // Only the first result set is returned; each query here produces one.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                // The full exception is written only to the log; the ProgramException carries just
                // its message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
