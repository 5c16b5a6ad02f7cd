/*
 * Builds the form setup a mobile client needs to add a process note to an existing sales task. The
 * task ID is read from the command parameters under the key "SalesTypeID", and the code then loads
 * the task and its current level. It returns a single CrmBizObjectConfigInfo that holds a
 * pre-filled master entity and three drop-down field definitions: level, state and schedule type.
 * ConfigData carries an "EnableSchedule" flag of "1" or "0", depending on whether the activity
 * module is valid for the current user. The level drop-down lists the level objects themselves,
 * each filled with the employees who audit or sign at that level.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Bll
{
    public class GetProcessNoteConfig : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // The value is cast with `as`, so a parameter that is present but not a string gives
            // null rather than an exception.
            string salesTaskID = ((IDictionary<string, object>)JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters)["SalesTypeID"] as string;
            SalesTaskInfo sti = new SalesTaskManager(this.CurrentUser).GetSalesTaskDetail(salesTaskID);

            SaleTaskLevelManager salesStatusBLL = new SaleTaskLevelManager(this.CurrentUser);
            // statusInfo is used only to set CheckAndSign on the master entity below.
            // StatusID.Value throws InvalidOperationException if the task has no status.
            SaleTaskLevelInfo statusInfo = salesStatusBLL.GetSalesStatusInfo(sti.StatusID.Value, sti.Style);



            CrmBizObjectConfigInfo<SalesTaskProcessNoteInfoMobile> result = new CrmBizObjectConfigInfo<SalesTaskProcessNoteInfoMobile>();
            // ConfigData is a List<object> of key/value pairs, so more flags can be added in the
            // same form.
            result.ConfigData = new List<object>();
            ((List<object>)result.ConfigData).Add(new KeyValuePair<string, string>("EnableSchedule", ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Activity, this.CurrentUser.TypeID) ? "1" : "0"));

            // The defaults are no scheduling and an all-day entry dated today, with the task's
            // current level preselected. SaleTaskState becomes an empty string when
            // Classification1 is null. CheckAndSign is true only when the level explicitly sets it
            // to true.
            SalesTaskProcessNoteInfoMobile master = new SalesTaskProcessNoteInfoMobile
            {
                SaleTaskID = salesTaskID,
                SaleTaskLevel = sti.StatusID.Value,
                ToSchedule = false,
                AllDay = true,
                AllDayDate = DateTime.Today.ToCommonFormat(),
                SaleTaskState = sti.Classification1.HasValue ? sti.Classification1.Value.ToString() : "",
                CheckAndSign = statusInfo.CheckAndSign.HasValue && statusInfo.CheckAndSign.Value
            };
            result.MasterFields = new CrmBizObjectFieldsInfo<SalesTaskProcessNoteInfoMobile> { Entity = master };


            List<ConstDefineCustomSettingInfoMobile> cfields = new List<ConstDefineCustomSettingInfoMobile>();

            ConstDefineCustomSettingInfoMobile statusField = new ConstDefineCustomSettingInfoMobile
            {
                CanEdit = 1,
                ShowType = FormFieldShowType.DropDownList,
                IsDynamic = false,
                TagObjectName = "SaleTaskLevel",
                EntityPropertyName = "SaleTaskLevel",
                EntityDisplayPropertyName = "SaleTaskLevel"
            };
            // This is a second SaleTaskLevelManager instance, but it reads levels for the same
            // task style as salesStatusBLL.
            List<SaleTaskLevelInfo> saletasklevellist = new SaleTaskLevelManager(this.CurrentUser).GetSaleTaskLevelList(sti.Style, false);
            if (saletasklevellist != null && saletasklevellist.Count > 0)
            {
                saletasklevellist.ForEach(item =>
                {
                    
                    // Each row's Style column decides where the employee goes: Signatary rows go
                    // to Auditor and Receiver rows go to Signer. Rows with any other value are
                    // dropped.
                    DataTable dtCheckAndSign = salesStatusBLL.GetCheckAndSignEmployee(item.ID.Value, sti.Style);

                    if (dtCheckAndSign != null && dtCheckAndSign.Rows.Count > 0)
                    {
                        List<KeyValuePair<string, string>> lstAuditor = new List<KeyValuePair<string, string>>();
                        List<KeyValuePair<string, string>> lstSigner = new List<KeyValuePair<string, string>>();
                        foreach (DataRow rw in dtCheckAndSign.Rows)
                        {
                            FlowUseType flowType = (FlowUseType)Convert.ToInt32(rw["Style"]);
                            switch (flowType)
                            {
                                case FlowUseType.Signatary:
                                    lstAuditor.Add(new KeyValuePair<string, string>(rw["TypeID"].ToString(), rw["Name"].ToString()));
                                    break;
                                case FlowUseType.Receiver:
                                    lstSigner.Add(new KeyValuePair<string, string>(rw["TypeID"].ToString(), rw["Name"].ToString()));
                                    break;
                            }

                        }
                        // Auditor and Signer are set only when the table has rows. A level with no
                        // employees keeps whatever lists it already had.
                        item.Auditor = lstAuditor;
                        item.Signer = lstSigner;
                    }
                });
            }
            // The level objects themselves become the value range, so the client receives each
            // level's Auditor and Signer lists along with its ID.
            statusField.ValueRangeWithObject = saletasklevellist.ToList<object>();
            cfields.Add(statusField);

            var statesField = new ConstDefineCustomSettingInfoMobile
            {
                CanEdit = 1,
                ShowType = FormFieldShowType.DropDownList,
                IsDynamic = false,
                TagObjectName = "SaleTaskState",
                EntityPropertyName = "SaleTaskState",
                EntityDisplayPropertyName = "SaleTaskState"
            };
            // The state options come from the SaleTaskState enum list, matching SaleTaskState on
            // the master entity.
            statesField.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetEnumListWithKeyValue(EnumType.SaleTaskState, this.CurrentUser);
            cfields.Add(statesField);

            var scheduletypeField = new ConstDefineCustomSettingInfoMobile
            {
                CanEdit = 1,
                ShowType = FormFieldShowType.DropDownList,
                IsDynamic = false,
                TagObjectName = "ScheduleType",
                EntityPropertyName = "ScheduleType",
                EntityDisplayPropertyName = "ScheduleType"
            };
            // The ScheduleType options are taken from the FeelingStyle enum list.
            scheduletypeField.ValueRangeWithKeyValue = LorneDor.Bll.Utility.GetEnumListWithKeyValue(EnumType.FeelingStyle, this.CurrentUser);
            cfields.Add(scheduletypeField);
            result.MasterFields.FieldInfo = cfields;

            // The whole configuration is returned as the only entity in the result.
            return new FetchResult()
            {
                IsSuccess = true,
                Entities = new List<object> { result }
            };
        }
    }
}
