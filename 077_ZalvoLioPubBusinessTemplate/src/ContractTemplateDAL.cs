/*
 * Reads and writes contract template configuration in SQL Server tables. It finds a default
 * template for an object type, falling back from a subtype's default to the generic one. It
 * deletes a template's related rows unless contracts still use it, saves a template's field
 * visibility and order, and rewrites field sort order. SelectDefaultTemplate,
 * DeleteTemplateCoResource and UpdateDetialSort rethrow CrmCustomException untouched, and log any
 * other failure before wrapping its message in a ProgramException with code -1. SetTemplateSetting
 * instead runs all its commands in one transaction and rethrows the original exception after
 * rollback. The methods share no state and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// Specializes the template manager for contracts; SelectDefaultTemplate is the only member
    /// marked override, the other three are declared here.
    /// </summary>
    public class ContractTemplateDAL : CRMSystemTemplateManagerDAL
    {
        /// <summary>获得默认的模版文件,依据子类型</summary>
        public override DataRow SelectDefaultTemplate(CrmBizObjectType CobjectType, string SubType)
        {
            // The try wraps both query building and execution, so every failure leaves through one
            // of the three catch blocks below.
            try
            {
                string sqlCommand = string.Empty;
                DataTable dataTable;
                // A whitespace-only SubType counts as blank, so "  " takes the generic branch
                // instead of searching for a subtype made of spaces.
                if (string.IsNullOrWhiteSpace(SubType))
                {
                    // ISNULL maps a NULL SubType to '', so rows with a NULL or an empty subtype
                    // both count as the generic default.
                    sqlCommand = @"SELECT * FROM dbo.CRM_SystemTemplet where IsDefault = 1 AND CobjectType=@CobjectType AND ISNULL(SubType,'')='' ";
                }
                else
                {
                    // Example: for SubType "A" with a default row for "A", that row is returned;
                    // if none exists, the ELSE runs the same generic query as the blank branch, so
                    // a subtype without its own default still gets one.
                    sqlCommand = @"if EXISTS( SELECT 1 FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND SubType=@SubType AND IsDefault = 1 ) 
                            BEGIN
                                SELECT * FROM dbo.CRM_SystemTemplet where CobjectType=@CobjectType AND SubType=@SubType AND IsDefault = 1 
                            END
                            ELSE
                            BEGIN
                                SELECT * FROM dbo.CRM_SystemTemplet where IsDefault = 1 AND CobjectType=@CobjectType AND ISNULL(SubType,'')=''
                            END
                        ";
                }

                using (DbCommand sqlStringWrapper = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(sqlStringWrapper, "CobjectType", DbType.AnsiString, CrmBizObjectTypeDBMap.ToDBString(CobjectType));
                    // SubType is bound in both branches, though the blank-branch SQL does not
                    // reference it.
                    DbInstance.AddInParameter(sqlStringWrapper, "SubType", DbType.AnsiString, SubType);
                    // Only the first result set is read; the batch produces exactly one SELECT in
                    // either branch.
                    dataTable = DbInstance.ExecuteDataSet(sqlStringWrapper).Tables[0];
                }

                // With no ORDER BY, several matching defaults return whichever row comes first;
                // zero matches yield null rather than an exception, so callers must check.
                return dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged, keeping their own type and message
                // instead of being logged and rewrapped.
                throw;
            }
            catch (DbException exc)
            {
                // Database errors are logged with the data-access message and the full exception,
                // then rewrapped so callers see only a ProgramException with the original message
                // and code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                // Any other failure takes the same log-and-wrap path but is logged with the
                // unknown-error message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns 1 and deletes nothing when any CRM_ContractManage row still references
        /// templateid. Otherwise it deletes the template's content templates, contract field
        /// settings and service-extend settings and returns 0. The check and the deletes run in one
        /// SQL batch.
        /// </summary>
        public int DeleteTemplateCoResource(int templateid)
        {
            try
            {
                // The template ID is matched against TemplateType in CRM_ContentTemplate and
                // ServiceTypeID in CRM_ServiceExtendSetting, so those columns link those rows to
                // the template.
                string sqlCommand = @"
                            if EXISTS (select TemplateID from CRM_ContractManage where TemplateID=@templateID)
                            begin
                                set @useTemplateID = 1 --有使用的，不能删除
                            end
                            else
                            begin
                                DELETE FROM dbo.CRM_ContentTemplate WHERE OpType = 'Contract' AND TemplateType = @templateID;
                                DELETE dbo.CRM_ConstDefineCusSetting WHERE CoObject='Contract' AND CoTempletID = @templateID;
                                DELETE FROM CRM_ServiceExtendSetting WHERE ServiceTypeID = @templateID;
                                set @useTemplateID = 0
                            end
                            ";

                using (DbCommand sqlStringWrapper = DbInstance.GetSqlStringCommand(sqlCommand))
                {
                    DbInstance.AddInParameter(sqlStringWrapper, "templateID", DbType.Int32, templateid);
                    // The output parameter carries the 1/0 flag back; its size of 4 fits a 32-bit
                    // integer.
                    DbInstance.AddOutParameter(sqlStringWrapper, "useTemplateID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(sqlStringWrapper);
                    // The flag is read back by its @-prefixed name and converted to int: 1 means
                    // in use, 0 means deleted.
                    return System.Convert.ToInt32(DbInstance.GetParameterValue(sqlStringWrapper, "@useTemplateID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// Saves one template's field settings. It registers or edits its form, optionally
        /// re-copies field rows from defaultTemplateID, then applies visibility, secrecy and order
        /// values from comma-separated lists. The lists are positional: entry i of strIsShowAdd,
        /// strIsSecrecy, strIsShow and order belongs to entry i of strID, and the sub and detail
        /// lists pair with their ID lists the same way. Each companion list needs at least as many
        /// entries as its ID list, or indexing throws and the save rolls back.
        /// </summary>
        public void SetTemplateSetting(CrmBizObjectType type, int? mainID, string strID, string strIsShowAdd, string strIsSecrecy, string strIsShow, string subStrID, string strSubIsShowInAdd, string strSubIsSecrecy, string strSubIsShow,
           string order, string strDetailId, string strDetailIsShowInAdd, string strDetailIsSecrecy, string CoTypeID, string Name, bool IsDefault, bool UseForm, int defaultTemplateID, bool isSystemDefault)
        {
            // string.Split never returns an empty array; an empty string yields one empty entry,
            // so the Length > 0 checks below always pass and the loops run at least once.
            string[] id = strID.Split(',');
            string[] isShowAdd = strIsShowAdd.Split(',');
            string[] isSecrecy = strIsSecrecy.Split(',');
            string[] isShow = strIsShow.Split(',');

            string[] subId = subStrID.Split(',');
            string[] subIsShowAdd = strSubIsShowInAdd.Split(',');
            string[] subIsSecrecy = strSubIsSecrecy.Split(',');
            string[] subIsShow = strSubIsShow.Split(',');

            string[] orders = order.Split(',');

            string[] detailId = strDetailId.Split(',');
            string[] detailIsShowAdd = strDetailIsShowInAdd.Split(',');
            string[] detailIsSecrecy = strDetailIsSecrecy.Split(',');

            // Every command below is bound to this connection and transaction, so the form, main,
            // sub and detail changes commit or roll back together.
            using (DbConnection conn = DbInstance.CreateConnection())
            {
                conn.Open();
                DbTransaction tran = conn.BeginTransaction();

                try
                {
                    #region 新增的表单设置
                    int formId = 0;
                    // The stored procedure creates or edits the form for this object type and
                    // template and hands back its ID, which the copy step stamps on every copied
                    // row.
                    DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_AddOrEditForm");
                    cmd.Connection = conn;
                    cmd.Transaction = tran;

                    cmd.Parameters.Clear();
                    DbInstance.AddInParameter(cmd, "coobject", System.Data.DbType.String, CrmBizObjectTypeDBMap.ToDBString(type));
                    DbInstance.AddInParameter(cmd, "templeteID", System.Data.DbType.Int32, mainID);
                    DbInstance.AddInParameter(cmd, "Name", System.Data.DbType.String, Name);
                    DbInstance.AddOutParameter(cmd, "formID", System.Data.DbType.Int32, 4);
                    cmd.ExecuteNonQuery();
                    formId = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@formID"));
                    #endregion

                     #region 结构体依据默认修改
                        StringBuilder sb = new StringBuilder();
                        // Unless the target is the system default, the template's field rows are
                        // replaced by a copy of the default template's rows, re-keyed with mainID
                        // as CoTempletID and the new formId as FormID; since id is never empty,
                        // only isSystemDefault decides this branch.
                        if (!isSystemDefault && id.Length > 0)
                        {
                            sb.Append(string.Format("DELETE FROM dbo.CRM_ConstDefineCusSetting WHERE CoObject='{0}' and CoTempletID={1};",
                                CrmBizObjectTypeDBMap.ToDBString(type), mainID));
                            sb.Append(string.Format(@"INSERT INTO dbo.CRM_ConstDefineCusSetting(ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, 
                                              IsShow, CanEdit, SortOrder, IsSecrecy, CoTempletID, isSysData, isShowInAdd, isAllowNull, Flag, IsDefault,
                                              ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, 
                                              FormID, MaxLength, TablePrefix)  SELECT ID, TagObjectName, TagObjectValue, CoObject, OldTagObjectName, CoTableField, IsShow, CanEdit, SortOrder, IsSecrecy, '{2}' as CoTempletID,
                                              isSysData, isShowInAdd, isAllowNull, Flag, IsDefault, ShowType, DefaultValueArray, isDetail, Digital, styleClass, getValueFlag, clickFunction, valueChangeFunc, '{3}' as FormID, MaxLength, TablePrefix FROM dbo.CRM_ConstDefineCusSetting 
                                              WHERE CoObject='{0}' AND CoTempletID={1};", CrmBizObjectTypeDBMap.ToDBString(type), defaultTemplateID, mainID, formId));
                        }
                     #endregion

                     #region 主结构赋值
                        // The UPDATEs are appended to the same batch as the delete and copy, so
                        // they act on the freshly copied rows. Example: strID "5,7" with
                        // strIsShowAdd "1,0" gives two statements; ID 5 gets isShowInAdd 1 and ID
                        // 7 gets 0.
                        for (int i = 0; i < id.Length; i++)
                        {
                            sb.Append("UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd=@arrIsShowAdd" + i + ",isShow=@arrIsShow" + i + ",IsSecrecy=@arrIsSecrecy" + i + ",SortOrder=@arrOrder" + i + " WHERE CoObject=@CoObject AND CoTempletID=@CoTempletID AND ID=@arrID" + i + ";");
                        }
                        DbCommand command = DbInstance.GetSqlStringCommand(sb.ToString());
                        command.Connection = conn;
                        command.Transaction = tran;
                        command.Parameters.Clear();
                        DbInstance.AddInParameter(command, "CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(type));
                        DbInstance.AddInParameter(command, "CoTempletID", DbType.Int32, mainID);

                        // Parameter names carry the loop index so each statement in the batch
                        // binds its own values; all values are sent as strings for the server to
                        // convert to the column types.
                        for (int i = 0; i < id.Length; i++)
                        {
                            DbInstance.AddInParameter(command, string.Format("arrIsShowAdd{0}", i), DbType.String, isShowAdd[i]);
                            DbInstance.AddInParameter(command, string.Format("arrIsShow{0}", i), DbType.String, isShow[i]);
                            DbInstance.AddInParameter(command, string.Format("arrIsSecrecy{0}", i), DbType.String, isSecrecy[i]);
                            DbInstance.AddInParameter(command, string.Format("arrOrder{0}", i), DbType.String, orders[i]);
                            DbInstance.AddInParameter(command, string.Format("arrID{0}", i), DbType.String, id[i]);
                        }

                        command.ExecuteNonQuery();
                     #endregion

                        #region 子结构体依据默认修改
                        StringBuilder subSB = new StringBuilder();
                         // This always runs, since subId has at least one entry. The template's
                         // service-extend rows are rebuilt from the custom field config whose
                         // configtype equals the FormID of a TOP 1 settings row of
                         // defaultTemplateID; that lookup uses CoObject 'Contract' whatever type
                         // is passed.
                         if (subId.Length > 0)
                         {   
                            subSB.Append("DELETE FROM dbo.CRM_ServiceExtendSetting WHERE ServiceTypeID=@mainID;");
                            subSB.Append(@"INSERT INTO dbo.CRM_ServiceExtendSetting (ServiceTypeID, ConName, isShowInAdd, IsSecrecy) SELECT @mainID,Name, isShowInAdd,IsSecrecy FROM dbo.CRM_CustomFieldConfig WHERE configtype = (SELECT TOP 1 FormID FROM   CRM_ConstDefineCusSetting a WHERE  a.CoObject = 'Contract' AND a.CoTempletID = @defaultTemplateID);");  
                         }
                         #endregion

                        #region 子结构体赋值
                        // Sub rows are matched by ConName, which the insert above copied from
                        // CRM_CustomFieldConfig.Name, so subStrID must hold field names rather
                        // than numeric IDs. An empty subStrID still produces one UPDATE, for
                        // ConName ''.
                        for (int i = 0; i < subId.Length; i++)
                        {
                            subSB.Append(string.Format("UPDATE dbo.CRM_ServiceExtendSetting SET isShowInAdd={0},IsSecrecy={1},IsShow={2} WHERE  ConName={3} and ServiceTypeID=@mainID;",
                                string.Format("@arrSubIsShowInAdd{0}", i), string.Format("@arrSubIsSecrecy{0}", i), string.Format("@arrSubIsShow{0}", i), string.Format("@arrSubID{0}", i)));
                        }

                        DbCommand subCommand = DbInstance.GetSqlStringCommand(subSB.ToString());
                        subCommand.Connection = conn;
                        subCommand.Transaction = tran;
                        subCommand.Parameters.Clear();
                        DbInstance.AddInParameter(subCommand, "mainID", DbType.Int32, mainID);
                        DbInstance.AddInParameter(subCommand, "defaultTemplateID", DbType.Int32, defaultTemplateID);

                        for (int i = 0; i < subId.Length; i++)
                        {
                            DbInstance.AddInParameter(subCommand, string.Format("arrSubIsShowInAdd{0}", i), DbType.String, subIsShowAdd[i]);
                            DbInstance.AddInParameter(subCommand, string.Format("arrSubIsSecrecy{0}", i), DbType.String, subIsSecrecy[i]);
                            DbInstance.AddInParameter(subCommand, string.Format("arrSubIsShow{0}", i), DbType.String, subIsShow[i]);
                            DbInstance.AddInParameter(subCommand, string.Format("arrSubID{0}", i), DbType.String, subId[i]);
                        }

                        subCommand.ExecuteNonQuery();
                        #endregion

                        #region 体结构
                        StringBuilder detailSB = new StringBuilder();
                        // Detail updates run after the main batch, so an ID present in both strID
                        // and strDetailId ends with the detail values for isShowInAdd and
                        // IsSecrecy. The parsed integers are written straight into the SQL text.
                        for (int i = 0; strDetailId.Length > 0 && i < detailId.Length; i++)
                        {
                            // Int32.Parse throws on any non-numeric entry. That exception rolls
                            // back the whole save. An empty list builds no statements.
                            detailSB.Append(string.Format(@"UPDATE dbo.CRM_ConstDefineCusSetting SET isShowInAdd={0},IsSecrecy={4} WHERE CoObject='{1}' AND CoTempletID={2} AND ID={3};"
                                , Int32.Parse(detailIsShowAdd[i]), CrmBizObjectTypeDBMap.ToDBString(type), mainID, Int32.Parse(detailId[i]), Int32.Parse(detailIsSecrecy[i])));
                        }

                        // The detail command runs only when at least one statement was built, so
                        // an empty batch is never executed.
                        if (detailSB.Length > 0)
                        {
                            DbCommand detailCommand = DbInstance.GetSqlStringCommand(detailSB.ToString());
                            detailCommand.Connection = conn;
                            detailCommand.Transaction = tran;
                            detailCommand.Parameters.Clear();
                            detailCommand.ExecuteNonQuery();
                        }
                        #endregion

                        // The commit is reached only after all four stages succeed.
                        tran.Commit();

                    }
                catch (Exception)
                {
                    // Any failure, including parse or index errors from the lists, undoes every
                    // stage, and the original exception reaches the caller unwrapped and unlogged.
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    // Closing in finally releases the connection whether commit or rollback ran.
                    conn.Close();
                }

            }
        }


        /// <summary>
        /// Rewrites SortOrder for the given field IDs in list order, in one batch. Example for
        /// Contract with lst [12, 9, 30]: ID 12 gets 1, 9 gets 2 and 30 gets 3. Other fields of the
        /// template get 10000, unless they are one of the eight commodity tags. Then the eight
        /// fixed tags, from TAG_Contract_Excutor to the last name written in Chinese, get 4 through
        /// 11.
        /// </summary>
        public void UpdateDetialSort(CrmBizObjectType type, List<int> lst, int? CoTypeID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder ids = new StringBuilder();
                // Positions are one-based, and ids collects a comma-prefixed list of the same IDs
                // for the NOT IN clause below.
                for (int i = 0; i < lst.Count; i++)
                {
                    ids.Append("," + lst[i]);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where ID={1} AND CoTempletID={2} AND CoObject='{3}';"
                        , i + 1, lst[i], CoTypeID, CrmBizObjectTypeDBMap.ToDBString(type));
                }

                // Only contracts get the trailing fixed fields; other types update just the listed
                // IDs.
                if (type == CrmBizObjectType.Contract)
                {
                    // Remove(0, 1) strips the leading comma; with an empty lst it throws, and the
                    // general catch wraps that as a ProgramException. The commodity tags are
                    // excluded, so their existing order is kept.
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder =10000 where ID not in ({0}) AND CoObject='{1}' AND CoTempletID={2} AND TagObjectName NOT IN('TAG_Contract_Commodity_Name','TAG_Contract_Commodity_Qty','TAG_Contract_Commodity_Contract','TAG_Contract_Commodity_Sum','TAG_Contract_Commodity_Field1','TAG_Contract_Commodity_Classification1','TAG_Contract_Commodity_Unit','TAG_Contract_Commodity_Note');"
                        , ids.Remove(0, 1).ToString(), CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    // These run after the 10000 update, so fixed fields it pushed to the end are
                    // pulled back to the positions right after the listed ones, in this exact
                    // order.
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_Excutor' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 1, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_Receiver' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 2, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_CreatorName' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 3, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_CreateDate' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 4, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='合同条款' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 5, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_Append1' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 6, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='TAG_Contract_Append2' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 7, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                    sb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where TagObjectName='合同产品' and CoObject='{1}' AND CoTempletID={2};", lst.Count + 8, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contract), CoTypeID);
                }
                // All statements built above are sent as a single command and executed once.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; database and other errors below are logged and
                // wrapped as in SelectDefaultTemplate.
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }
    }
}
