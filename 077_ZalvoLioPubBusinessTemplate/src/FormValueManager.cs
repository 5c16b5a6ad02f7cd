/*
 * Reads, writes and deletes the stored values of dynamic forms by passing each request to one
 * data-access object and reshaping its results. Reads turn the returned DataTable or DataSet into
 * dictionaries, lists or MobileFormInfo objects, with the cell values changed to strings. Writes
 * either pack a name/value dictionary into an XML document or pass caller-built XML strings
 * through. They also pass the current user's TypeID to the data layer. Every public method handles
 * errors the same way: CrmCustomException propagates unchanged, and any other exception is logged
 * and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 表单值操作类
    /// </summary>
    public class FormValueManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and shared by every method of this instance, so all
        /// reads and writes go through the same data-access object.
        /// </summary>
        FormValueManageDAL DAL;

        /// <summary>
        /// The login info goes to the base class, which exposes it as CurrentUserInfo; writes take
        /// TypeID from it, and the template-based SetValue passes it on to FormManage.
        /// </summary>
        public FormValueManager(LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo)
        {
            DAL = new FormValueManageDAL();
        }

        /// <summary>
        /// 获取表单值
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <param name="templateid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                // Only the first row of the result is used, even if the query returns more.
                DataTable dt = DAL.SelectValue(fieldtype, templateid, coObjectId, datatype);
                // If the data layer returns null, the method returns an empty dictionary with no
                // keys at all.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataColumn col in dt.Columns)
                        {
                            // Values are stored as strings, and a database null becomes an empty
                            // string because DBNull.ToString returns String.Empty.
                            result.Add(col.ColumnName, dt.Rows[0][col.ColumnName].ToString());
                        }
                    }
                    else
                    {
                        // With columns but no rows, every column name is still added with a null
                        // value, so callers can tell "no saved row" (null) from "saved but empty"
                        // ("").
                        foreach (DataColumn col in dt.Columns)
                        {
                            result.Add(col.ColumnName, null);
                        }
                    }
                }

                return result;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged so that their type and message reach
                // the caller; this is the same in every method below.
                throw;
            }
            catch (Exception ex)
            {
                // The log gets the full exception text including the stack trace, but the
                // ProgramException thrown to the caller carries only the original message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据对象类别类别Id字符串获取表单值
        /// </summary>
        public List<Dictionary<string, object>> GetValueByTypeIdArrStr(FormFieldType fieldtype, int templateid, string coObjectIdArrStr, FormDataType datatype)
        {
            try
            {
                List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
                // The id string is passed to the data layer unchanged, and each row of the result
                // becomes one dictionary in the returned list, in row order.
                DataTable dt = DAL.SelectValueByTypeIdArrStr(fieldtype, templateid, coObjectIdArrStr, datatype);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Dictionary<string, object> obj = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            string colValue = "";
                            // Date columns are cut to a yyyy-MM-dd string, so the time part is
                            // dropped; an empty cell stays "".
                            if (col.DataType == typeof(DateTime))
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                                colValue = !string.IsNullOrWhiteSpace(colValue) ? Convert.ToDateTime(colValue).ToString("yyyy-MM-dd") : "";
                            }
                            else if (col.DataType == typeof(Int16) || col.DataType == typeof(Int32) || col.DataType == typeof(Int64) || col.DataType == typeof(Int32)
                                || col.DataType == typeof(Decimal) || col.DataType == typeof(Double) || col.DataType == typeof(Single))
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                                // N2 adds group separators, which Replace then removes; for
                                // example 1234.5 becomes "1,234.50" and then "1234.50". Parsing
                                // and formatting both use the current culture.
                                colValue = !string.IsNullOrWhiteSpace(colValue) ? double.Parse(colValue).ToString("N2").Replace(",", "") : "";
                            }
                            else
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                            }
                            obj.Add(col.ColumnName, colValue);
                        }
                        // This test is false only when the table has no columns, so in practice
                        // every row yields an entry.
                        if (obj.Keys.Count > 0)
                        {
                            result.Add(obj);
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据对象类别类别Id字符串获取表单值
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> GetDictValueByTypeIdArrStr(FormFieldType fieldtype, int templateid, string coObjectIdArrStr, FormDataType datatype)
        {
            try
            {
                Dictionary<string, Dictionary<string, object>> result = new Dictionary<string, Dictionary<string, object>>();
                // This uses the same query as GetValueByTypeIdArrStr, but the result is keyed by
                // each row's CoObjectTypeID instead of being a list.
                DataTable dt = DAL.SelectValueByTypeIdArrStr(fieldtype, templateid, coObjectIdArrStr, datatype);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Dictionary<string, object> obj = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            string colValue = "";
                            // Cells are converted exactly as in GetValueByTypeIdArrStr: dates to
                            // yyyy-MM-dd, numbers to two decimals without separators, and
                            // everything else via ToString.
                            if (col.DataType == typeof(DateTime))
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                                colValue = !string.IsNullOrWhiteSpace(colValue) ? Convert.ToDateTime(colValue).ToString("yyyy-MM-dd") : "";
                            }
                            else if (col.DataType == typeof(Int16) || col.DataType == typeof(Int32) || col.DataType == typeof(Int64) || col.DataType == typeof(Int32)
                                || col.DataType == typeof(Decimal) || col.DataType == typeof(Double) || col.DataType == typeof(Single))
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                                colValue = !string.IsNullOrWhiteSpace(colValue) ? double.Parse(colValue).ToString("N2").Replace(",", "") : "";
                            }
                            else
                            {
                                colValue = dt.Rows[i][col.ColumnName].ToString();
                            }
                            obj.Add(col.ColumnName, colValue);
                        }
                        // The result must contain a CoObjectTypeID column; if it does not, the
                        // indexer throws, and the error comes back as ProgramException. When
                        // several rows share one id, the first row is kept and later ones are
                        // skipped.
                        if (obj.Keys.Count > 0 && !result.ContainsKey(dt.Rows[i]["CoObjectTypeID"].ToString()))
                        {
                            result.Add(dt.Rows[i]["CoObjectTypeID"].ToString(), obj);
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据客户获取表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="isCoForm"></param>
        /// <param name="valueid"></param>
        /// <returns></returns>
        public List<MobileFormInfo> GetMobileCustomerValue(int formid, string coObjectId, FormDataType datatype, bool isCoForm = false, int valueid = 0)
        {
            try
            {
                List<MobileFormInfo> mobileFormInfos = new List<MobileFormInfo>();
                // isCoForm and valueid are passed straight to the data layer; with the defaults
                // false and 0 the caller needs only a form id, object id and data type.
                DataTable dt = DAL.SelectMobileCustomerValue(formid, coObjectId, datatype, isCoForm, valueid);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row is turned into a MobileFormInfo by that type's DataRow
                        // constructor; a null table gives an empty list.
                        mobileFormInfos.Add(new MobileFormInfo(dr));
                    }
                }
                return mobileFormInfos;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据客户获取表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="isCoForm"></param>
        /// <param name="valueid"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetCustomerValue(int formid, string coObjectId, FormDataType datatype, bool isCoForm = false, int valueid = 0)
        {
            try
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                // This has the same result shape as GetValue, but it looks the form up by formid
                // and passes isCoForm and valueid to the query.
                DataTable dt = DAL.SelectCustomerValue(formid, coObjectId, datatype, isCoForm, valueid);
                if (dt != null)
                {
                    // As in GetValue, only the first row counts, and an empty table yields each
                    // column mapped to null.
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataColumn col in dt.Columns)
                        {
                            result.Add(col.ColumnName, dt.Rows[0][col.ColumnName].ToString());
                        }
                    }
                    else
                    {
                        foreach (DataColumn col in dt.Columns)
                        {
                            result.Add(col.ColumnName, null);
                        }
                    }
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取明细表值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="masterid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        public Dictionary<string, DataTable> GetDetailValue(int formid, int masterid, string coObjectId, FormDataType datatype)
        {
            try
            {
                Dictionary<string, DataTable> result = new Dictionary<string, DataTable>();
                // The data layer returns one table per detail section, and the returned dictionary
                // holds the DataTable objects themselves.
                DataSet ds = DAL.SelectDetailValue(formid, masterid, coObjectId, datatype);
                if (ds != null && ds.Tables.Count > 0)
                {
                    String key = String.Empty;
                    foreach (DataTable dt in ds.Tables)
                    {
                        // Tables with no rows are left out, because the key is read from the first
                        // row.
                        if (dt.Rows.Count > 0)
                        {
                            // The key is "Detail" followed by the row's Prefix value, so a Prefix
                            // of "A" gives "DetailA"; every non-empty table must have a Prefix
                            // column.
                            key = string.Format("Detail{0}", dt.Rows[0]["Prefix"].ToString());
                            // If two tables share a Prefix, the first one is kept and the later
                            // one is dropped.
                            if (!result.ContainsKey(key))
                            {
                                result.Add(key, dt);
                            }
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable GetMobileDetailValue(int formid, int masterid, string coObjectId, FormDataType datatype, out Dictionary<string, string[]> fieldProperty)
        {
            try
            {
                // This is a pass-through: the table and the fieldProperty out value both come
                // straight from the data layer, with no reshaping here.
                return DAL.SelectMobileDetailValue(formid, masterid, coObjectId, datatype, out fieldProperty);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置表单值
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <param name="templateid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="propertys"></param>
        public void SetValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype, Dictionary<string, object> propertys)
        {
            try
            {
                // A null or empty dictionary does nothing, and no form lookup takes place.
                if (propertys != null && propertys.Keys.Count > 0)
                {
                    FormManage formMg = new FormManage(this.CurrentUserInfo);
                    // The form id is found from the field type and template id; if no form
                    // matches, nothing is written and no error is raised.
                    FormInfo form = formMg.GetForm(fieldtype, templateid);
                    if (form != null)
                    {
                        // This calls the form-id overload with its defaults (checkRepeat true,
                        // valueId null, isForLog false), and its return value is dropped.
                        SetValue(form.ID, coObjectId, datatype, propertys);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="propertys"></param>
        /// <param name="checkRepeat"></param>
        /// <param name="valueId"></param>
        /// <param name="isForLog"></param>
        /// <returns></returns>
        public int SetValue(int formid, string coObjectId, FormDataType datatype, Dictionary<string, object> propertys, bool checkRepeat=true, int? valueId=null, bool isForLog = false)
        {
            try
            {
                // With no properties the data layer is not called and 0 is returned; otherwise the
                // return value is whatever UpdateValue reports.
                if (propertys != null && propertys.Keys.Count > 0)
                {
                    // The 512 is only a starting capacity; the builder grows as needed.
                    StringBuilder xmlvalue = new StringBuilder(512);
                    // The XML looks like
                    // <Root><Field><Name>..</Name><Value>..</Value></Field>...</Root>, with one
                    // Field for each dictionary entry, in the dictionary's enumeration order.
                    xmlvalue.Append("<Root>");
                    foreach (var item in propertys)
                    {
                        // Both name and value go inside CDATA, so characters such as < and & need
                        // no escaping; CDataText deals only with the "]]>" sequence that would
                        // close the section.
                        xmlvalue.AppendFormat("<Field><Name><![CDATA[{0}]]></Name><Value><![CDATA[{1}]]></Value></Field>", CDataText(item.Key), CDataText(item.Value));
                    }
                    xmlvalue.Append("</Root>");
                    // TypeID comes from the logged-in user, not from the caller; checkRepeat,
                    // valueId and isForLog are passed through unchanged.
                    return DAL.UpdateValue(CurrentUserInfo.TypeID, formid, coObjectId, datatype, xmlvalue.ToString(), checkRepeat, valueId, isForLog);
                }
                return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 将值转为可放入 CDATA 段的文本
        /// </summary>
        private static string CDataText(object value)
        {
            // A null value becomes an empty string, so a null in the dictionary is written as an
            // empty Value element.
            string text = value == null ? string.Empty : value.ToString();
            // Each "]]>" closes the current CDATA section after "]]" and opens a new one that
            // starts with ">". For example, "x]]>y" becomes "x]]]]><![CDATA[>y", which an XML
            // parser reads back as "x]]>y".
            return text.Replace("]]>", "]]]]><![CDATA[>");
        }

        /// <summary>
        /// 设置表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="masterId"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="valueXML"></param>
        public void SetDetailValues(int formid, int masterId, string coObjectId, FormDataType datatype, params string[] valueXML)
        {
            try
            {
                // A formid of zero or less makes the call do nothing, and no error is raised.
                if (formid > 0)
                {
                    // The XML strings are passed to the data layer unchanged; unlike SetValue,
                    // this method does no CDATA wrapping, so any escaping is up to the caller.
                    DAL.UpdateDetailValues1(CurrentUserInfo.TypeID, formid, masterId, coObjectId, datatype, valueXML);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="masterId"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        /// <param name="valueXML"></param>
        public void SetDetailValues_ForLog(int formid, int masterId, string coObjectId, FormDataType datatype, params string[] valueXML)
        {
            try
            {
                // This uses the same formid guard as SetDetailValues but writes through
                // UpdateDetailValues_ForLog.
                if (formid > 0)
                {
                    DAL.UpdateDetailValues_ForLog(CurrentUserInfo.TypeID, formid, masterId, coObjectId, datatype, valueXML);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除表单值
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <param name="templateid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        public void RemoveValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // The form is chosen by field type and template id inside the data layer; unlike
                // the matching SetValue, no FormManage lookup happens here.
                DAL.DeleteValue(fieldtype, templateid, coObjectId, datatype);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除表单值
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="coObjectId"></param>
        /// <param name="datatype"></param>
        public void RemoveValue(int formid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // The form is given directly by id; no check for formid greater than zero is made
                // here, unlike SetDetailValues.
                DAL.DeleteValue(formid, coObjectId, datatype);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存附联动态表单数据
        /// </summary>
        /// <param name="coInfo"></param>
        public void SaveCoForm(CoFormInfo coInfo)
        {
            try
            {
                // coInfo is passed to the data layer as is, together with the current user's
                // TypeID; no checks are made on it here.
                DAL.InsertCoFrom(CurrentUserInfo.TypeID, coInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
