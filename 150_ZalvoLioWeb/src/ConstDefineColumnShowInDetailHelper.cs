/*
 * Renders configurable field settings as HTML for detail pages. The DataRow overload writes one
 * label/value block per setting and gets each value through GetFieldValue, which checks that the
 * row has the column and then asks BindField for a display string. The ProductInfo overload builds
 * table rows of inputs, dropdowns and textareas for product basic or extended data, reading values
 * by reflection. In both overloads a CrmCustomException is rethrown unchanged, and any other
 * exception is rethrown as a ProgramException carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using ZalvoLio.Model;
using System.Reflection;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 基本常量对象自定义字段在详细信息中的帮助类
    /// </summary>
    public static class ConstDefineColumnShowInDetailHelper
    {
        /// <summary>
        /// 解释自定义字段返回HTML
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string GetColumnByCustomDefine(List<ConstDefineCustomSettingInfo> list, DataRow dr)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                if (list != null)
                {
                    // Output keeps the order of the settings list. The label (TagObjectValue) goes
                    // into the HTML unencoded; only the bound value is HTML-encoded. The middle
                    // span carries the setting's TagObjectName as its id and is left empty. A null
                    // list gives an empty string.
                    for (int i = 0; i < list.Count; i++)
                    {
                        sb.Append("<div><span class=\"infoColR\">" + list[i].TagObjectValue +
                                  "：</span><span class=\"infoColR\" id=\"" + list[i].TagObjectName + "\">" +
                                  "</span><span>" + HttpUtility.HtmlEncode(GetFieldValue(list, dr, i)) + "</span></div>\r\n");
                    }
                }
                return sb.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                // Only the message of the original exception is kept; its stack trace and inner
                // exception are dropped.
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 商品详细信息的基本信息或者扩展资料在文本框输入模式下的HTML返回
        /// </summary>
        /// <param name="list">字段集合</param>
        /// <param name="fieldType">基本信息MODE为“general”&gt;扩展资料MODE为“ext”</param>
        /// <returns></returns>
        public static string GetColumnByCustomDefine(List<ConstDefineCustomSettingInfo> list, string fieldType, ProductInfo pi)
        {
            try
            {
                string[] fieldNames = null;
                // fieldNames is the set of TagObjectName values this mode will render. Settings
                // whose TagObjectName is not in the set produce no output.
                if (fieldType == "general")
                {
                    fieldNames = new string[] { 
                        "TAG_COMMODITY_NAME",
                        "TAG_COMMODITY_CLASSIFICATION3",
                        "TAG_COMMODITY_FIELD2",
                        "TAG_COMMODITY_SERIALNUMBER",
                        "TAG_COMMODITY_FIELD5",
                        "TAG_COMMODITY_FIELD1",
                        "TAG_COMMODITY_PRICE",
                        "TAG_COMMODITY_UNIT",
                        "TAG_COMMODITY_CLASSIFICATION2",
                        "成本单价",
                        "TAG_COMMODITY_FIELD3",
                        "TAG_COMMODITY_CLASSIFICATION1",
                        "TAG_COMMODITY_COSTROUND",
                        "TAG_COMMODITY_REPAIRROUND",
                        "TAG_COMMODITY_DESCRIPTION",
                        "TAG_COMMODITY_FIELD4",
                        "TAG_COMMODITY_MODIFYDATE",
                        "TAG_COMMODITY_CREATEDATE",
                        "保修期单位",
                        "消费周期单位",
                        "归属部门",
                        "产品分类"
                    };
                }
                else if (fieldType == "ext")
                {
                    fieldNames = new string[] { "扩展资料1", "扩展资料2", "扩展资料3", "扩展资料4", "扩展资料5", "扩展资料6", "扩展资料7", "扩展资料8", "扩展资料9", "扩展资料10" };
                }
                // With no product, every text input and textarea is empty and each dropdown gets
                // "0" as its selected value.
                Type type = pi == null ? null : pi.GetType();
                StringBuilder sb = new StringBuilder();
                // The outer loop follows the settings list, so rows come out in list order, not
                // array order. The names in each array are distinct, so each setting matches at
                // most one name and yields at most one row.
                foreach (ConstDefineCustomSettingInfo model in list)
                {
                    // Each value is read by reflection from the ProductInfo property named by
                    // CoTableField. If no such property exists, GetProperty returns null and the
                    // call throws. That exception is wrapped as a ProgramException.
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                        // The product-name row also opens a photo cell with rowspan 10. That cell
                        // sits beside the rows that follow it.
                        if (model.TagObjectName == "TAG_COMMODITY_NAME" && model.TagObjectName == fieldNames[i])// 品名---特殊应对
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            sb.AppendFormat("<td><input type=\"text\" value=\"{0}\" id=\"{1}\" name=\"{1}\" class=\"textbox1 baseinfo\" /></td>\r\n"
                            , type == null ? "" : HttpUtility.HtmlEncode(Convert.ToString(type.GetProperty(model.CoTableField).GetValue(pi, null)))
                            , model.CoTableField);
                            sb.Append("<td class=\"photo\" rowspan=\"10\" valign=\"top\">\r\n");
                            sb.Append("<img style=\"margin-left:5px;\" src=\"" + ResourceRef.ImageUrl("imgs/nophoto.gif") + "\" />\r\n");
                            sb.Append("<div class=\"buttons\">\r\n");
                            sb.Append("<a href=\"javascript:void(0)\">上传</a>\r\n");
                            sb.Append("<a href=\"javascript:void(0)\">删除</a>\r\n");
                            sb.Append("</div>\r\n");
                            sb.Append("</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (model.TagObjectName == fieldNames[i] && model.TagObjectName == "TAG_COMMODITY_CLASSIFICATION1")
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            // The selected value comes from the property named CoTableField with
                            // every "Name" substring removed; for example, a field "XName" reads
                            // property "X". This branch and the next two all have the same
                            // structure and differ only in the enum type and the control name.
                            sb.Append("<td>" + CrmCommonWidgets.ShowDynamicEnumList(EnumType.ProductType, "ProductType", 3, type == null ? "0" : type.GetProperty(model.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString(), 132, false, false) + "</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (model.TagObjectName == fieldNames[i] && model.TagObjectName == "TAG_COMMODITY_CLASSIFICATION2")
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            sb.Append("<td>" + CrmCommonWidgets.ShowDynamicEnumList(EnumType.ProductClass, "ProductClass", 4, type == null ? "0" : type.GetProperty(model.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString(), 132, false, false) + "</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (model.TagObjectName == fieldNames[i] && model.TagObjectName == "TAG_COMMODITY_CLASSIFICATION3")
                        {
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            sb.Append("<td>" + CrmCommonWidgets.ShowDynamicEnumList(EnumType.ProductInventoryMethod, "ProductInventoryMethod", 5, type == null ? "0" : type.GetProperty(model.CoTableField.Replace("Name", "")).GetValue(pi, null).ToString(), 132, false, false) + "</td>\r\n");
                            sb.Append("</tr>\r\n");
                        }
                        else if (model.TagObjectName == fieldNames[i] && fieldType == "general")
                        {
                            // These general-mode text inputs have an id but no name attribute,
                            // unlike the product-name input and the ext textareas.
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            sb.AppendFormat("<td><input type=\"text\" value=\"{0}\" id=\"{1}\" class=\"textbox1 baseinfo\" /></td>\r\n"
                                , type == null ? "" : HttpUtility.HtmlEncode(Convert.ToString(type.GetProperty(model.CoTableField).GetValue(pi, null)))
                                , model.CoTableField);
                            sb.Append("</tr>\r\n");
                        }
                        else if (model.TagObjectName == fieldNames[i] && fieldType == "ext")
                        {
                            // Extended fields are rendered as textareas. The encoded value goes in
                            // the element body, and CoTableField is used as both the id and the
                            // name.
                            sb.Append("<tr>");
                            sb.Append("<td class=\"tdhead\">" + model.TagObjectValue + "：</td>\r\n");
                            sb.AppendFormat("<td><textarea id=\"{0}\" name=\"{0}\" class=\"textbox1 extinfo\">{1}</textarea></td>\r\n"
                                , model.CoTableField
                                , type == null ? "" : HttpUtility.HtmlEncode(Convert.ToString(type.GetProperty(model.CoTableField).GetValue(pi, null))));
                            sb.Append("</tr>\r\n");
                        }
                    }
                }
                return sb.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 配置式显示字段值
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dr"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static string GetFieldValue(List<ConstDefineCustomSettingInfo> list, DataRow dr, int i)
        {
            // The rename is written into the shared setting object. Because of that, it stays in
            // place for later calls that use the same list.
            if (list[i].CoTableField == "WFDuty")
            {
                list[i].CoTableField = "WorkFllowPostString";
            }
            // When the row has no column for the field, the result is an empty string, and
            // BindField is not called.
            if (dr.Table.Columns.Contains(list[i].CoTableField))
            {
                return BindField(list[i], dr);
            }
            return "";
        }

        /// <summary>
        /// 配置式显示字段值，BindField函数的重载
        /// </summary>
        /// <param name="model"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private static string BindField(ConstDefineCustomSettingInfo model, DataRow row)
        {
            // Any case that no branch below sets falls through and returns an empty string.
            string returnValue = "";
            // This branch is chosen by TagObjectName rather than CoTableField. It reads the Marry
            // and IsBorn columns directly, so both must exist in the row. For example, Marry "1"
            // with IsBorn "1" gives "已婚/已育", and Marry "0" with IsBorn "0" gives "未婚". A Marry
            // value other than "0" or "1" gives an empty string.
            if (model.TagObjectName == "婚育状况")
            {
                if (row["Marry"].ToString() == "1")//已婚
                {
                    returnValue = "已婚";
                    if (row["IsBorn"].ToString() == "1")//已育
                    {
                        returnValue += "/已育";
                    }
                }
                else if (row["Marry"].ToString() == "0")//未婚
                {
                    returnValue = "未婚";
                    if (row["IsBorn"].ToString() == "1")//已育
                    {
                        returnValue += "/已育";
                    }
                }
            }
            else if (model.CoTableField == "WFDuty")
            {
                return row["WorkFllowPostNameString"].ToString();
            }
            else if (model.CoTableField == "Gender")
            {
                // Only the exact string "Male" maps to the male label. Every other value,
                // including an empty one, maps to the female label.
                if (row["Gender"].ToString() == "Male")
                {
                    returnValue = "男";
                }
                else
                {
                    returnValue = "女";
                }
            }
            else if (model.CoTableField == "ResidenceRank")
            {
                // Only "0" maps to the agricultural label; every other value, including empty,
                // maps to the non-agricultural label.
                if (row["ResidenceRank"].ToString() == "0")
                {
                    returnValue = "农业";
                }
                else
                {
                    returnValue = "非农业";
                }
            }
            else if (model.CoTableField == "Birthday" || model.CoTableField == "InDate" || model.CoTableField == "GraduateDate")
            {
                DateTime date;
                // Parsing follows the current culture. Values that don't parse become an empty
                // string. Parsed dates are shown as yyyy-MM-dd.
                if (DateTime.TryParse(row[model.CoTableField].ToString(), out date))
                {
                    string str = date.ToString("yyyy-MM-dd");
                    // A stored 1900-01-01 is shown as blank.
                    if (str == "1900-01-01") return "";
                    return str;
                }
                return "";
            }
            else
            {
                // Every other field is shown as the column's raw ToString(). A DBNull becomes an
                // empty string.
                returnValue = row[model.CoTableField].ToString();
            }

            return returnValue;
        }
    }

}
