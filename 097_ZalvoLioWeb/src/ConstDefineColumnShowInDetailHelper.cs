/*
 * Turns custom field settings into HTML fragments for detail and edit pages. The first
 * GetColumnByCustomDefine overload walks the settings and asks GetFieldValue for each value in a
 * DataRow. GetFieldValue checks that the column exists and then hands off to BindField, which maps
 * codes, dates and numbers to display strings. The page-based overload instead reads ProductInfo
 * properties by reflection, named by each setting's CoTableField, and emits table rows with
 * inputs, dropdowns or textareas. Both overloads let CrmCustomException pass through unchanged and
 * wrap any other exception in ProgramException carrying only its message.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 根据自定义配置，显示字段
    /// </summary>
    public static class ConstDefineColumnShowInDetailHelper
    {

        /// <summary>
        /// 根据字段自定义名称，显示字段
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string GetColumnByCustomDefine(List<ConstDefineCustomSettingInfo> list, DataRow dr)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A null list yields an empty string, and the row is not read at all.
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Each setting gives one div: a label from TagObjectValue, an empty span
                        // whose id is TagObjectName, and the HTML-encoded value. Only the value is
                        // encoded, and the output follows list order.
                        sb.Append("<div><span class=\"infoColR\">" + list[i].TagObjectValue + "：</span><span class=\"infoColR\" id=\"" + list[i].TagObjectName + "\"></span><span>" + HttpUtility.HtmlEncode(GetFieldValue(list, dr, i)) + "</span></div>\r\n");
                    }
                }

                return sb.ToString();
            }
            catch (CrmCustomException)
            { throw; }
            catch (Exception ex)
            {
                // The new exception keeps only the message, so the original exception type and
                // stack trace are not carried along.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据字段自定义名称，显示字段
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string GetColumnByCustomDefine(System.Web.Mvc.WebViewPage page, List<ConstDefineCustomSettingInfo> list, string fieldType, ProductInfo pi)
        {
            try
            {
                 
                string[] arr = null;
                // fieldType decides which tag names may render, "general" or "ext". For any other
                // value arr stays null, so a non-empty list fails at arr.Length and surfaces as
                // ProgramException.
                if (fieldType == "general")//通用属性
                {
                    arr = new string[] { "TAG_COMMODITY_NAME", "TAG_COMMODITY_CLASSIFICATION3","TAG_COMMODITY_FIELD2", "TAG_COMMODITY_SERIALNUMBER", 
                                        "TAG_COMMODITY_FIELD5", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_UNIT", "TAG_COMMODITY_CLASSIFICATION2",  "成本单价",
                                        "TAG_COMMODITY_FIELD3", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_COSTROUND", "TAG_COMMODITY_REPAIRROUND", "TAG_COMMODITY_DESCRIPTION", 
                                        "TAG_COMMODITY_FIELD4", "TAG_COMMODITY_MODIFYDATE",  "TAG_COMMODITY_CREATEDATE","保修期单位", "消费周期单位", "归属部门", "产品分类"};
                }
                else if(fieldType == "ext")//扩展属性
                {
                    arr = new string[] { "扩展资料1", "扩展资料2", "扩展资料3", "扩展资料4", "扩展资料5", "扩展资料6", "扩展资料7", "扩展资料8", "扩展资料9", "扩展资料10" };
                }

                // With no product, t is null and every field renders empty, with "0" as the
                // selected dropdown value, so the same method builds a blank form.
                Type t = pi != null ? pi.GetType() : null;
                
                StringBuilder sb = new StringBuilder();
                // Each setting is matched against arr. A setting whose TagObjectName is not in arr
                // adds nothing, and rows come out in list order, not arr order. A null list throws
                // here.
                foreach (ConstDefineCustomSettingInfo item in list)//显示key的值
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // The special tags are tested before the general and ext fallbacks, so
                        // they never also get a plain textbox row.
                        if (item.TagObjectName == "TAG_COMMODITY_NAME" && item.TagObjectName == arr[i])
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">"+ item.TagObjectValue +"：</td>\r\n");
                            // The property named by CoTableField must exist on ProductInfo,
                            // otherwise the call throws and the whole form fails; a null value
                            // renders empty.
                            sb.AppendFormat("<td><input type=\"text\" value=\"{0}\" id=\"{1}\" name=\"{1}\" class=\"textbox1 baseinfo\" /></td>\r\n", 
                                            t != null ? HttpUtility.HtmlEncode(Convert.ToString(t.GetProperty(item.CoTableField).GetValue(pi, null))) : "", item.CoTableField);
                            // The photo cell spans ten rows: this one and the nine rows emitted
                            // after it.
                            sb.Append("<td class=\"photo\" rowspan=\"10\" valign=\"top\">\r\n");
                            sb.Append("<img style=\"margin-left:5px;\" src=\""+ ResourceRef.ImageUrl("imgs/nophoto.gif", true) +"\" />\r\n");
                            sb.Append("<div class=\"buttons\">\r\n");
                            sb.Append("<a href=\"javascript:void(0)\">上传</a>\r\n");
                            sb.Append("<a href=\"javascript:void(0)\">删除</a>\r\n");
                            sb.Append("</div>\r\n");
                            sb.Append("</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (item.TagObjectName == arr[i] && item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION1")//产品类型
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + item.TagObjectValue + "：</td>\r\n");
                            // The selected value comes from the property named by CoTableField
                            // with every "Name" removed; for example, a field "TypeName" would
                            // read property "Type". A null property value makes ToString throw,
                            // which then becomes ProgramException.
                            sb.Append("<td>"+ CrmCommonWidgets.ShowDynamicEnumList(page, EnumType.ProductType, "ProductType", 3, t != null ? t.GetProperty(item.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString() : "0", 132) +"</td>\r\n");
                            sb.Append("</tr>\r\n");

                        }
                        else if (item.TagObjectName == arr[i] && item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION2")//产品类别
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + item.TagObjectValue + "：</td>\r\n");
                            sb.Append("<td>"+ CrmCommonWidgets.ShowDynamicEnumList(page, EnumType.ProductClass, "ProductClass", 4, t != null ? t.GetProperty(item.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString() : "0", 132) +"</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (item.TagObjectName == arr[i] && item.TagObjectName == "TAG_COMMODITY_CLASSIFICATION3")//存货属性
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + item.TagObjectValue + "：</td>\r\n");
                            sb.Append("<td>"+ CrmCommonWidgets.ShowDynamicEnumList(page, EnumType.ProductInventoryMethod, "ProductInventoryMethod", 5, t != null ? t.GetProperty(item.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString() : "0", 132) +"</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (item.TagObjectName == arr[i] && fieldType == "general")// 普通通用字段显示
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + item.TagObjectValue + "：</td>\r\n");
                            sb.AppendFormat("<td><input type=\"text\" value=\"{0}\" id=\"{1}\" class=\"textbox1 baseinfo\" /></td>\r\n",
                                            t != null ? HttpUtility.HtmlEncode(Convert.ToString(t.GetProperty(item.CoTableField).GetValue(pi, null))) : "", item.CoTableField);
                            sb.Append("</tr>\r\n");
                        }
                        else if (item.TagObjectName == arr[i] && fieldType == "ext")// 扩展字段显示
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + item.TagObjectValue + "：</td>\r\n");
                            // The encoded product value is written as the textarea's content.
                            sb.AppendFormat("<td><textarea id=\"{0}\" name=\"{0}\" class=\"textbox1 extinfo\">{1}</textarea></td>\r\n",
                                item.CoTableField, t != null ? HttpUtility.HtmlEncode(Convert.ToString(t.GetProperty(item.CoTableField).GetValue(pi, null))) : "");
                            sb.Append("</tr>\r\n");
                        }
                    }
                }
                return sb.ToString();
            }
            catch (CrmCustomException)
            { throw; }
            catch (Exception ex)
            {
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取显示列表的字段值
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string GetFieldValue(List<ConstDefineCustomSettingInfo> list, DataRow dr, int i)
        {
            // The setting object is changed in place, so the caller's list keeps
            // WorkFllowPostString for later calls, and the column check and BindField both use the
            // new name.
            if (list[i].CoTableField == "WFDuty")
            {
                list[i].CoTableField = "WorkFllowPostString";
            }

            // 添加对表中列的检查，避免在 DataTable 上调用索引器时参数超出范围。
            if (dr.Table.Columns.Contains(list[i].CoTableField))
            {
                // Only CoTableField is checked here. BindField may also read fixed columns such as
                // Marry, IsBorn, Combox1Name or Combox2Name, which must exist or the DataRow
                // indexer throws.
                return BindField(list[i], dr);
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 显示在详细页的字段
        /// </summary>
        /// <param name="model"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private static string BindField(ConstDefineCustomSettingInfo model, DataRow row)
        {
            string value = "";

            // The marital-status case is chosen by tag name before any CoTableField test. Marry
            // "1" with IsBorn "1" gives "已婚/已育", and a Marry value other than "0" or "1" leaves
            // the text empty.
            if (model.TagObjectName == "婚育状况")
            {
                if (row["Marry"].ToString() == "1")
                {
                    value = "已婚";
                    if (row["IsBorn"].ToString() == "1")
                    {
                        value += "/已育";
                    }
                }
                else if (row["Marry"].ToString() == "0")
                {
                    value = "未婚";
                    if (row["IsBorn"].ToString() == "1")
                    {
                        value += "/已育";
                    }
                }
            }
            else 
            {
                if (model.CoTableField == "WFDuty")
                {
                    return row["WorkFllowPostNameString"].ToString();
                }
                if (model.CoTableField == "Gender")
                {
                    // Any value other than exactly "Male", including an empty one, is shown as
                    // female.
                    if (row["Gender"].ToString() == "Male")
                    {
                        value = "男";
                    }
                    else
                    {
                        value = "女";
                    }
                }
                else if (model.CoTableField == "ResidenceRank")
                {
                    // Only "0" counts as agricultural; any other value, including an empty one,
                    // shows the non-agricultural text.
                    if (row["ResidenceRank"].ToString() == "0")
                    {
                        value = "农业";
                    }
                    else
                    {
                        value = "非农业";
                    }
                }
                else if (model.CoTableField == "Birthday" || model.CoTableField == "InDate" || model.CoTableField=="GraduateDate")
                {
                    DateTime date;
                    // Text that does not parse gives an empty string. Parsing follows the current
                    // culture.
                    if (DateTime.TryParse(row[model.CoTableField].ToString(), out date))
                    {
                        string val= date.ToString("yyyy-MM-dd");
                        // 1900-01-01 is treated as no date, so a stored "1900-01-01 00:00:00"
                        // renders as empty.
                        if (val == "1900-01-01")
                        { return ""; }
                        return val;
                    }
                    else
                    { return "";}
                }
                else if (model.TagObjectName == "TAG_Activity_Num1" || model.TagObjectName == "TAG_Activity_Num2" || model.TagObjectName == "TAG_Activity_Num3" || model.TagObjectName == "TAG_Activity_Num4" || model.TagObjectName == "TAG_Activity_Num5")
                {
                    decimal num;
                    // Text that does not parse as a decimal, such as an empty DBNull value,
                    // returns an empty string.
                    if (decimal.TryParse(row[model.CoTableField].ToString(), out num))
                    {
                        // N2 uses the current culture with two decimals and group separators; for
                        // example, 1234.5 becomes "1,234.50" under en-US.
                        return num.ToString("N2");
                    }
                    else
                    { return ""; }
                }

                else if (model.TagObjectName == "TAG_Activity_Commbox1")
                {
                    // Dropdown tags read a fixed display-name column instead of the column named
                    // by CoTableField.
                    return row["Combox1Name"].ToString();
                }
                else if (model.TagObjectName == "TAG_Activity_Commbox2")
                {
                    return row["Combox2Name"].ToString();
                }
                else if (model.TagObjectName == "TAG_Activity_DateTime1" || model.TagObjectName == "TAG_Activity_DateTime2")
                {
                    DateTime date;
                    if(DateTime.TryParse(row[model.CoTableField].ToString(), out date))
                    {
                        // Unlike the Birthday, InDate and GraduateDate branch, 1900-01-01 is shown
                        // as a date here rather than blanked.
                        return date.ToString("yyyy-MM-dd");
                    }
                    else
                    { return ""; }
                }
                else
                {
                    // Any other field shows the raw column text, and DBNull becomes an empty
                    // string.
                    value = row[model.CoTableField].ToString();
                }
            }
            return value;

        }
    }
}
