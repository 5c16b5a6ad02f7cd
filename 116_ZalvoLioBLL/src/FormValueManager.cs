/*
 * Reads and writes custom form values for an owning object through one FormValueManageDAL
 * instance, created in the constructor and reused by every call on the manager. Single-record
 * readers flatten the first returned row into a column-name-to-value dictionary, while list and
 * detail readers return models or the raw DataTable. Writers either resolve a form from a field
 * type and template first, or take a form id directly. The id-based SetValue packs all name/value
 * pairs into one CDATA-escaped XML document, so the data layer receives them in a single call.
 * Every public method other than the constructor rethrows CrmCustomException unchanged and logs
 * and wraps any other exception as ProgramException.
 */
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    using ZalvoLio.DAL;
    using ZalvoLio.Model;
    using static ZalvoLio.Common.Resources.UILang;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    public class FormValueManager:CrmBllBase
    {
        /// <summary>
        /// Shared by all calls on this instance; it is assigned once in the constructor.
        /// </summary>
        private FormValueManageDAL DAL;

        public FormValueManager()
        {
            this.DAL = new FormValueManageDAL();
        }

        /// <summary>
        /// 获取自定义表单内容
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="templateid">表单模板ID</param>
        /// <param name="coObjectId">主对象ID</param>
        /// <param name="datatype">表单数据类型</param>
        /// <returns>Dictionary key:字段名称,value:字段值。</returns>
        public Dictionary<string, object> GetValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                Dictionary<string, object> dicResult = new Dictionary<string, object>();

                DataTable valueTable = this.DAL.SelectValue(fieldtype, templateid, coObjectId, datatype);

                // A null table gives an empty dictionary. A table with columns but no rows gives
                // every column as a key mapped to null. The two cases can therefore be told apart
                // by whether any keys are present.
                if (valueTable != null)
                {
                    if (valueTable.Rows.Count > 0)
                    {
                        foreach (DataColumn item in valueTable.Columns)
                        {
                            // Only the first row is read, and a database NULL arrives as
                            // DBNull.Value rather than null. Example: columns Code and Qty with a
                            // first row of "A" and a NULL give {Code: "A", Qty: DBNull.Value}.
                            dicResult.Add(item.ColumnName, valueTable.Rows[0][item.ColumnName]);
                        }
                    }
                    else
                    {
                        foreach (DataColumn item in valueTable.Columns)
                        {
                            dicResult.Add(item.ColumnName, null);
                        }   
                    }
                }
                
                return dicResult;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the application's own exceptions.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Only the message survives in the new exception; the full exception text goes to
                // the log just above.
                throw new ProgramException(ex.Message);
            }
        }

        public List<MobileFormInfo> GetMobileCustomerValue(int formid, string coObjectId, FormDataType datatype,bool isCoForm=false,int valueid=0)
        {
            try
            {
                List<MobileFormInfo> result = new List<MobileFormInfo>();
                DataTable table = this.DAL.SelectMobileCustomerValue(formid,coObjectId, datatype, isCoForm,valueid);
                // A null table yields an empty list; otherwise each row becomes one
                // MobileFormInfo.
                if (table != null)
                {
                    foreach (DataRow item in table.Rows)
                    {
                        result.Add(new MobileFormInfo(item));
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

        public Dictionary<string, object> GetCustomerValue(int formid, string coObjectId, FormDataType datatype, bool isCoForm = false, int valueid = 0)
        {
            try
            {
                Dictionary<string, object> dicResult = new Dictionary<string, object>();

                // Same flattening as GetValue, but keyed by form id. isCoForm and valueid are
                // forwarded unchanged, with defaults false and 0.
                DataTable valueTable = this.DAL.SelectCustomerValue(formid, coObjectId, datatype, isCoForm,valueid);

                if (valueTable != null)
                {
                    if (valueTable.Rows.Count > 0)
                    {
                        foreach (DataColumn item in valueTable.Columns)
                        {
                            dicResult.Add(item.ColumnName, valueTable.Rows[0][item.ColumnName]);
                        }
                    }
                    else
                    {
                        foreach (DataColumn item in valueTable.Columns)
                        {
                            dicResult.Add(item.ColumnName, null);
                        }
                    }
                }

                return dicResult;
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

        public DataTable GetDetailValue(int formid, int masterid, string coObjectId, FormDataType datatype)
        {
            try
            {
                return this.DAL.SelectDetailValue(formid, masterid, coObjectId, datatype);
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
                // fieldProperty is filled by the data-layer call and handed back to the caller
                // alongside the table.
                return this.DAL.SelectMobileDetailValue(formid, masterid, coObjectId, datatype, out fieldProperty);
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
        /// 插入表单内容
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="templateid">表单模板ID</param>
        /// <param name="coObjectId">主对象ID</param>
        /// <param name="datatype">表单数据类型</param>
        /// <param name="propertys">字段名称与值</param>
        public void SetValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype, Dictionary<string, object> propertys)
        {
            try
            {
                // Null or empty properties skip even the form lookup, so nothing is read or
                // written.
                if (propertys != null && propertys.Keys.Count > 0)
                {
                    // The form is resolved from the field type and template; if no form matches,
                    // the call silently does nothing.
                    FormInfo model = new FormManage().GetForm(fieldtype, templateid);
                    if (model != null)
                    {
                        // Uses the defaults checkRepeat = true and valueId = null, and discards
                        // the int returned by the inner overload.
                        this.SetValue(model.ID, coObjectId, datatype, propertys);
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
        /// 保存自定义表单内容
        /// </summary>
        /// <param name="formid">自定义表单ID</param>
        /// <param name="coObjectId">obj对象ID</param>
        /// <param name="datatype">数据类型</param>
        /// <param name="propertys">字段名称与值</param>
        public int SetValue(int formid, string coObjectId, FormDataType datatype, Dictionary<string, object> propertys, bool checkRepeat = true, int? valueId = null)
        {
            try
            {
                if (propertys != null && propertys.Keys.Count > 0)
                {
                    // 512 is only the starting capacity; the builder grows as more fields are
                    // appended.
                    StringBuilder list = new StringBuilder(512);
                    list.Append("<Root>");
                    foreach (KeyValuePair<string, object> item in propertys)
                    {
                        // Each name and value sits in its own CDATA section, so characters such as
                        // < and & need no entity encoding. Example: {"Amount": 5, "Note": null}
                        // yields
                        // <Root><Field><Name><![CDATA[Amount]]></Name><Value><![CDATA[5]]></Value></Field><Field><Name><![CDATA[Note]]></Name><Value><![CDATA[]]></Value></Field></Root>,
                        // so a null value and an empty string look the same.
                        list.AppendFormat("<Field><Name><![CDATA[{0}]]></Name><Value><![CDATA[{1}]]></Value></Field>", CDataContent(item.Key), CDataContent(item.Value));
                    }

                    list.Append("</Root>");

                    // checkRepeat and valueId pass straight through, and the data layer's int
                    // result becomes this method's return value.
                    return this.DAL.UpdateValue(formid, coObjectId, datatype, list.ToString(), checkRepeat, valueId);
                }
                else
                {
                    // Zero is returned without calling the data layer when there is nothing to
                    // save.
                    return 0;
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
        /// Makes text safe inside a CDATA section. Convert.ToString turns null and DBNull into an
        /// empty string and formats numbers and dates with the current culture. Each "]]&gt;" is
        /// split across two sections: "a]]&gt;b" becomes "a]]]]&gt;&lt;![CDATA[&gt;b", and once
        /// wrapped in &lt;![CDATA[ and ]]&gt; it reads back as "a]]" followed by "&gt;b", which is
        /// "a]]&gt;b".
        /// </summary>
        private static string CDataContent(object value)
        {
            string text = Convert.ToString(value);
            return string.IsNullOrEmpty(text) ? string.Empty : text.Replace("]]>", "]]]]><![CDATA[>");
        }

        /// <summary>
        /// 设置明细表
        /// </summary>
        /// <param name="formid">明细表对应的自定义表单ID</param>
        /// <param name="masterId">主表ID</param>
        /// <param name="coObjectId">主表对应的OB对象ID</param>
        /// <param name="datatype">主表对应的Ob类型</param>
        /// <param name="valueXML">明细表数据XML</param>
        public void SetDetailValues(int formid, int masterId, string coObjectId, FormDataType datatype, string valueXML)
        {
            try
            {
                // A non-positive form id or a blank XML string makes the call a no-op; masterId is
                // not checked here.
                if (formid > 0 && !string.IsNullOrWhiteSpace(valueXML))
                {
                    this.DAL.UpdateDetailValues(formid, masterId, coObjectId, datatype, valueXML);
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
        /// 删除表单内容
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="templateid">表单模板ID</param>
        /// <param name="coObjectId">主对象ID</param>
        /// <param name="datatype">表单数据类型</param>
        public void RemoveValue(FormFieldType fieldtype, int templateid, string coObjectId, FormDataType datatype)
        {
            try
            {
                // No local checks are made; all arguments go to the data layer as given.
                this.DAL.DeleteValue(fieldtype, templateid, coObjectId, datatype);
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
        /// 删除表单内容
        /// </summary>
        /// <param name="formid">自定义表单ID</param>
        /// <param name="coObjectId">obj对象ID</param>
        /// <param name="datatype">数据类型</param>
        public void RemoveValue(int formid, string coObjectId, FormDataType datatype)
        {
            try
            {
                this.DAL.DeleteValue(formid, coObjectId, datatype);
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
        /// 保存联合查询模式
        /// </summary>
        /// <param name="coInfo"></param>
        public void SaveCoForm(CoFormInfo coInfo)
        {
            try
            {
                // The model is handed to InsertCoFrom as is, with no null check here.
                this.DAL.InsertCoFrom(coInfo);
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
