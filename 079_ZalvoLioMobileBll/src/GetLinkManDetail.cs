/*
 * Returns one contact's detail for the mobile client. It reads the contact id from the command and
 * loads that contact's row joined with its company, department, classification, creator and editor
 * names. It then asks the rights manager whether the caller may see confidential values. When a
 * row is found, it also loads the display settings of a fixed set of contact template fields and
 * copies them into the mobile setting model. If the caller lacks the right, it nulls the
 * properties behind every confidential field before returning. Failures, including exceptions,
 * come back as an unsuccessful FetchResult with a message rather than as a thrown error.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using Newtonsoft.Json;
using LinkManInfo = ZalvoLio.Mobile.Model.LinkManInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取联系人详细
    /// </summary>
    public class GetLinkManDetail : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson">参数</param>
        /// <returns>结果</returns>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                // A parse or lookup exception here falls to the catch at the end, so a malformed
                // command yields IsSuccess false with the exception message.
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // The "as" cast turns a non-string value into null, which the whitespace check
                // then rejects the same way as a missing id.
                var typeId = cmd.Parameters["typeId"] as string;
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "请选择要查看的联系人。"
                    };
                }
                var moreLinkManInfo = new MoreLinkManInfo();
                // The command is plain SQL text mapped onto LinkManInfo rows; the id is bound as
                // the @TypeID parameter rather than spliced into the text.
                var cc = CmdHelper.CommandText<LinkManInfo>();
                cc.Parameters = new List<DbParam>()
                {
                    CmdHelper.CreateParam("@TypeID",typeId)
                };
                // Joined columns that share names with CRM_LinkMan columns are aliased
                // (Interunit…, DepartmentName, CreatorName, EditorName) so they map to their own
                // LinkManInfo properties instead of colliding with a.*; the left joins keep the
                // contact even when a related row is absent.
                cc.Text = @"SELECT a.*,b.[CreatorTypeID] AS [InterunitCreatorTypeID],b.[CreateDate] AS [InterunitCreateDate],
                                    b.[Department] AS [InterunitDepartment],b.[Department1] AS [InterunitDepartment1],b.[Department2] AS [InterunitDepartment2],
                                    b.[DepartmentRange] AS [InterunitDepartmentRange],b.[Department1Range] AS [InterunitDepartment1Range],
                                    b.[Department2Range] AS [InterunitDepartment2Range],b.Name AS InterunitName,
                                    c.[Name] AS [DepartmentName],c.[TypeID] AS [DepartmentTypeID],
                                    d.[Name] AS Classification1Name,
                                    emp.Name as CreatorName,a.EditorTypeId,ed.Name as EditorName
                                    FROM [CRM_LinkMan] AS a
							        LEFT JOIN [CRM_Interunit] AS b ON a.[InterunitTypeID] = b.[TypeID]
							        LEFT JOIN [CRM_LinkManDepartment] AS c ON a.[DepartmentTypeID] = c.[TypeID] AND a.[InterunitTypeID] = c.[InterunitTypeID]
                                    LEFT JOIN CRM_LinkManClassification1 AS d ON a.Classification1 = d.ID
                                    LEFT JOIN CRM_Employee as emp ON a.CreatorTypeID=emp.TypeID
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
							        WHERE a.[TypeID]=@TypeID";
                var dataResult = DbContext.Execute(cc);
                #region 权限处理 有查看权限或者是自己创建的

                // The right is computed before checking whether any row came back, so IsSecrecy is
                // set on the result in both cases.
                var rightManager = new RightManager(CurrentUser);
                int opRight = 0;
                string creatorTypeId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.LinkMan,
                    RightModuleOpType.View,
                    RightModuleViewType.Core,
                    typeId,
                    out opRight,
                    out creatorTypeId);
                // Visibility is a bitwise test: the SeeSecrecy bit must be set in opRight,
                // whatever other bits it holds; failing that, the caller still sees confidential
                // values if the record's creator id equals their own id.
                bool isShow = (opRight & (int)OperationRightType.SeeSecrecy) == (int)OperationRightType.SeeSecrecy || creatorTypeId == CurrentUser.TypeID;
                #region 结果处理
                if (dataResult != null && dataResult.Entities.Count > 0)
                {
                    moreLinkManInfo.UserList = new List<LinkManInfo>();
                    // The foreach cast assumes every entity is a LinkManInfo; any other type
                    // throws InvalidCastException, which the catch turns into a failure.
                    foreach (LinkManInfo linkManInfo in dataResult.Entities)
                    {
                        moreLinkManInfo.UserList.Add(linkManInfo);
                    }
                    var templateFieldManager = new TemplateFieldManager(CurrentUser);
                    var filter = new FieldTemplateFilterBase()
                    {
                        CobjectType = CrmBizObjectType.LinkMan,
                        TemplateId = 1,
                    };
                    // Only these ten tags are requested, so the client gets settings for, and
                    // blanking is applied to, only these fields.
                    var list = templateFieldManager.GetFieldsRange(filter, new List<string>()
                    {
                        "TAG_LINKMAN_NAME",   //姓名
                        "TAG_LINKMAN_SEX",    //性别
                        "TAG_LINKMAN_JOB",    //职务
                        "TAG_LINKMAN_MOBILEPHONE", //手机
                        "TAG_LINKMAN_QQ",       //QQ
                        "TAG_LINKMAN_OFFICEEMAIL",  //业务邮箱 
                        "TAG_LINKMAN_PERSONEMAIL",  //个人邮箱
                        "TAG_LINKMAN_CLASSIFICATION1",  //联系人分类
                        "TAG_LINKMAN_OFFICEPHONE",      //办公电话
                        "TAG_LINKMAN_CALL"              //称呼
                    }, false);
                    var cs = new List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo>();
                    foreach (var constDefineCustomSettingInfo in list)
                    {
                        // Field-for-field copy into the mobile model: Flag and ShowType go out as
                        // ints, a null Id becomes an empty string, and IFStartUse is false unless
                        // the source is exactly true.
                        cs.Add(new ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo()
                        {
                            SortOrder = constDefineCustomSettingInfo.SortOrder,
                            IsSecrecy = constDefineCustomSettingInfo.IsSecrecy,
                            CoTempletID = constDefineCustomSettingInfo.CoTempletID,
                            IsSysData = constDefineCustomSettingInfo.IsSysData,
                            IsShowInAdd = constDefineCustomSettingInfo.IsShowInAdd,
                            IsAllowNull = constDefineCustomSettingInfo.IsAllowNull,
                            Flag = (int)constDefineCustomSettingInfo.Flag,
                            IsDefault = constDefineCustomSettingInfo.IsDefault,
                            IFStartUse = constDefineCustomSettingInfo.IfStartUse == true,
                            RowPosition = constDefineCustomSettingInfo.RowPosition,
                            TablePrefix = constDefineCustomSettingInfo.TablePrefix,
                            ShowType = (int)constDefineCustomSettingInfo.ShowType,
                            DefaultValueArray = constDefineCustomSettingInfo.DefaultValueArray,
                            Id = constDefineCustomSettingInfo.Id == null ? string.Empty : constDefineCustomSettingInfo.Id.Value.ToString(),
                            IsDetail = constDefineCustomSettingInfo.IsDetail,
                            Digital = constDefineCustomSettingInfo.Digital,
                            StyleClass = constDefineCustomSettingInfo.StyleClass,
                            ClickFunction = constDefineCustomSettingInfo.ClickFunction,
                            ValueChangeFunc = constDefineCustomSettingInfo.ValueChangeFunc,
                            FormID = constDefineCustomSettingInfo.FormID,
                            TagObjectName = constDefineCustomSettingInfo.TagObjectName,
                            TagObjectValue = constDefineCustomSettingInfo.TagObjectValue,
                            CoObject = constDefineCustomSettingInfo.CoObject,
                            OldTagObjectName = constDefineCustomSettingInfo.OldTagObjectName,
                            CoTableField = constDefineCustomSettingInfo.CoTableField,
                            IsShow = constDefineCustomSettingInfo.IsShow,
                            CanEdit = constDefineCustomSettingInfo.CanEdit,
                            IsDynamic = constDefineCustomSettingInfo.IsDynamic
                        });
                    }
                    moreLinkManInfo.Cdcsi = cs;
                    // Without the right, the fields marked confidential are blanked here, not
                    // left for the client to hide.
                    if (!isShow)
                    {
                        // The map is keyed by field tag; each entry's Key and Value are two
                        // LinkManInfo property names, and both are set to null for a confidential
                        // field.
                        var map = MapHelper.getLinkmanField();
                        foreach (var field in list)
                        {
                            // A field is blanked only when IsSecrecy equals 1 and its tag has a
                            // map entry; confidential tags missing from the map pass through
                            // unchanged.
                            if (field.IsSecrecy == 1 && map.ContainsKey(field.TagObjectName))
                            {
                                foreach (LinkManInfo linkManInfo in moreLinkManInfo.UserList)
                                {
                                    // GetProperty returns null for a name LinkManInfo lacks, so
                                    // such a name in the map makes SetValue throw and the whole
                                    // request fails through the catch.
                                    typeof(LinkManInfo).GetProperty(map[field.TagObjectName].Key).SetValue(linkManInfo, null, null);
                                    typeof(LinkManInfo).GetProperty(map[field.TagObjectName].Value).SetValue(linkManInfo, null, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no matching row the result is still successful but carries null lists,
                    // letting the client tell "not found" apart from an error.
                    moreLinkManInfo.UserList = null;
                    moreLinkManInfo.Cdcsi = null;
                }
                #endregion
                // IsSecrecy carries isShow: true means confidential values were left in place,
                // false means they were blanked.
                moreLinkManInfo.IsSecrecy = isShow;
                #endregion
                return new FetchResult()
                {
                    IsSuccess = true,
                    Entities = new List<object>()
                    {
                        moreLinkManInfo
                    }
                };
            }
            catch (Exception ex)
            {
                var fetchResult = new FetchResult
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
                return fetchResult;
            }
        }
    }
}
