/*
 * Builds HTML, JavaScript and text fragments that views embed. These cover approval and sign-off
 * status paragraphs, employee names styled by state, task read and completion status, day and week
 * navigation links, validation and star-rating scripts, permission radio buttons and checkboxes,
 * file sizes, message link expansion, currency, and normalized rich text. The shared dictionary
 * CoObjectTABItemDict says which related-object tabs each business object type shows, and the two
 * BuildFixedCoObject methods read it. The permission builders call GetRightButtonCheckState, which
 * tests the stored flag value for a module against each option's flag. LongTextEncode is reused by
 * the status helpers to encode remarks, and several helpers read HttpContext.Current or
 * UserHelper.CurrentUser, so they need a live request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using ZalvoLio.BLL;
using System.IO;
using System.Web.Mvc;
using ZalvoLio.CheckAndSign;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Reflection;
using Newtonsoft.Json;
using System.Web.SessionState;
using ZalvoLio.Comment;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Web.Models;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web
{
    /// <summary>
    /// Html辅助帮助类
    /// </summary>
    public static partial class ViewHelper
    {
        /// <summary>
        /// 对象类型和对象关联的对象类型页签配置
        /// </summary>
        public static Dictionary<CrmBizObjectType, CrmBizObjectType[]> CoObjectTABItemDict = new Dictionary<CrmBizObjectType, CrmBizObjectType[]>()
        {
            { CrmBizObjectType.Employee, new CrmBizObjectType[] { CrmBizObjectType.Document}},
            { CrmBizObjectType.Product, new CrmBizObjectType[] { CrmBizObjectType.Document,CrmBizObjectType.Product}},
            { CrmBizObjectType.Activity, new CrmBizObjectType[] { CrmBizObjectType.Fee,CrmBizObjectType.WorkFlow, CrmBizObjectType.Schedule,CrmBizObjectType.Contract,CrmBizObjectType.Document}},
            { CrmBizObjectType.Fee, new CrmBizObjectType[] { CrmBizObjectType.Activity,CrmBizObjectType.WorkFlow, CrmBizObjectType.Schedule,CrmBizObjectType.Document}},
            { CrmBizObjectType.Price, new CrmBizObjectType[] { CrmBizObjectType.WorkFlow, CrmBizObjectType.Schedule,CrmBizObjectType.Document}},
            { CrmBizObjectType.Contract, new CrmBizObjectType[] { CrmBizObjectType.WorkFlow, CrmBizObjectType.Schedule,CrmBizObjectType.Activity,CrmBizObjectType.Document}},
            { CrmBizObjectType.Service, new CrmBizObjectType[] { CrmBizObjectType.CoAttachment, CrmBizObjectType.Schedule,CrmBizObjectType.Document}},
            { CrmBizObjectType.Exchange, new CrmBizObjectType[] { CrmBizObjectType.ExchangeLog, CrmBizObjectType.SaleTask,CrmBizObjectType.Document}},
            { CrmBizObjectType.LinkMan, new CrmBizObjectType[] { CrmBizObjectType.Customer, CrmBizObjectType.Email}},
            { CrmBizObjectType.Task, new CrmBizObjectType[0] },
            { CrmBizObjectType.Schedule, new CrmBizObjectType[0] },
            { CrmBizObjectType.WorkFlow, new CrmBizObjectType[] { CrmBizObjectType.WorkFlow, CrmBizObjectType.Document}},
            { CrmBizObjectType.OA_Meeting, new CrmBizObjectType[] { CrmBizObjectType.CompanyNews, CrmBizObjectType.Document}},
            { CrmBizObjectType.OA_MeetRoom, new CrmBizObjectType[] { CrmBizObjectType.MeetRoom, CrmBizObjectType.Document}},
            { CrmBizObjectType.Car, new CrmBizObjectType[] { CrmBizObjectType.CarReserve, CrmBizObjectType.CarUseRecord, CrmBizObjectType.CarLicenseCheck, CrmBizObjectType.CarAMRecord ,CrmBizObjectType.Document }},
            { CrmBizObjectType.CarUseApply, new CrmBizObjectType[] { CrmBizObjectType.Fee} },
            { CrmBizObjectType.CarMaintain, new CrmBizObjectType[0] },
            //办公用品暂未实现关联
            { CrmBizObjectType.StorageInBill, new CrmBizObjectType[0] },
            { CrmBizObjectType.StorageOutBill, new CrmBizObjectType[0] },
        };

        /// <summary>
        /// 获取审核附件的信息
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string GetCheckAnndxInfo(FlowCoEmployeeInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            // A blank Opinion is written back to the caller's object as the literal "Null". From
            // then on only the strings "Null", "Yes" and "No" are compared, so the argument is
            // changed as a side effect.
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            // Any opinion other than "Null" or "Yes" renders as the red rejection label. That
            // includes "No" and any unexpected text.
            buf.AppendFormat("<p>【审批状态】{0}</p>", o.Opinion == "Null" ? "待审" : (o.Opinion == "Yes" ? "同意" : "<span class=\"red\">否决</span>"));
            // The approval time is added only for a decided opinion ("Yes" or "No") that also has
            // a ModifyDate.
            if (o.Opinion == "Yes" || o.Opinion == "No")
            {
                if (o.ModifyDate != null)
                {
                    buf.AppendFormat("<p>【审批时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ModifyDate));
                }
            }
            // The remark paragraph is always written, even when empty, because LongTextEncode
            // returns an empty string for a blank remark. Double quotes in the encoded text are
            // then backslash-escaped.
            buf.AppendFormat("<p>【审批意见】{0}</p>", LongTextEncode(o.Remark).Replace("\"", "\\\""));
            return buf.ToString();
        }

        /// <summary>
        /// Renders the same status, time and remark paragraphs as the FlowCoEmployeeInfo overload,
        /// but from the CheckState enum. Here the time appears whenever OperateTime is set, and the
        /// remark appears only when it is not blank.
        /// </summary>
        public static string GetCheckAnndxInfo(CoCheckInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            // A null state is written back to the argument as CheckBefore, so the caller's object
            // is modified.
            if (o.CheckState == null)
            {
                o.CheckState = CheckStateType.CheckBefore;
            }
            // A state other than the three handled here writes no status paragraph at all.
            if (o.CheckState == CheckStateType.CheckBefore)
            {
                buf.AppendFormat("<p>【审批状态】{0}</p>", "待审");
            }
            else if (o.CheckState == CheckStateType.CheckFailure)
            {
                buf.AppendFormat("<p>【审批状态】<span color=\"red\">{0}</span></p>", "否决");
            }
            else if (o.CheckState == CheckStateType.CheckPass)
            {
                buf.AppendFormat("<p>【审批状态】{0}</p>", "同意");
            }

            // Unlike the FlowCoEmployeeInfo overload, the time does not depend on whether a
            // decision has been made.
            if (o.OperateTime != null)
            {
                buf.AppendFormat("<p>【审批时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.OperateTime));
            }
            if (!string.IsNullOrWhiteSpace(o.Remark))
            {
                // The encoded remark is passed through StringExt.ReplaceJsonEscapeChar instead of
                // the quote-only escaping used in the other overload.
                buf.AppendFormat("<p>【审批意见】{0}</p>", StringExt.ReplaceJsonEscapeChar(LongTextEncode(o.Remark)));
            }
            return buf.ToString();
        }

        /// <summary>
        /// 获取签收附件的信息
        /// </summary>
        /// <param name="o">附件对象</param>
        /// <returns></returns>
        public static string GetSignAnnexInfo(FlowCoEmployeeInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            // As in the approval variant, a blank Opinion is written back to the object as "Null".
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            // Every opinion other than "Null" counts as signed. The sign time, however, is shown
            // only for "Yes".
            buf.AppendFormat("<p>【签收状态】{0}</p>", o.Opinion == "Null" ? "待签" : "已签");
            if (o.Opinion == "Yes")
            {
                if (o.ModifyDate != null)
                {
                    buf.AppendFormat("<p>【签收时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ModifyDate));
                }
            }
            // The remark is always written, encoded by LongTextEncode and with double quotes
            // backslash-escaped.
            buf.AppendFormat("<p>【签收意见】{0}</p>", LongTextEncode(o.Remark).Replace("\"", "\\\""));

            return buf.ToString();
        }


        /// <summary>
        /// 获取签收附件的信息
        /// </summary>
        /// <param name="o">附件对象</param>
        /// <returns></returns>
        public static string GetSignAnnexInfo(CoSignInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            // A null state is written back to the argument as NotSigned before it is compared.
            if (o.SignState == null)
            {
                o.SignState = SignActionType.NotSigned;
            }
            // Every state other than NotSigned is labeled as signed. The time on the next lines is
            // shown only for Signed with an OperateTime.
            buf.AppendFormat("<p>【签收状态】{0}</p>", o.SignState == SignActionType.NotSigned ? "待签" : "已签");
            if (o.SignState == SignActionType.Signed)
            {
                if (o.OperateTime != null)
                {
                    buf.AppendFormat("<p>【签收时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.OperateTime));
                }

            }
            if (!string.IsNullOrWhiteSpace(o.Remark))
            {
                buf.AppendFormat("<p>【签收意见】{0}</p>", StringExt.ReplaceJsonEscapeChar(LongTextEncode(o.Remark)));
            }
            return buf.ToString();
        }

        /// <summary>
        /// 根据审核状态返回员工姓名
        /// 审核同意的返回测试为红色
        /// </summary>
        /// <param name="name"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static string GetCoEmployeeNameString(string name, CheckStateType? state)
        {
            // The name is HTML-encoded before it is wrapped, so markup in a name displays as text.
            // A null state, or a state that is neither pass nor failure, returns the bare encoded
            // name with no trailing space.
            name = HttpUtility.HtmlEncode(name);
            if (state == null)
            {
                return name;
            }
            // Passed and failed names get a CSS class span followed by a trailing space. With
            // CheckBefore the result is the plain name.
            if (state == CheckStateType.CheckPass)
            {
                return "<span class=\"checkOrSignSuccess\">" + name + "</span> ";
            }
            else if (state == CheckStateType.CheckFailure)
            {
                return "<span class=\"checkOrSignFailed\">" + name + "</span> ";
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// 根据签收状态返回员工姓名
        /// 签收的返回测试为红色
        /// </summary>
        /// <param name="name"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static string GetCoEmployeeNameString(string name, SignActionType? state)
        {
            // The name is HTML-encoded first. Only Signed gets the highlighted span with a
            // trailing space; every other value, and null, returns the bare name.
            name = HttpUtility.HtmlEncode(name);
            if (state == null)
            {
                return name;
            }
            if (state == SignActionType.Signed)
            {
                return "<span class=\"checkOrSignSuccess\">" + name + "</span> ";
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Starts with the read-status paragraphs from GetMyTaskReceiverAnnexInfo, then appends
        /// completion status and, for completed tasks, the finish time. The viewing employee gets a
        /// clickable toggle instead of plain text.
        /// </summary>
        public static string GetMyTaskExectorAnnexInfo(ActionCoEmployeeInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            buf.Append(GetMyTaskReceiverAnnexInfo(o));
            // The current user's TypeID is compared with the executor's EmployeeTypeID to decide
            // whether the status is rendered as a link.
            if (UserHelper.CurrentUser.TypeID == o.EmployeeTypeID)//如果是自己
            {
                buf.Append("<p>【完成状态】");
                // The ternary picks the whole format string, and MyTaskTypeID fills {0}. The
                // second argument to crm.Action.SetComplete is the state to switch to: '0' for a
                // completed task, '1' for an open one.
                buf.AppendFormat(o.Status == TaskCompleteStateType.Completed ?
                    "<a href=\"javascript:void(0)\" onclick=\"crm.Action.SetComplete('{0}','0')\" title=\"单击设为未完成\">已完成</a></p>" :
                    "<a href=\"javascript:void(0)\" onclick=\"crm.Action.SetComplete('{0}','1')\" class=\"red\" title=\"单击设为已完成\">未完成</a></p>"
                    , o.MyTaskTypeID);
            }
            else
            {
                buf.AppendFormat("<p>【完成状态】{0}</p>", o.Status == TaskCompleteStateType.Completed ? "已完成" : "<span class=\"red\">未完成</span>");
            }
            // The finish time appears only for a completed task whose FinishDate is set.
            if (o.Status == TaskCompleteStateType.Completed)
            {
                if (o.FinishDate != null)
                {
                    buf.AppendFormat("<p>【完成时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.FinishDate));
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// Renders the read status in red when the task is unread. The read time appears only when
        /// IsRead is true and ReadDate has a value.
        /// </summary>
        public static string GetMyTaskReceiverAnnexInfo(ActionCoEmployeeInfo o)
        {
            StringBuilder buf = new StringBuilder(256);
            buf.AppendFormat("<p>【查阅状态】{0}</p>", o.IsRead ? "已读" : "<span class=\"red\">未读</span>");
            if (o.IsRead)
            {
                if (o.ReadDate != null)
                {
                    buf.AppendFormat("<p>【查阅时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ReadDate));
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// 生成长度的绑定时的必填和长度校验
        /// </summary>
        /// <param name="targetId">对象Id</param>
        /// <param name="targetName">显示名称</param>
        /// <param name="allowEmpty">是否允许为空</param>
        /// <param name="maxLength">允许最大长度</param>
        /// <returns></returns>
        public static string CheckLengthEmpty(string targetId, string targetName, bool allowEmpty, int maxLength)
        {
            // Emits one crm.widgets.Validate.addValidate call ending in CRLF. For example,
            // ("txtName","名称",false,50) gives target 'txtName', allowEmpty false, the empty
            // message '名称不能为空。', maxLength 50, and the length message '名称长度不能超过50个字符。'.
            StringBuilder buf = new StringBuilder();
            buf.Append("crm.widgets.Validate.addValidate({");
            // bool.ToString gives "True" or "False", so it is lowercased into a JavaScript
            // literal. Single quotes in targetName are escaped because the name sits inside
            // single-quoted script strings.
            buf.Append("target: '" + targetId + "', " + "allowEmpty: " + allowEmpty.ToString().ToLower() + ", " +
                   "emptyErrMsg: '" + targetName.Replace("'", "\\'") + "不能为空。',");
            buf.Append("maxLength: " + maxLength + ", lengthErrMsg: '" + targetName.Replace("'", "\\'") + "长度不能超过" + maxLength + "个字符。'");
            buf.Append("});\r\n");
            return buf.ToString();
        }

        /// <summary>
        /// 生成某年某月某天的天，并选中参数指定天数，
        /// 当天时间点击后，参数对应的天加粗
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static string OutputDayByMonth(string creatortypeid, int year, int month, int? day)
        {
            // DaysInMonth throws for a month outside 1–12. For February 2024 it gives 29, so 29
            // entries are written, each followed by two non-breaking spaces.
            int number = DateTime.DaysInMonth(year, month);
            StringBuilder buf = new StringBuilder();
            for (int i = 1; i <= number; i++)//输出当月的天数
            {
                // The selected day is shown in bold without a link. A day value that is null or
                // larger than the month length leaves every day as a link.
                if (day != null && day.Value == i)
                {
                    buf.AppendFormat("<span class=\"bold\">{0}</span>&nbsp;&nbsp;", i);
                }
                else
                {
                    // Each link opens the task viewer for a personal task on that date. The day
                    // number {4} fills the query string, the title and the link text.
                    buf.AppendFormat("<a href=\"{0}?taskType={1}&year={2}&month={3}&day={4}&creatortypeid={5}\" title=\"{4}号\">{4}</a>&nbsp;&nbsp;", ResourceRef.Url("~/ActionManage/Personal/TaskViewer/"), TaskType.PersonalTask, year, month, i, creatortypeid);
                }
            }
            return buf.ToString();
        }

        /// <summary>
        /// Writes one weekly-task viewer link per week of dt's month, from week 1 to
        /// DateTimeExt.WeekCount(dt). Each link is labeled 第N周, with N converted by
        /// StringExt.NumberToChineseNumber.
        /// </summary>
        public static string OutPutWeekByMonth(string creatortypeid, DateTime dt)
        {
            int week = DateTimeExt.WeekCount(dt);
            StringBuilder buf = new StringBuilder();
            for (int i = 1; i <= week; i++)
            {
                buf.AppendFormat("<a href=\"{0}?taskType={1}&year={2}&month={3}&week={4}&creatortypeid={5}\">第{6}周</a> ", ResourceRef.Url("~/ActionManage/Personal/TaskViewer/"), TaskType.WeeklyTask, dt.Year, dt.Month, i, creatortypeid, StringExt.NumberToChineseNumber(i));
            }
            return buf.ToString();
        }

        /// <summary>
        /// 生成例行工作的初始化数据
        /// </summary>
        /// <param name="scriptbuf"></param>
        /// <param name="lst"></param>
        /// <param name="t"></param>
        public static void OutPutRoutineScriptData(StringBuilder scriptbuf, List<RoutineDetailInfo> lst, RoutineType t)
        {
            // Variable names come from the lowercased enum name; a value named Xyz yields
            // xyzLstCount and xyzLst. A null list sets both variables to undefined so page script
            // can detect missing data.
            if (lst == null)
            {
                scriptbuf.Append("var " + t.ToString().ToLower() + "LstCount=undefined;\r\n");
                scriptbuf.Append("var " + t.ToString().ToLower() + "Lst=undefined;\r\n");
                return;
            }
            scriptbuf.Append("var " + t.ToString().ToLower() + "LstCount=" + lst.Count + ";\r\n");
            scriptbuf.Append("var " + t.ToString().ToLower() + "Lst=[\r\n");
            RoutineDetailInfo currInfo = null;
            for (int i = 0, j = lst.Count; i < j; i++)
            {
                currInfo = lst[i];
                // StartTime and EndTime are read through .Value, so every item must have both set.
                // Subject is JavaScript-string-encoded, while Data is written as is.
                scriptbuf.AppendFormat("\t{{Data:{0},BeginTimeH:{1},BeginTimeM:{2},EndTimeH:{3},EndTimeM:{4},Subject:'{5}'}}",
                    currInfo.Data, currInfo.StartTime.Value.Hour, currInfo.StartTime.Value.Minute, currInfo.EndTime.Value.Hour, currInfo.EndTime.Value.Minute, HttpUtility.JavaScriptStringEncode(currInfo.Subject));
                // A comma goes between items but not after the last one, giving a valid array
                // literal. An empty list produces an empty array with a count of 0.
                if (i < j - 1) { scriptbuf.Append(",\r\n"); }
                else scriptbuf.Append("\r\n");
            }
            scriptbuf.Append("];\r\n");
        }

        /// <summary>
        /// 获取对应模块操作是否设置选中的值
        /// 并写入input框checked属性
        /// </summary>
        /// <param name="module">模块</param>
        /// <param name="right">操作</param>
        /// <returns></returns>
        public static string GetRightButtonCheckState(RightModuleViewType module, ViewRightType right, Dictionary<string, long> rightDict)
        {
            // rightDict is keyed by the module's enum name. A module with no entry leaves every
            // option unchecked.
            if (rightDict.ContainsKey(module.ToString()))
            {
                // The stored long is narrowed to int before it is cast to the flag enum.
                ViewRightType value = (ViewRightType)((int)rightDict[module.ToString()]); //选择的权限数值
                // Once any value other than None is stored, the None option is never checked,
                // regardless of the flag test below.
                if (value != ViewRightType.None && right == ViewRightType.None) return string.Empty; //只有不设权限之后就只有“不设权限”这个选项了
                // An option is checked when all of its flag bits are present. For example, a
                // stored 3 (bits 1 and 2) checks an option with flag 1 but not one with flag 4.
                return (value & right) == right ? "checked=\"checked\"" : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取对应模块操作是否设置选中的值
        /// 并写入input框checked属性
        /// </summary>
        /// <param name="module">模块</param>
        /// <param name="right">操作</param>
        /// <returns></returns>
        public static string GetRightButtonCheckState(RightModuleOpType module, OperationRightType right, Dictionary<string, long> rightDict)
        {
            // Uses the same name-keyed lookup and all-bits flag test as the view-right overload,
            // without the special case for None.
            if (rightDict.ContainsKey(module.ToString()))
            {
                OperationRightType value = (OperationRightType)((int)rightDict[module.ToString()]);//选择的权限数值
                return (value & right) == right ? "checked=\"checked\"" : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取对应模块操作是否设置选中的值
        /// 并写入input框checked属性
        /// </summary>
        /// <param name="module">模块</param>
        /// <param name="right">操作</param>
        /// <returns></returns>
        public static string GetRightButtonCheckState(RightModuleSpecialType module, SpecialRightType right, Dictionary<string, long> rightDict)
        {
            // Uses the same name-keyed lookup and all-bits flag test for special rights.
            if (rightDict.ContainsKey(module.ToString()))
            {
                SpecialRightType value = (SpecialRightType)((int)rightDict[module.ToString()]);//选择的权限数值
                return (value & right) == right ? "checked=\"checked\"" : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 查看类权限设置按钮生成并填充数据
        /// </summary>
        /// <param name="btnMap">模块查看类权限按钮的描述</param>
        /// <returns></returns>
        public static string BuildViewRightSetButton(RightModuleViewType module, Dictionary<ViewRightType, string> btnMap, UserGroupRightConfigInfo model)
        {
            // Writes one radio input per btnMap entry, in the dictionary's enumeration order. All
            // inputs share the module name, so they form one radio group, and ids are the name
            // plus a 1-based index, such as X1 and X2. The value is the enum's numeric value.
            StringBuilder resultStr = new StringBuilder(512);
            int i = 1;
            foreach (var item in btnMap)
            {
                resultStr.AppendFormat("<input type=\"radio\" id=\"{0}{1}\" name=\"{0}\"  value=\"{2}\" class=\"input\" {3}/><label for=\"{0}{1}\" class=\"inputlabel\">{4}</label>", module.ToString(), i, Convert.ToInt64(item.Key), GetRightButtonCheckState(module, item.Key, model.RightSetting), item.Value);
                //如果该功能模块是客户管理，则要选择查看更多部门客户，需要增加<a>标签
                if (module == RightModuleViewType.CustomerManager && item.Key == ViewRightType.NewPositionAndEmpCustomer)
                {
                    resultStr.AppendFormat("<a href=\"javascript:void(0)\" id=\"link_customer_moreDepartment\" {0} >查看更多部门客户</a>", GetCustomerMoreDepartmentState(module, item.Key, model.RightSetting));
                }
                i++;
            }
            return resultStr.ToString();
        }

        /// <summary>
        /// 获取选中查看更多部门客户，该控件的可见状态
        /// </summary>
        /// <param name="module"></param>
        /// <param name="right"></param>
        /// <param name="rightDict"></param>
        /// <returns></returns>
        private static string GetCustomerMoreDepartmentState(RightModuleViewType module, ViewRightType right, Dictionary<string, long> rightDict)
        {
            // Returns an empty attribute (visible) only when the module has an entry containing
            // all the right's bits. Otherwise, including when there is no entry, it returns
            // display:none.
            if (rightDict.ContainsKey(module.ToString()))
            {
                ViewRightType value = (ViewRightType)((int)rightDict[module.ToString()]); //选择的权限数值
                if ((value & right) == right)
                {
                    return "";
                }
            }
            return "style=\"display:none\"";
        }

        /// <summary>
        /// 特殊类权限设置按钮生成并填充数据
        /// </summary>
        /// <param name="btnMap">模块特殊类权限按钮的描述</param>
        /// <returns></returns>
        public static string BuildSpeRightSetButton(RightModuleSpecialType module, Dictionary<SpecialRightType, string> btnMap, UserGroupRightConfigInfo model)
        {
            // Writes radio inputs with the same id, name and value scheme as the view-right
            // builder, checked through the special-right overload.
            StringBuilder resultStr = new StringBuilder(512);
            int i = 1;
            foreach (var item in btnMap)
            {
                resultStr.AppendFormat("<input type=\"radio\" id=\"{0}{1}\" name=\"{0}\"  value=\"{2}\" class=\"input\" {3}/><label for=\"{0}{1}\" class=\"inputlabel\">{4}</label>", module.ToString(), i, Convert.ToInt64(item.Key), GetRightButtonCheckState(module, item.Key, model.RightSetting), item.Value);
                i++;
            }
            return resultStr.ToString();
        }

        /// <summary>
        /// 操作类权限设置按钮生成并填充数据
        /// </summary>
        /// <param name="btnMap">模块操作类权限按钮的描述</param>
        /// <returns></returns>
        public static string BuildOperationRightSetButton(RightModuleOpType module, Dictionary<OperationRightType, string> btnMap, UserGroupRightConfigInfo model)
        {
            // Writes checkboxes instead of radios, so several operation rights in one module can
            // be selected together. The id, name and value scheme is the same as the radio
            // builders.
            StringBuilder resultStr = new StringBuilder(512);
            int i = 1;
            foreach (var item in btnMap)
            {
                resultStr.AppendFormat("<input type=\"checkbox\" id=\"{0}{1}\" name=\"{0}\"  value=\"{2}\" class=\"input\" {3}/><label for=\"{0}{1}\" class=\"inputlabel\">{4}</label>", module.ToString(), i, Convert.ToInt64(item.Key), GetRightButtonCheckState(module, item.Key, model.RightSetting), item.Value);
                i++;
            }
            return resultStr.ToString();
        }

        /// <summary>
        /// 根据传入文件大小转化为带单位的字符串
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string GetFileSizeString(long size)
        {
            // Sizes below 1024 are written with the "byte" suffix, which also covers negative
            // values such as "-5byte".
            if (size < 1024) return size + "byte";
            // Each step divides by 1024 and rounds to two decimals. For example, 1536 gives 1.5KB,
            // and 1048576 reaches 1024 at the KB step, so it moves on and gives 1MB.
            float num = size / 1024.0F;
            if (num < 1024) return Math.Round((double)num, 2) + "KB";
            num = num / 1024;
            if (num < 1024) return Math.Round((double)num, 2) + "MB";
            num = num / 1024;
            if (num < 1024) return Math.Round((double)num, 2) + "GB";
            num = num / 1024;
            if (num < 1024) return Math.Round((double)num, 2) + "TB";
            // Values of 1024 TB and above fall through every branch and return an empty string.
            return "";
        }

        /// <summary>
        /// 根据传入文件大小转化为带单位的字符串
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string GetFileSizeString(long? size)
        {
            // A null size returns an empty string. Any other value uses the long overload.
            if (size != null)
            {
                return GetFileSizeString(size.Value);
            }
            return "";
        }

        /// <summary>
        /// 根据传入的对象详情类型，返回制定编辑类型的关联对象TabItem集合，可指定获取关联对象时不不包含的对象类型
        /// </summary>
        /// <param name="mainObjectType">对象详情类型</param>
        /// <param name="excludes">不包含的关联对象类型</param>
        /// <returns></returns>
        public static string BuildFixedCoObjectTABItems(CrmBizObjectType mainObjectType, CrmBizObjectType[] excludes = null)
        {
            // Object types missing from CoObjectTABItemDict produce no tabs.
            if (!CoObjectTABItemDict.ContainsKey(mainObjectType)) return string.Empty;

            // ToList copies the shared array, so RemoveAll does not change the static dictionary
            // entry used by every request.
            List<CrmBizObjectType> coLst = CoObjectTABItemDict[mainObjectType].ToList();
            if (excludes != null && excludes.Length > 0)
            {
                coLst.RemoveAll(item => excludes.Contains(item));
            }
            return BuildCoObjectTABItems(mainObjectType, coLst.ToArray());
        }

        /// <summary>
        /// 获取关联对象页签切换选择列表，此列表不显示自定义配置按钮，不允许管理员进行调整
        /// </summary>
        /// <param name="mainObjectType">主对象详情类型</param>
        /// <returns></returns>
        public static string BuildFixedCoObjectTABSelectHTML(CrmBizObjectType mainObjectType)
        {
            if (!CoObjectTABItemDict.ContainsKey(mainObjectType)) return string.Empty;

            // The dictionary's array itself is passed, with no exclusion filtering, unlike
            // BuildFixedCoObjectTABItems.
            return BuildCoObjectTABSelectHTML(false, CoObjectTABItemDict[mainObjectType]);
        }

        /// <summary>
        /// 获取无删除权限的记录名称信息
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="cantRemoveNames"></param>
        /// <returns></returns>
        public static string GetNoRemoveRightObjNameTip(CrmBizObjectType objectType,List<String> cantRemoveNames)
        {
            StringBuilder tip = new StringBuilder();
            // The header names the object type by its enum display name. Each record name follows,
            // HTML-encoded, in its own paragraph, and an empty list gives only the header.
            tip.AppendFormat("对不起，你没有权限删除“{0}”：",EnumNameConvert.GetNamedEnumItemDisplayName(objectType));
            foreach(string name in cantRemoveNames )
            {
                tip.AppendFormat("<p>{0}</p>",HttpUtility.HtmlEncode(name));
            }
            return tip.ToString();
        }

        /// <summary>
        /// 获取无修改权限的记录名称信息
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="cantEditNames"></param>
        /// <returns></returns>
        public static string GetNoEditRightObjNameTip(CrmBizObjectType objectType,List<String> cantEditNames)
        {
            StringBuilder tip = new StringBuilder();
            // Builds the same kind of message as the delete tip, with the header worded for
            // editing.
            tip.AppendFormat("对不起，你没有权限修改以下“{0}”：", EnumNameConvert.GetNamedEnumItemDisplayName(objectType));
            foreach (string name in cantEditNames)
            {
                tip.AppendFormat("<p>{0}</p>", HttpUtility.HtmlEncode(name));
            }
            return tip.ToString();
        }

        /// <summary>
        /// 创建星形等级编辑器
        /// </summary>
        /// <param name="elID"></param>
        /// <param name="starNum"></param>
        /// <param name="onClickFn"></param>
        /// <param name="isReadonly"></param>
        /// <returns></returns>
        public static string RatyControl(string elID, float starNum = 0, string onClickFn = "", bool isReadonly = false, bool isOutScriptTag = true)
        {
            // A blank element id returns an empty string instead of a script.
            if (string.IsNullOrWhiteSpace(elID)) return "";
            // Doubled braces are literal braces in string.Format. onClickFn is inserted as a raw
            // JavaScript expression, so it must be a function name or function literal; a blank
            // value becomes undefined.
            string tmpStr = string.Format(@"$('#{0}').raty({{
                path: globalConfig.staticResourceServer+'raty/img',
                hintList: ['1分', '2分', '3分', '4分', '5分'],
                halfShow:true,
                half:true,
                precision:false,
                round:{{ down: .25, full: .6, up: .76 }},
                readOnly:{1},
                start: {2},
                click: {3}
            }});", elID, isReadonly.ToString().ToLower(), starNum, string.IsNullOrWhiteSpace(onClickFn) ? "undefined" : onClickFn);
            // By default the call is wrapped in a script tag inside a jQuery ready handler. Pass
            // isOutScriptTag false to embed the bare statement in an existing script.
            if (isOutScriptTag) return "<script type=\"text/javascript\">$(function () {" + tmpStr + "});</script>";
            return tmpStr;
        }

        /// <summary>
        /// 各表单项的标签的呈现方式字典(适用于前台和工作流)
        /// </summary>
        /// <param name="shields">需要屏蔽的选项</param>
        /// <returns></returns>
        public static string FormFieldShowTypeDICT(List<Enum> shields = null)
        {
            // The result is a comma-joined list of {EnumVal,CnName} object literals without
            // surrounding brackets. The caller supplies the array syntax, and an unavailable name
            // table yields an empty string.
            List<string> dictproperty = new List<string>();
            Type enumType = typeof(FormFieldShowType);
            Hashtable multiLang = EnumNameConvert.GetNamedEnumNameDict(typeof(FormFieldShowType));
            if (multiLang != null)
            {
                foreach (object key in multiLang.Keys)
                {
                    // Keys from the name table that are not defined in FormFieldShowType are
                    // skipped. Output order follows Hashtable enumeration, which is not
                    // guaranteed.
                    if (Enum.IsDefined(enumType, key))
                    {
                        FormFieldShowType t = (FormFieldShowType)Enum.Parse(enumType, key.ToString());
                        // HTML, PageBreak, SalesManDepartment and Customer are always left out,
                        // whatever shields contains.
                        if (t == FormFieldShowType.HTML || t == FormFieldShowType.PageBreak) continue;
                        if (t == FormFieldShowType.SalesManDepartment || t == FormFieldShowType.Customer) continue; //屏蔽销售员部门，客户选择控件
                        // shields holds boxed Enum values, and Contains compares enum type as well
                        // as value. Values of another enum type therefore never exclude anything.
                        if (shields != null && shields.Contains(t)) continue; //外部屏蔽机制
                        dictproperty.Add(string.Format("{{EnumVal:{0},CnName:'{1}'}}", (int)t, multiLang[key]));
                    }
                }
            }
            return string.Join(",", dictproperty);
        }

        /// <summary>
        /// 讨论区标题的截取函数
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string BbsTitleSubstring(string s)
        {
            // Blank input returns an empty string, not null.
            if (string.IsNullOrWhiteSpace(s)) return "";
            // Titles over 20 characters are cut to 20 and given "..." (23 characters in total).
            // Titles of 20 or fewer are returned unchanged.
            return s.Length > 20 ? s.Substring(0, 20) + "..." : s;
        }

        /// <summary>
        /// Masks text with one asterisk per character, so "abc" becomes "***". Null or
        /// whitespace-only input is returned unchanged.
        /// </summary>
        public static string StringToStarChar(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return s;
            return "*".PadLeft(s.Length, '*');
        }

        /// <summary>
        /// Falls back to s2 when s1 is null, empty or only whitespace. Otherwise s1 is returned as
        /// is.
        /// </summary>
        public static string IsNull(string s1, string s2)
        {
            if (string.IsNullOrWhiteSpace(s1))
            {
                return s2;
            }
            return s1;
        }

        /// <summary>
        /// Encodes user text for display: blank input gives an empty string, and everything else is
        /// HTML-encoded, script tags are neutralized, and line breaks are converted. It uses
        /// HttpContext.Current, so it needs an active request.
        /// </summary>
        public static string LongTextEncode(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            RegexOptions op = RegexOptions.IgnoreCase | RegexOptions.Multiline; //IgnorePatternWhitespace会影响结果
            // HTML encoding runs first, so angle brackets in the text are already entities when
            // the script-tag patterns run.
            s = HttpContext.Current.Server.HtmlEncode(s);
            s = Regex.Replace(Regex.Replace(s, "<script[^>]*?>", "&lt;script&gt;", op), @"<\/script>", @"&lt;\/script&gt;"); //先禁用script执行
            // A run of consecutive line breaks becomes a single tag, so "a\r\n\r\nb" turns into
            // "a<br/>b".
            return Regex.Replace(s, @"(\r?\n)+", "<br/>", op); //最后做回车输出；
        }

        /// <summary>
        /// Its Match-to-string signature fits a Regex.Replace evaluator. It rewrites the file path
        /// inside a src attribute match into an application-relative "~/" path and leaves the rest
        /// of the match untouched.
        /// </summary>
        public static string ReplaceResourcePath(Match mc)
        {
            // After removing any src=' or src=" prefix, this searches for a path with at least one
            // directory segment that ends in a 2–4 letter extension.
            Match mct = Regex.Match(Regex.Replace(mc.Value, "(src='|src=\")", "", RegexOptions.IgnoreCase | RegexOptions.Multiline), @"((\.\.)?/)*([^\\,/,:,*,\?,"",\|,<,>]+/)+[^\\,/,:,*,\?,"",\|,<,>]+\.[a-z]{2,4}", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (mct != null)
            {
                string virPath = ResourceRef.Url("~/"); //当前根目录
                // Example: if ResourceRef.Url("~/") gives "/CRM/", then
                // src="/CRM/uploaded/a/b.jpg" matches "/CRM/uploaded/a/b.jpg". Removing "/CRM"
                // leaves "/uploaded/a/b.jpg", the leading slash is dropped, and the result is
                // src="~/uploaded/a/b.jpg".
                string relativeUrl = Regex.Replace(mct.Value, @"(\.\./)+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline).Replace("~/", ""); //将../，~/去除根目录，若有的话
                // When the application runs at the site root, there is no virtual directory name
                // to strip.
                if (virPath != "/")
                    relativeUrl = Regex.Replace(relativeUrl, @"\/?" + virPath.Replace("/", ""), "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                relativeUrl = Regex.Replace(relativeUrl, @"^/", "", RegexOptions.IgnoreCase | RegexOptions.Multiline); //去除开头的/，希望输出的是~/dsdd/dfgfh/8080.jpg这样的形式
                return mc.Value.Replace(mct.Value, "~/" + relativeUrl);
            }
            return mc.Value;
        }

        /// <summary>
        /// 获取当前用户指定页面的指定GridView的这一列配置的宽度
        /// </summary>
        /// <returns></returns>
        public static string GetDataViewColumnWidthConfig(string pageName, string gvID, string templateId = null)
        {
            // Any exception returns the literal "undefined", so the page script gets an undefined
            // value instead of a server error.
            try
            {
                DataViewColWidthManager mng = null;
                // With a templateId the manager is built for that template; without one it uses
                // only the current user's TypeID.
                if (string.IsNullOrWhiteSpace(templateId)) mng = new DataViewColWidthManager(UserHelper.CurrentUser.TypeID);
                else mng = new DataViewColWidthManager(UserHelper.CurrentUser.TypeID, templateId);
                var retDict = mng.GetWidthCollections(pageName, gvID);
                // An empty width collection also returns "undefined" rather than an empty JSON
                // object.
                if (retDict.Count > 0)
                {
                    return retDict.ToJsonString();
                }
                return "undefined";
            }
            catch
            {
                return "undefined";
            }
        }

        /// <summary>
        /// 获取当前用户指定页面的视图大小的配置
        /// </summary>
        /// <returns></returns>
        public static string GetViewportSizeConfig(string pageName)
        {
            // Any exception returns "undefined", and so does an empty configuration, so the page
            // script only receives JSON when settings exist.
            try
            {
                ViewportSizeConfigManager mng = new ViewportSizeConfigManager(UserHelper.CurrentUser.TypeID, pageName);
                var retDict = mng.GetConfigInfo();
                if (retDict.Count > 0)
                {
                    return retDict.ToJsonString();
                }
                return "undefined";
            }
            catch
            {
                return "undefined";
            }
        }

        /// <summary>
        /// 将发生错误的Request errors写入日志
        /// </summary>
        public static void WriteWebErrorToLogFile(HttpRequest req, Exception ex)
        {
            try
            {
                // The log entry is the request path, the exception message and the stack trace,
                // each on its own line, written through the Enterprise Library Logger.
                StringBuilder buf = new StringBuilder(512);
                buf.AppendLine(req.Path);
                buf.AppendLine(ex.Message);
                buf.AppendLine(ex.StackTrace);
                Logger.Write(buf.ToString());
            }
            catch
            {
                //即使写入日志时发生错误，也不再向上抛出错误
            }
        }

        /// <summary>
        /// 根据字符串创建图象
        /// </summary>
        /// <param name="str"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        public static MemoryStream GetBitmap(string str,int width, int height, ImageFormat imageFormat)
        {
            // Draws str in black, 12-pixel 宋体, at offset (5,5) on a white bitmap of the given
            // size, then saves it to a memory stream in the requested format. Text beyond the
            // bitmap edges is clipped.
            Bitmap MyBitmap = new Bitmap(width, height);
            MemoryStream ms = new MemoryStream();
            Graphics g = Graphics.FromImage(MyBitmap);
            try
            {
                g.Clear(Color.White);
                Font MyFont = new Font("宋体", 12, GraphicsUnit.Pixel);
                SolidBrush MySolidBrush = new SolidBrush(Color.Black);
                g.DrawString(str, MyFont, MySolidBrush, new PointF(5, 5));
                MyBitmap.Save(ms, imageFormat);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The graphics object and bitmap are disposed in finally. The returned stream
                // belongs to the caller and is positioned after the written image data, so it must
                // be rewound before reading.
                g.Dispose();
                MyBitmap.Dispose();
            }
            return ms;
        }

        /// <summary>
        /// Comparison for List.Sort that orders widgets by ascending SortOrder. Equal orders return
        /// 0, so their relative order is not guaranteed.
        /// </summary>
        public static int WidgetSort(WidgetModel widget1, WidgetModel widget2)
        {
            if (widget1.SortOrder < widget2.SortOrder)
            {
                return -1;
            }
            else if (widget1.SortOrder > widget2.SortOrder)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 是否处于移动端
        /// </summary>
        /// <returns></returns>
        public static bool IsMobileDev()
        {
            // A missing user agent is treated as an empty string and returns false. The pattern
            // matches ipad, iphone, android or "windows phone" anywhere in the string, ignoring
            // case.
            return Regex.IsMatch(HttpContext.Current.Request.UserAgent ?? string.Empty, @"(ipad|iphone|android|windows\sphone)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 处理消息类型
        /// </summary>
        /// <returns></returns>
        public static string FormatMessage(string message, string messageID = "", string readMessage = "", string returnPage="")
        {
            // Markers handled: [RESLINK:text|id|type], [A: href="..." text="..." /] for workflow
            // links, and [RESDOWNLOAD:text|path]. reWorkFlow2 pulls the type and id out of a
            // call-style href such as x:fn(12,'abc').
            string re = "\\[RESLINK\\:(.+)?\\|(\\d+)?\\|(\\d+)?(\\|(.+)?)*\\]";
            string reDown = "\\[RESDOWNLOAD\\:(.+)?\\|(.+)?\\]";
            string reWorkFlow = "(\\[A\\:\\s*href=(?:\\\"){1}(\\S+)(?:\\\"){1}\\s*text=(?:\\\"){1}(\\S+)(?:\\\"){1}\\s*\\/\\]){1}";
            string reWorkFlow2 = "\\S+\\:\\S+\\({1}(\\S+),\\'(\\S+)\\'\\){1}";

            // A null or blank message is returned unchanged.
            if (!string.IsNullOrWhiteSpace(message) )
            {
                // CRLF pairs become <br /> before any marker is expanded.
                message = message.Replace("\r\n", "<br />");
                // Only one marker kind is expanded per message, checked in this order: RESLINK,
                // then A:, then RESDOWNLOAD. A message with both RESLINK and RESDOWNLOAD markers
                // only gets its RESLINK markers converted.
                if(message.IndexOf("[RESLINK:")!=-1)
                {
                    //$res[1]为CRM提醒中的要显示的文字描述
                    //$res[2]为CRM提醒中要链接的业务对象ID
                    //$res[3]为CRM提醒中要链接的业务对象类型
                    Regex reg = new Regex(re, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                    MatchCollection mc = reg.Matches(message);
                    foreach (Match m in mc)
                    {
                        GroupCollection gc = m.Groups;
                        if (gc.Count >= 4)
                        {
                            // Group 3 is parsed as the object type number and group 2 is the
                            // record id. For example, [RESLINK:合同A|123|5] becomes a link labeled
                            // 合同A to GetDetailURL((CrmBizObjectType)5, "123", ...). Group 3 must
                            // hold digits for int.Parse to succeed.
                            message = message.Replace(gc[0].Value, "<a rel=\"external\" onclick=\"javascript:readMessage('" + messageID + "')\" href=\"" + GetDetailURL((CrmBizObjectType)int.Parse(gc[3].Value), gc[2].Value, "message", returnPage, "" ,readMessage)  + "\">" + gc[1].Value + "</a>");
                        }
                    }
                }
                else if (message.IndexOf("[A:") != -1)
                {
                    Regex reg1 = new Regex(reWorkFlow, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                    Regex reg2 = new Regex(reWorkFlow2, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                    // Because the href and text groups use \S+, neither value may contain
                    // whitespace, or the marker is left as is.
                    MatchCollection mc = reg1.Matches(message);
                    foreach (Match m in mc)
                    {
                        GroupCollection gc = m.Groups;
                        if (gc.Count >= 4)
                        {
                            // The href must itself look like prefix:name(number,'id'). For
                            // example, javascript:openDetail(12,'abc') gives type 12 and id abc.
                            // An href that does not fit leaves the marker unconverted.
                            Match match = reg2.Match(gc[2].Value);
                            if (match.Success)
                            {
                               GroupCollection gcd = match.Groups;
                               message = message.Replace(gc[0].Value, "<a rel=\"external\" onclick=\"javascript:readMessage('" + messageID + "')\" href=\"" + GetDetailURL((CrmBizObjectType)int.Parse(gcd[1].Value), gcd[2].Value, "message", returnPage, "" ,readMessage)+ "\">" + gc[3].Value + "</a>");
                            }
                        }
                    }
                }
                else if (message.IndexOf("[RESDOWNLOAD:") != -1)
                {
                    Regex reg = new Regex(reDown, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                    MatchCollection mc = reg.Matches(message);
                    foreach (Match m in mc)
                    {
                        GroupCollection gc = m.Groups;
                        if (gc.Count >= 3)
                        {
                            // The path group is appended to "~", so it is expected to start with
                            // "/". For example, [RESDOWNLOAD:报告|/uploaded/r.doc] links to
                            // ResourceRef.Url("~/uploaded/r.doc").
                            message = message.Replace(gc[0].Value, "<a target=\"_black\" onclick=\"javascript:readMessage('" + messageID + "')\" href=\"" + ResourceRef.Url("~" + gc[2].Value)+ "\">" + gc[1].Value + "</a>");
                        }
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// 统一的格式化货币输出方式
        /// </summary>
        /// <param name="o"></param>
        /// <param name="isShowCurrencySign">是否显示货币符号，标识￥</param>
        /// <returns></returns>
        public static string FormatCurrency(object o, bool isShowCurrencySign = true, bool showZeroWithEmpty = false)
        {
            // A null value always returns an empty string, whatever the flags are.
            if (o == null) return string.Empty;
            if (showZeroWithEmpty)
            {
                // When the value cannot be converted, money stays 0. With showZeroWithEmpty set,
                // both zero and unconvertible values therefore return an empty string.
                decimal money = 0;
                try
                {
                    money = Convert.ToDecimal(o);
                }
                catch
                {
                }
                if (money == 0) return string.Empty;
            }
            // C2 uses the current culture's currency symbol. Objects that are not IFormattable,
            // such as strings, are written as their plain text for both formats.
            if (isShowCurrencySign)
                return string.Format("{0:C2}", o);
            // N2 adds group separators, which are then stripped, so 1234.5 becomes "1,234.50" and
            // then "1234.50".
            return string.Format("{0:N2}", o).Replace(",", "");
        }

        /// <summary>
        /// 统一的html输出方式
        /// </summary>
        /// <param name="html"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public static string OutputHTML(string html, CrmBizObjectType? objectType)
        {
            // A null or blank html is returned unchanged.
            if (!string.IsNullOrWhiteSpace(html))
            {
                string reReplace = "javascript\\:openBBsTopic2\\(\\'(.*)\\',\\'.*\\'\\)";
                string reReplace2 = "<(h\\d{1}).*>.*</(h\\d{1})>";
                //将其中的p转换为div
                if (objectType == CrmBizObjectType.CompanyNews)
                {
                    html = html.Replace("<p", "<div").Replace("<P", "<div").Replace("</p>", "</div>").Replace("</P>", "</div>");
                }
                else
                {
                    html = html.Replace("\r\n", "<br />").Replace("<p", "<div").Replace("<P", "<div").Replace("</p>", "</div>").Replace("</P>", "</div>");
                }
                //将讨论区主题的超链接替换为移动版的详情页地址
                Regex reg = new Regex(reReplace, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                MatchCollection mc = reg.Matches(html);
                foreach (Match m in mc)
                {
                    GroupCollection gc = m.Groups;
                    html = html.Replace(gc[0].Value, ResourceRef.Url("~/m/CompanyPlatform/ViewNewsDetail/") + gc[1].Value);
                }
                //将标题标签替换为div
                reg = new Regex(reReplace2, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                mc = reg.Matches(html);
                foreach (Match m in mc)
                {
                    GroupCollection gc = m.Groups;
                    for (int i = 1; i < gc.Count; i++)
                    {
                        html = html.Replace(gc[i].Value, "div");
                    }
                }

                //发布信息中处理：内容中有图片的情况。：如/CRM/uploaded/20110816165138/IMG_6060.JPG
                //替换操作，如果路径还原为~/的，则显示的时候可行
                html = LocalImageDecode(html);
            }

            return html;
        }

        /// <summary>
        /// 构建评论模块的ViewBag
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <param name="showTitle"></param>
        /// <returns></returns>
        public static ViewDataDictionary BuildCommentViewBag(CrmBizObjectType bizType, string CoObjectTypeID, bool showTitle = true)
        {
            // Returns a fresh dictionary holding only the keys CoObjectType, CoObjectTypeID and
            // showTitle. showTitle defaults to true when it is not passed.
            ViewDataDictionary viewBag = new ViewDataDictionary();
            viewBag.Add("CoObjectType", bizType);
            viewBag.Add("CoObjectTypeID", CoObjectTypeID);
            viewBag.Add("showTitle", showTitle);
            return viewBag;
        }

    }
}
