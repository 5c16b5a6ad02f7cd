/*
 * Builds, on each call, a fresh list of eight ConstDefineCustomSettingInfo field definitions that
 * describe an errand form: subject, travellers, owning department, start time, end time, duration,
 * and two mode selections. The definitions are entirely hard-coded, with no reads from the
 * database, request or session. Any caller in the partial controller can therefore use the result
 * without setup and without relying on call order. In every entry, FormID is 0, CoTempletID is 1,
 * Flag is System and CoObject is the enum name of CrmBizObjectType.Project.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business;
using ZalvoLio.Common.Web;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Web.Models;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Business.WeiXinManage;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using ZalvoLio.WeiXinWeb;


using ZalvoLio.Plugin.WorkAttendance;
namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController : CRMWeiXinAppBaseController
    {

        /// <summary>
        /// Returns a new list and new entries on every call, so a caller may change the items, for
        /// example hide a field or reorder it, without affecting later calls. Entries are listed in
        /// SortOrder order, from 1 to 8, with no gaps or duplicates. Any code that sorts by
        /// SortOrder will keep this sequence. A field added here needs the next free value, 9, to
        /// stay last.
        /// </summary>
        private List<ConstDefineCustomSettingInfo> GetWorkErrandFileds()
        {
            // Every entry sets IsAllowNull to 0 and sets IsShow, IsShowInAdd, CanEdit and
            // IsDefault to 1. CoTableField always equals TagObjectName, so a field's binding key
            // and its column name are the same string. IsSysData is 2 for the subject, both times
            // and the duration, and 1 for the travellers, the department and the two SelectText
            // fields. In the last two entries SortOrder is written at the end of the initializer.
            // Its position there has no effect, because object initializers assign properties by
            // name.
            return new List<ConstDefineCustomSettingInfo>()
            {
                 new ConstDefineCustomSettingInfo()
                {
                    // The integer properties in these entries are set from plain literals,
                    // so each property simply receives that constant. Digital is -1 in every
                    // entry, including the Decimal duration field. RowPosition and TablePrefix are
                    // null, and the text hooks (DefaultValueArray, StyleClass, ClickFunction,
                    // ValueChangeFunc) are empty strings rather than null, so code reading them
                    // sees empty text, not a missing value. ShowType is what differs between
                    // fields. Subject uses General. Travellers use SysMultiUserWithIcon, which
                    // allows several people. Department uses SysDeptChildLayer. Both times use
                    // SysDataTime, the duration uses Decimal, and the two mode fields use
                    // SelectText. GetValueFlag is FieldValueFlag.Null everywhere.
                    SortOrder = 1,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 2,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType = FormFieldShowType.General,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "Subject",
                    TagObjectValue = "主题",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "主题",
                    CoTableField = "Subject",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix =null,
                    IsDynamic=false
                },
                new ConstDefineCustomSettingInfo()
                {
                    SortOrder = 2,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 1,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType = FormFieldShowType.SysMultiUserWithIcon,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "WorkErrandUser",
                    TagObjectValue = "出差人",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "出差人",
                    CoTableField = "WorkErrandUser",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false
                },
                new ConstDefineCustomSettingInfo()
                {
                    SortOrder = 3,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 1,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType =FormFieldShowType.SysDeptChildLayer,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "Department",
                    TagObjectValue = "归属部门",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "归属部门",
                    CoTableField = "Department",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false
                },
                new ConstDefineCustomSettingInfo()
                {
                    SortOrder = 4,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 2,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType = FormFieldShowType.SysDataTime,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "WorkErrandStartTime",
                    TagObjectValue = "开始时间",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "结束时间",
                    CoTableField = "WorkErrandStartTime",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false
                },

                new ConstDefineCustomSettingInfo()
                {
                    SortOrder = 5,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 2,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType = FormFieldShowType.SysDataTime,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "WorkErrandEndTime",
                    TagObjectValue = "结束时间",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "结束时间",
                    CoTableField = "WorkErrandEndTime",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false
                },

                new ConstDefineCustomSettingInfo()
                {
                    SortOrder = 6,
                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 2,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType =   FormFieldShowType.Decimal,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "WorkErrandDay",
                    TagObjectValue = "出差时长（天）",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "出差时长（天）",
                    CoTableField = "WorkErrandDay",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false
                },
                       new ConstDefineCustomSettingInfo()
                {

                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 1,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType =  FormFieldShowType.SelectText,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "CheckType",
                    TagObjectValue = "审批方式",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "审批方式",
                    CoTableField = "CheckType",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false,
                    SortOrder=7
                },
                         new ConstDefineCustomSettingInfo()
                {

                    IsSecrecy = 0,
                    CoTempletID = 1,
                    IsSysData = 1,
                    IsShowInAdd = 1,
                    IsAllowNull = 0,
                    Flag = FormFieldFlagType.System,
                    IsDefault = 1,
                    IfStartUse = true,
                    RowPosition = null,
                    ShowType =  FormFieldShowType.SelectText,
                    DefaultValueArray = string.Empty,
                    IsDetail = 0,
                    Digital = -1,
                    StyleClass = string.Empty,
                    GetValueFlag = FieldValueFlag.Null,
                    ClickFunction = string.Empty,
                    ValueChangeFunc = String.Empty,
                    FormID = 0,
                    TagObjectName = "SignType",
                    TagObjectValue = "签收方式",
                    CoObject = CrmBizObjectType.Project.ToString(),
                    OldTagObjectName = "签收方式",
                    CoTableField = "SignType",
                    IsShow = 1,
                    CanEdit = 1,
                    TablePrefix=null,
                    IsDynamic=false,
                    SortOrder=8
                }
            };
        }




    }
}
