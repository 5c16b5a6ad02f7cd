/*
 * Data access for interunit records: it reads the advanced-search field configuration, restores
 * and audits records by TypeID, adds phone numbers, runs or previews a merge, sets linkman state
 * and the default linkman, and creates, removes and reads share grants. Each method builds one
 * inline SQL command or one stored-procedure command from DbInstance, binds its inputs as
 * parameters, runs it once and returns a DataSet, DataTable, reader, flag or out values. No state
 * is kept between calls. Every method has the same error handling: CrmCustomException passes
 * through, while database and other failures are logged and rethrown as ProgramException with code
 * -1. Merge and merge preview call the same procedure and differ only in @IsView and in how the
 * result is read.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Resources = ZalvoLio.Common.Resources;

#endregion

namespace ZalvoLio.Business.InterunitManage {
    public partial class InterunitManageDAL : CrmDalBase {
        /// <summary>
        /// 获取客户高级搜索字段配置
        /// </summary>
        /// <returns></returns>
        public DataSet SelectAdvancedFieldList(int template) {
            try {
                // The batch returns three result sets in a fixed order. Tables[0] holds system
                // fields and Tables[1] holds non-system fields of the template, both ordered by
                // SortOrder. Tables[2] holds dynamic fields from CRM_CustomFieldConfig, newest ID
                // first. All three use the same column names, and IsDynamic (0 or 1) tells the
                // sources apart. ShowType 30 is dropped from every set. The first set also drops
                // TAG_INTERUNIT_STYLE, and the third also drops 34 and 105. @FormID comes from the
                // template's FieldType 19 row; if there is none it stays NULL and the third set
                // comes back empty.
                const string sql=@"
                                DECLARE @FormID VARCHAR(20);
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE FieldType=19 AND CoTemplateID=@CoTempletID
                                
                                SELECT TagObjectName,
                                      TagObjectValue,
                                      CoTableField,
                                      isSysData,
                                      ShowType,
                                      0 AS IsDynamic,
                                      FormID,
                                      ID as RowID,
                                      CoTempletID as TemplateID
                                FROM CRM_ConstDefineCusSetting 
                                WHERE CoObject = 'interunit' 
                                AND isShowInAdd = 1 
                                AND isSysData = 1
                                AND CoTempletID=@CoTempletID 
                                AND TagObjectName<>'TAG_INTERUNIT_STYLE'
                                AND ShowType<>30
                                order BY  SortOrder ASC;

                                SELECT TagObjectName,
                                       TagObjectValue,
                                       CoTableField,
                                       isSysData,
                                       ShowType,
                                       0 AS IsDynamic,
                                       FormID,
                                       ID as RowID,
                                       CoTempletID as TemplateID
                                FROM    dbo.CRM_ConstDefineCusSetting 

                                WHERE   CoObject = 'interunit'
                                        AND isSysData = 0
                                        AND isShowInAdd = 1
                                        AND CoTempletID=@CoTempletID
                                        AND ShowType<>30
                                ORDER BY SortOrder ASC;

                                SELECT  
                                 Name as  TagObjectName,
                                 DisplayName AS TagObjectValue,
                                 Name AS CoTableField,
                                 0 AS isSysData,
                                 ShowType,
                                 1 AS IsDynamic,
                                ConfigType as FormID,
                                ID as RowID,
                                CoTempletID as TemplateID
                                FROM    dbo.CRM_CustomFieldConfig
                                WHERE   ConfigType = @FormID AND isShowInAdd=1 AND ShowType not in(30,34,105)
                                ORDER BY ID DESC;
                                
                        ";
                using (var dbCommand = DbInstance.GetSqlStringCommand(sql)) {
                    // This one parameter feeds both the @FormID lookup and every template filter
                    // in the batch, so all three sets always describe the same template.
                    DbInstance.AddInParameter(dbCommand, "@CoTempletID", DbType.Int32, template);
                    // ExecuteDataSet loads every result set of the batch into one DataSet, in
                    // batch order.
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException) {
                // The application's own exception type goes up unchanged, with no logging and no
                // wrapping.
                throw;
            }
            catch (DbException ex) {
                // Database failures are logged with the data-access message and the full exception
                // text. They are then wrapped, so callers only ever see ProgramException with the
                // original message and code -1.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) {
                // Any other failure, such as a null argument, takes the same path but is logged
                // under the unknown-error message.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 还原客户数据
        /// </summary>
        /// <param name="typeIds"></param>
        public void RestoreInterunit(string typeIds) {
            try {
                // Split keeps empty entries and always returns at least one element. For example,
                // "A,,B" gives three ids, and the middle one is an empty string that is still
                // bound and matched. A null input throws here and leaves as ProgramException.
                string[] ids=typeIds.Split(new char[] {','});
                string sql="";
                var paramStr = new List<string>();
                if (ids.Length > 0) {
                    for (int i = 0; i < ids.Length; i++) {
                        // Each id gets its own placeholder, so every value stays a bound
                        // parameter. For "A,B" the statement ends in TypeID in(@typeID0,@typeID1).
                        paramStr.Add(string.Format("@typeID{0}", i));
                    }
                    // Restoring means setting IsDeleted back to 0. Ids with no matching row are
                    // skipped by the IN filter and raise no error.
                    sql = string.Format(@"UPDATE dbo.CRM_Interunit SET IsDeleted=0 WHERE TypeID in({0})", string.Join(",", paramStr));
                    using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                        int index = 0;
                            foreach (var typeid in ids) {
                                // Names come from the same running index as the placeholders, so
                                // the i-th id binds to the i-th placeholder. Keep the two loops in
                                // step if either one changes.
                                DbInstance.AddInParameter(dCommand, string.Format("typeID{0}", index), DbType.String,
                                                          typeid);
                                index++;
                            }

                        // A single statement updates every listed row together.
                        DbInstance.ExecuteNonQuery(dCommand);
                    }
                }
               
            }
            catch (CrmCustomException) {
                throw;
            }
            catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public void AuditInterunit(List<string> typeIds, CustomerAuditStatus Audit) {
            try {
                var ids = new List<string>();
                for (int i = 0; i < typeIds.Count; i++) {
                    ids.Add(string.Format("@typeID{0}", i));
                }
                // Both columns take the same @IsAudit parameter, so they always end up equal for
                // the affected rows.
                string sql = string.Format(@"UPDATE dbo.CRM_Interunit SET IsAudit=@IsAudit,IsSigned=@IsAudit
                                WHERE TypeID IN({0})", string.Join(",", ids));
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    // The enum is bound as its underlying integer, not as its name.
                    DbInstance.AddInParameter(dCommand, "IsAudit", DbType.Int32, (int) Audit);
                    for (int i = 0; i < typeIds.Count; i++) {
                        // Parameters are added in list order, so typeIds[i] binds to the i-th
                        // placeholder built above.
                        DbInstance.AddInParameter(dCommand, string.Format("typeID{0}", i), DbType.String, typeIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 插入单位电话号码
        /// </summary>
        /// <param name="strPhone"></param>
        /// <param name="interunitTypeId"></param>
        /// <param name="linkManTypeId"></param>
        /// <param name="flag"></param>
        public void InsertInterunitPhoneNo(string strPhone, string interunitTypeId, string linkManTypeId, int flag) {
            try {
                // A stored procedure does the insert. The two ids and the phone number first pass
                // through ReplaceSqlInjectChar, so the procedure receives the values that call
                // returns, not the raw input. The flag is passed unchanged.
                using(var dCommand=DbInstance.GetStoredProcCommand("spCRM_InterunitTel")){
                    DbInstance.AddInParameter(dCommand,"@Flag",DbType.Int32,flag);
                    DbInstance.AddInParameter(dCommand,"@interunitTypeID",DbType.String,StringExt.ReplaceSqlInjectChar(interunitTypeId));
                    DbInstance.AddInParameter(dCommand,"@LinkmanTypeID",DbType.String,StringExt.ReplaceSqlInjectChar(linkManTypeId));
                    DbInstance.AddInParameter(dCommand,"@TelNum",DbType.String,StringExt.ReplaceSqlInjectChar(strPhone));
                    DbInstance.ExecuteNonQuery(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 客户合并
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="settingXML"></param>
        /// <param name="DeletedInterunitTypeID"></param>
        /// <param name="UpdatedInterunitTypeID"></param>
        /// <returns></returns>
        public void MargeInterunit(string usertypeid, string settingXML,out string DeletedInterunitTypeID,out string UpdatedInterunitTypeID) {    
            try {
                // @IsView false is the only input that differs from ViewMargeInterunit, which
                // calls this same procedure with true. The caller's id and the merge settings XML
                // are passed unchanged.
                using (var dCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitMerge")) {

                    DbInstance.AddInParameter(dCommand, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dCommand, "@SettingXML", DbType.String, settingXML);
                    DbInstance.AddInParameter(dCommand, "@IsView", DbType.Boolean, false);
                    // Both out parameters are declared with size 100, so any value the procedure
                    // returns in them is limited to 100 characters.
                    DbInstance.AddOutParameter(dCommand, "@DeletedInterunitTypeID", DbType.String, 100);
                    DbInstance.AddOutParameter(dCommand, "@UpdatedInterunitTypeID", DbType.String, 100);
                        
                    DbInstance.ExecuteNonQuery(dCommand);
                    // Out values can only be read after execution. A DBNull result turns into an
                    // empty string through ToString. If execution throws, the out arguments are
                    // never assigned and the exception goes up wrapped.
                    DeletedInterunitTypeID = DbInstance.GetParameterValue(dCommand, "@DeletedInterunitTypeID").ToString();
                    UpdatedInterunitTypeID = DbInstance.GetParameterValue(dCommand, "@UpdatedInterunitTypeID").ToString();
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 客户合并预览
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="settingXML"></param>
        /// <returns></returns>
        public DataSet ViewMargeInterunit(string usertypeid, string settingXML) {     
            try {
                using (var dCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitMerge")) {

                    DbInstance.AddInParameter(dCommand, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dCommand, "@SettingXML", DbType.String, settingXML);
                    // Preview mode: the out parameters are declared but never read here. The
                    // procedure's result sets are what the caller gets back.
                    DbInstance.AddInParameter(dCommand, "@IsView", DbType.Boolean, true);
                    DbInstance.AddOutParameter(dCommand, "@DeletedInterunitTypeID", DbType.String, 100);
                    DbInstance.AddOutParameter(dCommand, "@UpdatedInterunitTypeID", DbType.String, 100);

                    // Every result set the procedure returns in preview mode lands in this
                    // DataSet, in order.
                    return DbInstance.ExecuteDataSet(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 设置客户联系人的离职状态
        /// </summary>
        /// <param name="typeid">客户联系人typeid</param>
        /// <param name="isDimission">是否离职</param>
        public void SetLinkManDimissionState(string typeid, bool isDimission) {
            try {
                // Writes the flag into Inactive of a single linkman row. An unknown TypeId updates
                // nothing and raises no error.
                const string sql = @"UPDATE dbo.CRM_LinkMan SET Inactive=@Inactive
                            WHERE TypeID=@TypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@Inactive", DbType.Int32, isDimission);
                    DbInstance.AddInParameter(dCommand, "@TypeId", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 客户分享
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="shareInfo"></param>
        public void ShareInterunit(string usertypeid, InterunitShareInfo shareInfo) {
            try {
                // The share target list is sent to the procedure as one XML document instead of
                // many parameters. Each id list on shareInfo is a comma-separated string.
                var strBuilder = new StringBuilder();
                strBuilder.Append("<Root>");
                // Builds the share document from comma lists, dropping empty entries. For example,
                // InterunitTypeID "A,B" and PersonalTypeID "P" give <Root><Interunit TypeID="A"
                // /><Interunit TypeID="B" /><ShareObject TypeID="P" Type="person"/></Root>. Values
                // are XML-escaped before they are inserted. Every list property must be non-null,
                // even if it is empty.
                strBuilder.Append(string.Join("", shareInfo.InterunitTypeID.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries).Select(typeid => string.Format("<Interunit TypeID=\"{0}\" />", XmlAttributeText(typeid)))));
                strBuilder.Append(string.Join("", shareInfo.PersonalTypeID.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries).Select(typeid => string.Format("<ShareObject TypeID=\"{0}\" Type=\"person\"/>", XmlAttributeText(typeid)))));
                strBuilder.Append(string.Join("", shareInfo.GroupTypeID.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries).Select(typeid => string.Format("<ShareObject TypeID=\"{0}\" Type=\"group\"/>", XmlAttributeText(typeid)))));
                strBuilder.Append(string.Join("", shareInfo.DepartmentTypeID.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries).Select(typeid => string.Format("<ShareObject TypeID=\"{0}\" Type=\"dep\"/>", XmlAttributeText(typeid)))));
                // CoObject entries use a Name attribute rather than TypeID and carry no Type, so
                // they stand apart from the person, group and department entries above.
                strBuilder.Append(string.Join("", shareInfo.CoObject.Split(new[] { ','}, StringSplitOptions.RemoveEmptyEntries).Select(typeid => string.Format("<CoObject Name=\"{0}\"/>", XmlAttributeText(typeid)))));
                strBuilder.Append("</Root>");
                // The end date is replaced by DateTimeExt.ToLateNight of its value before binding,
                // and the change is written back into the caller's shareInfo object. A null end
                // date is left alone and bound as null.
                if (shareInfo.ShareEndDate != null) {
                    shareInfo.ShareEndDate = DateTimeExt.ToLateNight(shareInfo.ShareEndDate.Value);
                }
                using (var dCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitShare")) {
                    DbInstance.AddInParameter(dCommand, "@ShareXML", DbType.String, strBuilder.ToString());
                    // The start date is bound as given, with no adjustment.
                    DbInstance.AddInParameter(dCommand, "@ShareStartDate", DbType.DateTime, shareInfo.ShareStartDate);
                    DbInstance.AddInParameter(dCommand, "@ShareEndDate", DbType.DateTime, shareInfo.ShareEndDate);
                    // Only SharedCause passes through ReplaceSqlInjectChar. The XML values rely on
                    // the attribute escaping applied while the document is built.
                    DbInstance.AddInParameter(dCommand, "@SharedCause", DbType.String,
                                              StringExt.ReplaceSqlInjectChar(shareInfo.SharedCause));
                    DbInstance.AddInParameter(dCommand, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.ExecuteNonQuery(dCommand);
                }

            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public void SetLinkManIsDefault(string typeid) {
            try {
                // The batch first finds the linkman's interunit. It then clears DefaultLinkMan on
                // all linkmen of that interunit and sets it on the chosen row, so before the
                // procedure runs exactly that row carries the flag. spCRM_FillDefaultLinkMan runs
                // last, on the same interunit. For an unknown TypeId, @Interunit stays NULL, both
                // UPDATEs match nothing, and the procedure receives NULL.
                const string sql = @"
                            DECLARE @Interunit varchar(30);
                            SELECT @Interunit=InterunitTypeID FROM CRM_LinkMan  WHERE TypeID=@TypeId;

                            UPDATE dbo.CRM_LinkMan SET DefaultLinkMan=0 WHERE InterunitTypeID = @Interunit
                            UPDATE dbo.CRM_LinkMan SET DefaultLinkMan=1 WHERE TypeID=@TypeId; 
                            
                            EXEC dbo.spCRM_FillDefaultLinkMan @Interunit = @Interunit
                            ";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    // One parameter serves both the lookup and the final UPDATE, so they always
                    // refer to the same linkman.
                    DbInstance.AddInParameter(dCommand, "@TypeId", DbType.String, typeid);
                    DbInstance.ExecuteNonQuery(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除已共享
        /// </summary>
        /// <param name="interunitIds"></param>
        public void DeleteShareInterunit(string interunitIds) {
            try {
                // The share object kind is fixed to "interunit". The ids are passed to the
                // procedure unchanged, unlike the Select methods below, which first pass the id
                // through ReplaceSqlInjectChar.
                using (var dCommand = DbInstance.GetStoredProcCommand("spCRM_ShareObjectDel")) {
                    DbInstance.AddInParameter(dCommand, "@shareobject", DbType.String, "interunit");
                    DbInstance.AddInParameter(dCommand, "@shareobjectTypeId", DbType.String, interunitIds);
                    DbInstance.ExecuteNonQuery(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 选择共享人员
        /// </summary>
        /// <param name="interunitTypeID"></param>
        /// <returns></returns>
        public DataTable SelectSharePersonal(string interunitTypeID) {
            try {
                // Joins share headers to detail rows aimed at a person, then to the employee table
                // for the name. DISTINCT folds a person who was granted by several shares of this
                // interunit into one row.
                const string sql = @"SELECT 
                                    DISTINCT c.TypeId,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b ON a.id=b.shareId 
                                    JOIN crm_employee c on b.shareDestObjectTypeId=c.typeId
                                WHERE a.shareObject='interunit'  and b.shareDestObject='person' AND a.shareObjectTypeId=@ShareObjectTypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@ShareObjectTypeId", DbType.String,
                                                StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    // Only the first table is returned. With no matches it is empty, not null.
                    return DbInstance.ExecuteDataSet(dCommand).Tables[0];
                }

            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public DataTable SelectShareUserGroup(string interunitTypeID) {
            try {
                // Same shape as SelectSharePersonal, but group detail rows join CRM_limitTemplet
                // on its Id, so the key column returned is id rather than TypeId.
                const string sql = @"SELECT 
                                    DISTINCT c.id,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b on a.id=b.shareId
                                    JOIN CRM_limitTemplet c on b.shareDestObjectTypeId=c.Id
                                WHERE a.shareObject='interunit'  AND b.shareDestObject='group' AND a.shareObjectTypeId = @ShareObjectTypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(dCommand).Tables[0];
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectShareDepartment(string interunitTypeID) {
            try {
                // Same shape again, for detail rows marked "dep", joined to CRM_department by
                // TypeId. DISTINCT removes repeats across shares.
                const string sql = @"SELECT 
                                   DISTINCT c.TypeId,
                                    c.Name 
                                FROM CRM_ShareObject a JOIN crm_ShareObjectDetail b on a.id=b.shareId
                                    JOIN CRM_department c on b.shareDestObjectTypeId=c.typeId 
                                WHERE a.shareObject='interunit'  AND b.shareDestObject='dep' AND a.shareObjectTypeId=@ShareObjectTypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(dCommand).Tables[0];
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectShareCoObject(string interunitTypeID) {
            try {
                // Reads shared object kinds from CRM_ShareObjectRelation without DISTINCT, so a
                // kind covered by several shares of this interunit appears once per share. The
                // returned column is named exactly ShareCoOjbect.
                const string sql = @"SELECT 
                                    b.ShareCoOjbect 
                                FROM CRM_ShareObject a JOIN CRM_ShareObjectRelation b ON a.id=b.shareId
                                    WHERE a.shareObject='interunit' AND a.shareObjectTypeId = @ShareObjectTypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    return DbInstance.ExecuteDataSet(dCommand).Tables[0];
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 判断对象使用权频道是否已创建使用对象权对象
        /// </summary>
        /// <param name="interunitTypeID"></param>
        /// <param name="coObject"></param>
        /// <param name="curUserTypeId"></param>
        /// <returns></returns>
        public bool HasShareCoObject(string interunitTypeID, CrmBizObjectType coObject, string curUserTypeId) {
            try {
                // The procedure decides the answer and reports it only through the @returnCode
                // output parameter. No result set is read.
                using (var dCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitShare_CoObjectRight")) {
                    DbInstance.AddInParameter(dCommand, "@InterunitTypeId", DbType.String, interunitTypeID);
                    // The enum is sent as its member name, not its number, so the procedure
                    // matches on the name text.
                    DbInstance.AddInParameter(dCommand, "@CoObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dCommand, "@EmployeeTypeId", DbType.String,curUserTypeId);
                    // Size 4 matches the four bytes of an Int32 output value.
                    DbInstance.AddOutParameter(dCommand, "@returnCode", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dCommand);
                    // Only a return code of exactly 1 counts as true, and any other number gives
                    // false. A DBNull code makes Convert.ToInt32 throw, which goes up as
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dCommand, "@returnCode")) == 1;
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public IDataReader SelectShareInterunitInfo(string interunitTypeID) {
            
            try {
                // SELECT * returns every column of all three joined tables, plus the interunit and
                // creator names under the aliases InterunitName and shareName. The inner joins
                // drop any share whose interunit or creator row no longer exists.
                const string sql = @"SELECT *,b.Name As InterunitName,c.Name As shareName FROM CRM_ShareObject as a
                                INNER JOIN dbo.CRM_Interunit AS b ON a.shareobjectTypeId=b.TypeID
                                INNER JOIN CRM_Employee As c ON c.TypeId = a.creatorTypeId
                WHERE a.shareObject='interunit' and a.ShareObjectTypeId = @ShareObjectTypeId";
                using (var dCommand = DbInstance.GetSqlStringCommand(sql)) {
                    DbInstance.AddInParameter(dCommand, "@ShareObjectTypeId", DbType.String, StringExt.ReplaceSqlInjectChar(interunitTypeID));
                    // The reader is returned while still open. The caller owns it and must close
                    // or dispose it when done.
                    return DbInstance.ExecuteReader(dCommand);
                }
            } catch (CrmCustomException) {
                throw;
            } catch (DbException ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            } catch (Exception ex) {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
