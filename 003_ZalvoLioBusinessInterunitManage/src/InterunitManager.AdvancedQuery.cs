/*
 * Manages interunit records: it builds the advanced-query field list, handles recycle-bin restore,
 * permanent delete and clearing, audit, new-record defaults, duplicate checks and sharing. Most
 * work is passed to the single DAL instance held by the class. Several methods share one error
 * pattern: CrmCustomException is rethrown unchanged, and any other exception is logged in full and
 * replaced by a ProgramException that carries only the message. Permanent deletion runs in a fixed
 * order for each id: read the record's style, write the log, delete the attachments, delete the
 * row, then remove the full-text index entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 单位管理业务类
    /// </summary>
    public partial class InterunitManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Created once for each InterunitManager object and shared by every method in this part of
        /// the class, so all of a manager's calls go through the same data-access object.
        /// </summary>
        InterunitManageDAL DAL = new InterunitManageDAL();

        #region 高级查询相关
        /// <summary>
        /// 取得高级查询查询字段
        /// </summary>
        /// <param name="template">当前模板id</param>
        /// <returns>高级查询查询字段</returns>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList(int template)
        {
            // Exceptions are split so that CrmCustomException reaches the caller as is. Anything
            // else is logged with the UNKNOWN_ERROR text plus the full exception, then rethrown as
            // a ProgramException that holds only ex.Message. The stack trace therefore survives
            // only in the log.
            try
            {
                List<AdvancedFieldQueryInfo> list = new List<AdvancedFieldQueryInfo>();

                // Three tables are read by position: [0] system query fields, [1] form fields of
                // the template, [2] dynamic form fields. If the set holds fewer tables, the
                // indexer throws, and that surfaces to the caller as a ProgramException.
                DataSet ds = this.DAL.SelectAdvancedFieldList(template);

                //系统默认查询字段
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // One field object is built for each system row. Its data type comes from the
                    // tag switch below rather than from ShowType, except in the default case.
                    AdvancedFieldQueryInfo field = new AdvancedFieldQueryInfo();
                    //数据类型
                    switch (dr["TagObjectName"].ToString())
                    {
                        // Known system tags fix the type regardless of ShowType. The text tags and
                        // the classification 4 note map to String, the expansion fields and
                        // classifications 1-4 map to Number, and the create and modify dates map
                        // to Date. Matching is exact and case-sensitive against TagObjectName.
                        case "TAG_INTERUNIT_SERIALNUMBER":   //编码
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_NAME":  //名称
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_TELEPHONE":  //电话
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FAX":    //传真
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_EMAIL":     //邮件
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD1":     //单位字段1
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD2":     //单位字段2
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD3":     //单位字段3
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD4":     //单位字段4
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD5":     //单位字段5
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD6":     //单位字段6
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_DESCRIPTION":   //描述
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD1": //扩展字段1
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD2": //扩展字段2
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD3": //扩展字段3
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION1": //分类1
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION2": //分类2
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION3": //分类3
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION4": //分类4
                            field.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION": //分类4备注
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_CREATEDATE":   //创建日期
                            field.DataType = FieldAbstractDataType.Date;
                            break;
                        case "TAG_INTERUNIT_MODIFYDATE":   //修改日期
                            field.DataType = FieldAbstractDataType.Date;
                            break;
                        case "TAG_INTERUNIT_DEPARTMENT": //所属部门
                            field.DataType = FieldAbstractDataType.String;
                            break;
                        default:
                            // Tags not listed above fall back to the form control type. ShowType
                            // must convert to an int here; a DBNull value makes Convert.ToInt32
                            // throw InvalidCastException, which becomes a ProgramException.
                            field.DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"]));
                            break;
                    }
                    field.DisplayName = dr["TagObjectValue"].ToString();    //显示名称
                    field.TagObjectName = dr["TagObjectName"].ToString();   //对象名称
                    field.FieldName = dr["CoTableField"].ToString();        //存储字段

                    // Convert.ToBoolean also throws on DBNull, so every row needs a non-null
                    // isSysData value.
                    field.IsSyaData = Convert.ToBoolean(dr["isSysData"]);   //系统字段
                    field.IsDynamic = false;                                //是否动态字段
                    // DBNull.ToString() returns an empty string, so a null or whitespace id
                    // becomes 0. For example, FormID NULL gives "" and then 0, while "12" gives
                    // 12. A non-numeric, non-blank value still throws.
                    field.FormID = string.IsNullOrWhiteSpace(dr["FormID"].ToString()) == true ? 0 : Convert.ToInt32(dr["FormID"]);   //表单ID
                    field.RowID = string.IsNullOrWhiteSpace(dr["RowID"].ToString()) == true ? 0 : Convert.ToInt32(dr["RowID"]);      //行ID
                    field.TemplateID = string.IsNullOrWhiteSpace(dr["TemplateID"].ToString()) == true ? 0 : Convert.ToInt32(dr["TemplateID"]);   //模版ID

                    // System rows are added in the order the DataSet returns them. After them
                    // comes one fixed creator-name entry, which is added whatever the template is
                    // and sets none of FormID, RowID or TemplateID.
                    list.Add(field);
                }

                //加上默认查询字段
                list.Add(new AdvancedFieldQueryInfo()
                {
                    DataType = FieldAbstractDataType.String,
                    DisplayName = "创建人",
                    FieldName = "CreatorName",
                    IsSyaData = true,
                    TagObjectName = "TAG_INTERUNIT_CREATORNAME"
                });



                //单位表单字段
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // Separator controls carry no data, so they are left out of the query fields.
                    // The remaining form fields always take their type from ShowType; the
                    // system-tag switch does not apply to them.
                    if (Convert.ToInt32(dr["ShowType"]) != (int)FormFieldShowType.Separator)
                    {
                        // Marked as non-dynamic, which is the only flag that separates these
                        // entries from the dynamic ones built below.
                        list.Add(new AdvancedFieldQueryInfo()
                        {
                            DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"])),
                            DisplayName = dr["TagObjectValue"].ToString(),    //显示名称
                            TagObjectName = dr["TagObjectName"].ToString(),   //对象名称
                            FieldName = dr["CoTableField"].ToString(),        //存储字段
                            IsSyaData = Convert.ToBoolean(dr["isSysData"]),   //系统字段
                            IsDynamic = false,                                //是否动态字段
                            FormID = string.IsNullOrWhiteSpace(dr["FormID"].ToString()) == true ? 0 : Convert.ToInt32(dr["FormID"]),   //属于哪个表单
                            RowID = string.IsNullOrWhiteSpace(dr["RowID"].ToString()) == true ? 0 : Convert.ToInt32(dr["RowID"]),      //属于哪一行
                            TemplateID = string.IsNullOrWhiteSpace(dr["TemplateID"].ToString()) == true ? 0 : Convert.ToInt32(dr["TemplateID"])      //属于哪一个模版
                        });
                    }
                }


                //单位表单动态字段
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    // The same separator filter and mapping as for the form fields. The rows in
                    // this table differ only in being flagged as dynamic.
                    if (Convert.ToInt32(dr["ShowType"]) != (int)FormFieldShowType.Separator)
                    {
                        list.Add(new AdvancedFieldQueryInfo()
                        {
                            DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"])),
                            DisplayName = dr["TagObjectValue"].ToString(),    //显示名称
                            TagObjectName = dr["TagObjectName"].ToString(),   //对象名称
                            FieldName = dr["CoTableField"].ToString(),        //存储字段
                            IsSyaData = Convert.ToBoolean(dr["isSysData"]),   //系统字段
                            IsDynamic = true,                                //是否动态字段
                            FormID = string.IsNullOrWhiteSpace(dr["FormID"].ToString()) == true ? 0 : Convert.ToInt32(dr["FormID"]),   //属于哪个表单
                            RowID = string.IsNullOrWhiteSpace(dr["RowID"].ToString()) == true ? 0 : Convert.ToInt32(dr["RowID"]),      //属于哪一行
                            TemplateID = string.IsNullOrWhiteSpace(dr["TemplateID"].ToString()) == true ? 0 : Convert.ToInt32(dr["TemplateID"])      //属于哪一个模版
                        });
                    }
                }

                // The list order is: system rows, the creator entry, non-separator form fields,
                // then non-separator dynamic fields. For example, 3 system rows, 2 form rows (one
                // a separator) and 1 dynamic row give 3 + 1 + 1 + 1 = 6 entries.
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 还原[根据ID]
        /// <summary>
        /// 还原单位
        /// </summary>
        /// <param name="typeId"></param>
        public void RestoreInterunit(string typeId)
        {
            // The id string goes straight to the DAL. There is no blank check, splitting, logging
            // or full-text index update here, unlike RemoveInterunit.
            DAL.RestoreInterunit(typeId);
        }
        #endregion

        #region 删除单位[删除回收站的]
        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="typeId">Id集合字符串</param>
        public void RemoveInterunit(string typeId)
        {
            //删除单位
            if (!string.IsNullOrWhiteSpace(typeId))
            {
                // The ids are split on commas and each part is used as is, without trimming. A
                // trailing comma therefore yields an empty id, which is still looked up.
                string[] typeIdArray = typeId.Split(',');
                // Each id runs through all steps before the next one starts. There is no try/catch
                // in this method, so a failure stops the loop: the ids before it are already
                // processed and the ids after it are untouched.
                for (int i = 0; i < typeIdArray.Length; i++)
                {
                    // The style is read before anything is deleted because the record has to still
                    // exist for the log description. If the id matches no record, the lookup fails
                    // before any step runs for that id.
                    string styleTypeId = DAL.SelectInterunitInfo(typeIdArray[i])["style"].ToString();

                    // The log entry is written before the attachments and the row are deleted. If
                    // a later step fails, the log still records the deletion for this id.
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Delete,
                              CrmBizObjectType.Interunit,
                              GetLogDescriptionByDel(typeIdArray[i], styleTypeId));
                    //删除单位附件
                    AnnexManager annexMgr = new AnnexManager(this.CurrentUserInfo);
                    // 删除单位对应的全部附件
                    annexMgr.DelAll(CrmBizObjectType.Interunit, typeIdArray[i]);

                    //执行删除
                    this.DAL.Delete(InterunitDelFlagType.Delete_ABS, new List<string>() { typeIdArray[i] }, "");

                    // Index removal comes last, after the row delete, and a new FullIndexManager
                    // is created for each id in the loop.
                    FullIndexManager FullIndexManager = new FullIndexManager(base.CurrentUserInfo);
                    FullIndexManager.Remove(CrmBizObjectType.Interunit, typeIdArray[i]);
                }
            }
        }
        #endregion

        #region 清空单位回收站
        /// <summary>
        /// 清空单位回收站
        /// </summary>
        public void ClearRecover()
        {
            // The DAL fills removeIds with the ids it cleared. Only those ids drive index cleanup.
            // This method writes no log entries and does not remove attachments, unlike
            // RemoveInterunit.
            List<string> removeIds;
            DAL.ClearRecover(out removeIds);
            if (removeIds != null && removeIds.Count > 0)
            {
                // 删除全文搜索索引
                FullIndexManager FullIndexManager = new FullIndexManager(base.CurrentUserInfo);
                // The list overload removes every cleared id's index entry in one call. It is
                // skipped when the DAL reports null or no ids.
                FullIndexManager.Remove(CrmBizObjectType.Interunit, removeIds);
            }
        }
        #endregion

        #region 审核[单位]
        /// <summary>
        /// 审核单位
        /// </summary>
        /// <param name="typeIds"></param>
        /// <param name="Audit"></param>
        public void AuditInterunit(List<string> typeIds, CustomerAuditStatus Audit)
        {
            // The id list and the target status go to the DAL unchanged, with no null or empty
            // check at this level.
            this.DAL.AuditInterunit(typeIds, Audit);
        }
        #endregion

        #region 是不是需要审核
        /// <summary>
        /// 是否需要审核
        /// </summary>
        /// <param name="styleTypeid"></param>
        public bool NeedAudit(string styleTypeid)
        {
            // The answer comes entirely from the DAL for the given style type id; nothing is
            // cached here.
            return DAL.NeedAudit(styleTypeid);
        }
        #endregion

        #region 新建-初始化信息
        /// <summary>
        /// 初始化单位信息
        /// </summary>
        /// <param name="newInfo"></param>
        private void InitInterunitInfo(InterunitInfo newInfo)
        {
            //单元-部门
            newInfo.Department =
                string.IsNullOrWhiteSpace(newInfo.Department) == true ?
                this.CurrentUserInfo.DepartmentTypeId :
                newInfo.Department;
            // The record is mutated in place before it is saved. The main Department above falls
            // back to the current user's department when blank. Department1-4 only fall back to an
            // empty string, so they never inherit the user's department.
            newInfo.Department1 =
                string.IsNullOrWhiteSpace(newInfo.Department1) == true ?
                string.Empty : newInfo.Department1;
            newInfo.Department2 =
                string.IsNullOrWhiteSpace(newInfo.Department2) == true ?
                string.Empty : newInfo.Department2;
            newInfo.Department3 =
                string.IsNullOrWhiteSpace(newInfo.Department3) == true ?
                string.Empty : newInfo.Department3;
            newInfo.Department4 =
                string.IsNullOrWhiteSpace(newInfo.Department4) == true ?
                string.Empty : newInfo.Department4;
            //单元-部门公开范围
            newInfo.DepartmentRange = 0;
            // All visibility ranges are forced to 0, so any range the caller set on a new record
            // is overwritten.
            newInfo.Department1Range = 0;
            newInfo.Department2Range = 0;
            newInfo.Department3Range = 0;
            newInfo.Department4Range = 0;
            //拓展
            newInfo.Dbl1 = 0;
            // Dbl1-Dbl4 are likewise reset to 0 whatever the input was.
            newInfo.Dbl2 = 0;
            newInfo.Dbl3 = 0;
            newInfo.Dbl4 = 0;
            //分类
            newInfo.Classification1 = newInfo.Classification1 == null ? new int?(0) : newInfo.Classification1;
            // Null classifications become 0 and any existing value is kept, so a new record always
            // has a non-null value in each of Classification1-5.
            newInfo.Classification2 = newInfo.Classification2 == null ? new int?(0) : newInfo.Classification2;
            newInfo.Classification3 = newInfo.Classification3 == null ? new int?(0) : newInfo.Classification3;
            newInfo.Classification4 = newInfo.Classification4 == null ? new int?(0) : newInfo.Classification4;
            newInfo.Classification5 = newInfo.Classification5 == null ? new int?(0) : newInfo.Classification5;

            //描述
            newInfo.Description = string.IsNullOrEmpty(newInfo.Description) ? string.Empty : newInfo.Description;
            // Description uses IsNullOrEmpty, so a whitespace-only description is kept as is. This
            // note uses IsNullOrWhiteSpace, so "  " becomes an empty string.
            newInfo.Classification4Name_DESCRIPTION =
                !string.IsNullOrWhiteSpace(newInfo.Classification4Name_DESCRIPTION) ?
                newInfo.Classification4Name_DESCRIPTION :
                string.Empty;


            //单元-保存单元的扩展字段[1-35]
            newInfo.Field1 = string.IsNullOrWhiteSpace(newInfo.Field1) == true ? string.Empty : newInfo.Field1;
            // Field1-Field35 are normalized the same way: null, empty or whitespace-only values
            // such as "   " become string.Empty, and other text is left untouched.
            newInfo.Field2 = string.IsNullOrWhiteSpace(newInfo.Field2) == true ? string.Empty : newInfo.Field2;
            newInfo.Field3 = string.IsNullOrWhiteSpace(newInfo.Field3) == true ? string.Empty : newInfo.Field3;
            newInfo.Field4 = string.IsNullOrWhiteSpace(newInfo.Field4) == true ? string.Empty : newInfo.Field4;
            newInfo.Field5 = string.IsNullOrWhiteSpace(newInfo.Field5) == true ? string.Empty : newInfo.Field5;
            newInfo.Field6 = string.IsNullOrWhiteSpace(newInfo.Field6) == true ? string.Empty : newInfo.Field6;
            newInfo.Field7 = string.IsNullOrWhiteSpace(newInfo.Field7) == true ? string.Empty : newInfo.Field7;
            newInfo.Field8 = string.IsNullOrWhiteSpace(newInfo.Field8) == true ? string.Empty : newInfo.Field8;
            newInfo.Field9 = string.IsNullOrWhiteSpace(newInfo.Field9) == true ? string.Empty : newInfo.Field9;
            newInfo.Field10 = string.IsNullOrWhiteSpace(newInfo.Field10) == true ? string.Empty : newInfo.Field10;
            newInfo.Field11 = string.IsNullOrWhiteSpace(newInfo.Field11) == true ? string.Empty : newInfo.Field11;
            newInfo.Field12 = string.IsNullOrWhiteSpace(newInfo.Field12) == true ? string.Empty : newInfo.Field12;
            newInfo.Field13 = string.IsNullOrWhiteSpace(newInfo.Field13) == true ? string.Empty : newInfo.Field13;
            newInfo.Field14 = string.IsNullOrWhiteSpace(newInfo.Field14) == true ? string.Empty : newInfo.Field14;
            newInfo.Field15 = string.IsNullOrWhiteSpace(newInfo.Field15) == true ? string.Empty : newInfo.Field15;
            newInfo.Field16 = string.IsNullOrWhiteSpace(newInfo.Field16) == true ? string.Empty : newInfo.Field16;
            newInfo.Field17 = string.IsNullOrWhiteSpace(newInfo.Field17) == true ? string.Empty : newInfo.Field17;
            newInfo.Field18 = string.IsNullOrWhiteSpace(newInfo.Field18) == true ? string.Empty : newInfo.Field18;
            newInfo.Field19 = string.IsNullOrWhiteSpace(newInfo.Field19) == true ? string.Empty : newInfo.Field19;
            newInfo.Field20 = string.IsNullOrWhiteSpace(newInfo.Field20) == true ? string.Empty : newInfo.Field20;
            newInfo.Field21 = string.IsNullOrWhiteSpace(newInfo.Field21) == true ? string.Empty : newInfo.Field21;
            newInfo.Field22 = string.IsNullOrWhiteSpace(newInfo.Field22) == true ? string.Empty : newInfo.Field22;
            newInfo.Field23 = string.IsNullOrWhiteSpace(newInfo.Field23) == true ? string.Empty : newInfo.Field23;
            newInfo.Field24 = string.IsNullOrWhiteSpace(newInfo.Field24) == true ? string.Empty : newInfo.Field24;
            newInfo.Field25 = string.IsNullOrWhiteSpace(newInfo.Field25) == true ? string.Empty : newInfo.Field25;
            newInfo.Field26 = string.IsNullOrWhiteSpace(newInfo.Field26) == true ? string.Empty : newInfo.Field26;
            newInfo.Field27 = string.IsNullOrWhiteSpace(newInfo.Field27) == true ? string.Empty : newInfo.Field27;
            newInfo.Field28 = string.IsNullOrWhiteSpace(newInfo.Field28) == true ? string.Empty : newInfo.Field28;
            newInfo.Field29 = string.IsNullOrWhiteSpace(newInfo.Field29) == true ? string.Empty : newInfo.Field29;
            newInfo.Field30 = string.IsNullOrWhiteSpace(newInfo.Field30) == true ? string.Empty : newInfo.Field30;
            newInfo.Field31 = string.IsNullOrWhiteSpace(newInfo.Field31) == true ? string.Empty : newInfo.Field31;
            newInfo.Field32 = string.IsNullOrWhiteSpace(newInfo.Field32) == true ? string.Empty : newInfo.Field32;
            newInfo.Field33 = string.IsNullOrWhiteSpace(newInfo.Field33) == true ? string.Empty : newInfo.Field33;
            newInfo.Field34 = string.IsNullOrWhiteSpace(newInfo.Field34) == true ? string.Empty : newInfo.Field34;
            newInfo.Field35 = string.IsNullOrWhiteSpace(newInfo.Field35) == true ? string.Empty : newInfo.Field35;
        }
        #endregion

        #region	 验证数据
        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="model">对象数据</param>
        /// <param name="onlyValidate">false表示只进行唯一性验证，true表示只进行对应字段的验证</param>
        /// <param name="validateField">字段名，当onlyValidate为true时，字段名不能为null或为""</param>
        /// <returns></returns>
        private InterunitValidateResult GetValidateInfo(InterunitInfo model, bool onlyValidate, string validateField = null)
        {
            // The onlyValidate flag and the field name are passed to the DAL unchanged; this
            // method only sorts the returned rows into the result.
            try
            {
                InterunitValidateResult Result = new InterunitValidateResult();
                // Each row describes one conflict, and its CheckType column names the attribute
                // that matched.
                DataTable dt = DAL.SelectInterunitValidateInfo(model, onlyValidate, validateField);

                foreach (DataRow dr in dt.Rows)
                {
                    // CheckType is lowercased before matching, so "Name" and "NAME" both land in
                    // the name bucket. A DBNull becomes "" and, like any unlisted type, is
                    // silently ignored.
                    string key = dr["CheckType"].ToString().ToLower();
                    switch (key)
                    {
                        case "name":
                            // Several rows with the same CheckType accumulate in the same list,
                            // one InterunitEqualInfo per conflicting row.
                            Result.NameEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "namepy":
                            Result.NamePyEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field1":
                            Result.Field1Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field2":
                            Result.Field2Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field3":
                            Result.Field3Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field4":
                            Result.Field4Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field5":
                            Result.Field5Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field6":
                            Result.Field6Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "email":
                            Result.EmailEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "fax":
                            Result.FaxEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "telephone":
                            Result.TelephoneEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "mobilephone":
                            Result.MobilePhoneEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "interunitqqnum":
                            Result.QQEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "interunitmobilephone":
                            Result.InterunitMobilePhoneEauals.Add(new InterunitEqualInfo(dr));
                            break;
                    }
                }
                // When the table has no rows, the freshly constructed result is returned with
                // nothing added to it.
                return Result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 共享单位
        /// <summary>
        /// 共享单位
        /// </summary>
        /// <param name="shareInfo">共享界面数据</param>
        public void ShareInterunit(InterunitShareInfo shareInfo)
        {
            try
            {
                // Blank ids and CoObject are normalized to an empty string on the caller's own
                // object, so the caller sees these changes after the call.
                shareInfo.InterunitTypeID = string.IsNullOrWhiteSpace(shareInfo.InterunitTypeID) ? string.Empty : shareInfo.InterunitTypeID;
                shareInfo.PersonalTypeID = string.IsNullOrWhiteSpace(shareInfo.PersonalTypeID) ? string.Empty : shareInfo.PersonalTypeID;
                shareInfo.GroupTypeID = string.IsNullOrWhiteSpace(shareInfo.GroupTypeID) ? string.Empty : shareInfo.GroupTypeID;
                shareInfo.DepartmentTypeID = string.IsNullOrWhiteSpace(shareInfo.DepartmentTypeID) ? string.Empty : shareInfo.DepartmentTypeID;
                shareInfo.CoObject = string.IsNullOrWhiteSpace(shareInfo.CoObject) ? string.Empty : shareInfo.CoObject;
                // The current user's TypeID is passed alongside the share data as the user
                // performing the share.
                DAL.ShareInterunit(this.CurrentUserInfo.TypeID, shareInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取单位共享信息
        /// </summary>
        /// <returns></returns>
        public InterunitShareInfo GetInterunitShareInfo(string interunitTypeID)
        {
            try
            {
                // Only the first row of the reader is used; any further rows are never read.
                IDataReader dr = DAL.SelectShareInterunitInfo(interunitTypeID);

                //创建对象
                InterunitShareInfo shareInfo;

                // When a share row exists, its columns are mapped. Null start and end dates become
                // null, a null SharedCause becomes an empty string, and the other columns go
                // through ToString, so NULL values become empty strings.
                if (dr.Read())
                {
                    shareInfo = new InterunitShareInfo
                    {
                        //开始日期，结束日期
                        ShareStartDate = dr["shareStart"] == DBNull.Value ? default(DateTime?) : Convert.ToDateTime(dr["shareStart"]),
                        ShareEndDate = dr["shareend"] == DBNull.Value ? default(DateTime?) : Convert.ToDateTime(dr["shareend"]),

                        //个人，群组，部门
                        CoObject = dr["shareobject"].ToString(),

                        //单位TypeID，单位名称
                        InterunitTypeID = dr["shareobjectTypeId"].ToString(),
                        InterunitName = dr["InterunitName"].ToString(),

                        //负责人姓名
                        SharePersonName = dr["shareName"].ToString(),

                        //负责人TypeID
                        PersonalTypeID = dr["creatorTypeId"].ToString(),

                        //共享原因
                        SharedCause = dr["SharedCause"] == DBNull.Value ? string.Empty : dr["SharedCause"].ToString()
                    };
                }
                else
                {
                    // With no existing share, the result holds only a default window from now to
                    // one month later. AddMonths clamps the day to the end of the month, so a
                    // share started on 31 January ends on 28 or 29 February.
                    shareInfo = new InterunitShareInfo()
                    {
                        ShareStartDate = DateTime.Now,
                        ShareEndDate = DateTime.Now.AddMonths(1)
                    };
                }

                // The reader is closed and disposed once the object has been built, before it is
                // returned.
                dr.Close();
                dr.Dispose();

                return shareInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 单位协作止
        /// </summary>
        /// <param name="interunitIds"></param>
        public void ShareInterunitRemove(string interunitIds)
        {
            try
            {
                // A blank id string does nothing; otherwise the whole string is passed to the DAL
                // as is.
                if (!string.IsNullOrWhiteSpace(interunitIds))
                {
                    DAL.DeleteShareInterunit(interunitIds);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 是否被协作
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public bool IsShare(string TypeId)
        {
            // This uses the same query as GetInterunitShareInfo. The result is true when at least
            // one share row exists, and the using block disposes the reader after the single Read
            // call.
            using (IDataReader dr = DAL.SelectShareInterunitInfo(TypeId))
            {
                return dr.Read();
            }
        }
        #endregion
    }
}
