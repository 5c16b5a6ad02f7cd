/*
 * Returns the contacts linked to one trading unit, chosen by typeId in the command JSON, together
 * with the mobile form settings for the contact fields. Excute runs a stored procedure for the
 * contact rows tied to that unit. It converts the template settings for the ten listed contact
 * tags into the mobile model. It then checks the rights on each row and blanks the mobile phone
 * where the user may not see it. Success and failure both come back as a FetchResult, and on
 * success its Entities holds a single MoreLinkManInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Mobile.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using LinkManInfo = ZalvoLio.Mobile.Model.LinkManInfo;

namespace ZalvoLio.Mobile.Bll
{
    public class GetInterunitLinkMan : BllBase
    {
        /// <summary>
        /// Any exception is caught at the end and returned as a failed result carrying the
        /// exception message, including a missing typeId key or JSON that cannot be deserialized.
        /// </summary>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                // A typeId key that is absent throws KeyNotFoundException, which the catch turns
                // into a failed result. A value that is not a string becomes null here and is
                // rejected by the blank check below.
                string typeId = (cmd.Parameters as IDictionary<string, object>)["typeId"] as string;

                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult { IsSuccess = false, Msg = "请选择要查看联系人的客户。" };
                }
                RightManager rm = new RightManager(this.CurrentUser);
                int opRight = 0;
                string creatorTypeID = "";
                // opRight and creatorTypeID are shared across the loop and overwritten by each
                // row's rights lookup.
                CmdWrapper linkManCmd = CmdHelper.CommandProc<LinkManInfo>();
                // Asks for trading-unit-to-contact links visible to the current employee, with
                // rights checking switched on. Page 1 with a page size of 1,000,000 returns the
                // whole set in one call.
                linkManCmd.Text = "spCRM_CoObjectListTop_2";
                linkManCmd.Parameters = new List<DbParam>
                {
                    CmdHelper.CreateParam("@chvObjectA",CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Interunit),DataType.String,ParamDirection.Input),
                    CmdHelper.CreateParam("@chvObjectATypeID",typeId,DataType.String,ParamDirection.Input),
                    CmdHelper.CreateParam("@chvObjectB",CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Contact),DataType.String,ParamDirection.Input),
                    CmdHelper.CreateParam("@chvEmployeeTypeID",CurrentUser.TypeID,DataType.String,ParamDirection.Input),
                    CmdHelper.CreateParam("@intMaxRecorderCount",0,DataType.Int32,ParamDirection.Input),
                    CmdHelper.CreateParam("@pageIndex",1,DataType.Int32,ParamDirection.Input),
                    CmdHelper.CreateParam("@pageSize",1000000,DataType.Int32,ParamDirection.Input),
                    CmdHelper.CreateParam("@isCheckRight",true,DataType.Boolean,ParamDirection.Input)
            	};
                FetchResult fetchResult = DbContext.Execute(linkManCmd);
                MoreLinkManInfo mi = new MoreLinkManInfo();
                // A null result or zero rows goes to the else branch. The caller then still gets
                // success, with a MoreLinkManInfo whose UserList and Cdcsi are null rather than
                // empty lists.
                if (fetchResult != null && fetchResult.Entities.Count > 0)
                {
                    mi.UserList = new List<LinkManInfo>();
                    TemplateFieldManager tfm = new TemplateFieldManager(this.CurrentUser);
                    FieldTemplateFilterBase query = new FieldTemplateFilterBase();
                    query.CobjectType = CrmBizObjectType.Contact;
                    query.TemplateId = 1;
                    // The field settings are fetched once for template 1, not once per row. Every
                    // contact in the list is therefore judged against the same field set.
                    List<ZalvoLio.Model.ConstDefineCustomSettingInfo> lstCdcsi = tfm.GetFieldsRange(query,
                        new List<string>() { "TAG_LINKMAN_NAME", "TAG_LINKMAN_SEX", "TAG_LINKMAN_JOB",
                            "TAG_LINKMAN_MOBILEPHONE", "TAG_LINKMAN_QQ", "TAG_LINKMAN_OFFICEEMAIL",
                            "TAG_LINKMAN_PERSONEMAIL","TAG_LINKMAN_CLASSIFICATION1","TAG_LINKMAN_OFFICEPHONE",
                            "TAG_LINKMAN_CALL"}, false);
                    List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo> lst = new List<ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo>();
                    foreach (ZalvoLio.Model.ConstDefineCustomSettingInfo cdcsi in lstCdcsi)
                    {
                        // Copies each setting into the mobile model. A null IfStartUse becomes
                        // false, a null Id becomes an empty string, and the Flag and ShowType
                        // enums are sent as ints.
                        lst.Add(new ZalvoLio.Mobile.Model.ConstDefineCustomSettingInfo
                        {
                            SortOrder = cdcsi.SortOrder,
                            IsSecrecy = cdcsi.IsSecrecy,
                            CoTempletID = cdcsi.CoTempletID,
                            IsSysData = cdcsi.IsSysData,
                            IsShowInAdd = cdcsi.IsShowInAdd,
                            IsAllowNull = cdcsi.IsAllowNull,
                            Flag = (int)cdcsi.Flag,
                            IsDefault = cdcsi.IsDefault,
                            IFStartUse = cdcsi.IfStartUse ?? false,
                            RowPosition = cdcsi.RowPosition,
                            ShowType = (int)cdcsi.ShowType,
                            DefaultValueArray = cdcsi.DefaultValueArray,
                            Id = cdcsi.Id == null ? String.Empty : cdcsi.Id.ToString(),
                            IsDetail = cdcsi.IsDetail,
                            Digital = cdcsi.Digital,
                            StyleClass = cdcsi.StyleClass,
                            ClickFunction = cdcsi.ClickFunction,
                            ValueChangeFunc = cdcsi.ValueChangeFunc,
                            FormID = cdcsi.FormID,
                            TagObjectName = cdcsi.TagObjectName,
                            TagObjectValue = cdcsi.TagObjectValue,
                            CoObject = cdcsi.CoObject,
                            OldTagObjectName = cdcsi.OldTagObjectName,
                            CoTableField = cdcsi.CoTableField,
                            IsShow = cdcsi.IsShow,
                            CanEdit = cdcsi.CanEdit,
                            TablePrefix = cdcsi.TablePrefix,
                            IsDynamic = cdcsi.IsDynamic
                        });
                    }
                    mi.Cdcsi = lst;
                    // Only the mobile phone tag is picked out here, and the loop looks at its
                    // first match alone.
                    List<ZalvoLio.Model.ConstDefineCustomSettingInfo> lstSecrecyField = lstCdcsi.FindAll(
                            indexItem => indexItem.TagObjectName == "TAG_LINKMAN_MOBILEPHONE");
                    foreach (LinkManInfo li in fetchResult.Entities)
                    {
                        // Each contact gets its own rights lookup, which overwrites the shared
                        // opRight and creatorTypeID before the test on the next line reads them.
                        rm.GetSingleRecordRight(CrmBizObjectType.Contact, RightModuleOpType.View, RightModuleViewType.All, li.TypeId, out opRight, out creatorTypeID);
                        // A user without the SeeSecrecy bit who did not create the contact goes
                        // into the secrecy check. Having the bit, or being the creator, skips the
                        // check and keeps the phone.
                        if ((opRight & (int)OperationRightType.SeeSecrecy) != (int)OperationRightType.SeeSecrecy && creatorTypeID != CurrentUser.TypeID)
                        {
                            // Because && binds before ||, the phone is blanked when the mobile
                            // phone field is marked secret (IsSecrecy 1) or when it is not among
                            // the fetched fields at all. IsSecrecy 0 or null keeps the number.
                            if ((lstSecrecyField != null && lstSecrecyField.Count > 0 && lstSecrecyField[0].IsSecrecy != null && lstSecrecyField[0].IsSecrecy.Value == 1)
                                || (lstSecrecyField == null || lstSecrecyField.Count == 0)) li.MobilePhone = "";
                        }
                        // Rows are added in the order the procedure returned them, whether or not
                        // their phone was blanked.
                        mi.UserList.Add(li);
                    }
                }
                else
                {
                    mi.UserList = null;
                    mi.Cdcsi = null;
                }
                return new FetchResult { IsSuccess = true, Entities = new List<object> { mi } };
            }
            catch (Exception ex)
            {
                return new FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
