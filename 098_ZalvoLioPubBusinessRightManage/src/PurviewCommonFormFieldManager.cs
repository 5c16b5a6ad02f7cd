/*
 * Business-layer wrapper over PurviewCommonFormFieldManageDAL for form field permissions. For the
 * logged-in user, it sorts the field rows into lists of hidden, read-only and editable field
 * names. For administration, it loads a form's stored rows as PurviewCommonFormField objects and
 * saves an edited list by serialising it to XML. One DAL instance, created in the constructor,
 * serves every call. Failures other than CrmCustomException are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 表单字段权限管理。
    /// </summary>
    public class PurviewCommonFormFieldManager : CrmBllBase
    {
        /// <summary>
        /// Shared by all methods of this instance and assigned once in the constructor.
        /// </summary>
        PurviewCommonFormFieldManageDAL DAL;

        public PurviewCommonFormFieldManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new PurviewCommonFormFieldManageDAL();
        }

        /// <summary>
        /// 按用户得到表单权限
        /// </summary>
        public void GetPurviewFormFieldByUser(FormDataType formDataType, int FormId
            , out List<string> hideFields
            , out List<string> readonlyFields
            , out List<string> inputFields)
        {
            try
            {
                // The out lists are created before the query, so callers get empty lists when the
                // table has no rows.
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();

                // The lookup uses the current user's type id, not a user id, together with the
                // form data type mapped to its business object type.
                DataTable dt = DAL.SelectPurviewFormFieldByUser(
                    FormDataTypeMap.ToCrmBizObjectType(formDataType)
                    , FormId
                    , base.CurrentUserInfo.TypeID);

                // A field with IsShow "0" goes into hideFields and also into one of the other two
                // lists; for example, IsShow 0 with IsInput 0 puts it in both hideFields and
                // readonlyFields.
                foreach (DataRow row in dt.Rows)
                {
                    if (row["IsShow"].ToString() == "0")
                        hideFields.Add(row["FieldName"].ToString());
                    // Any IsInput value other than "1" makes the field read-only, including a
                    // database null, which ToString turns into an empty string.
                    if (row["IsInput"].ToString() == "1")
                        inputFields.Add(row["FieldName"].ToString());
                    else
                        readonlyFields.Add(row["FieldName"].ToString());
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 得到表单权限
        /// </summary>
        public List<PurviewCommonFormField> GetPurviewFormFieldByForm(int FormId)
        {
            try
            {
                List<PurviewCommonFormField> lstPurview = new List<PurviewCommonFormField>();

                DataTable dt = DAL.SelectPurviewFormFieldByForm(FormId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Each row becomes one PurviewCommonFormField; a table with no rows gives
                        // an empty list.
                        lstPurview.Add(new PurviewCommonFormField(row));
                    }
                }
                return lstPurview;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 表单权限设置更改
        /// </summary>
        public void PurviewFormFieldSave(List<PurviewCommonFormField> lst, int formId)
        {
            try
            {
                StringBuilder dataXML = new StringBuilder();

                // An empty list still sends an empty Root element to the stored procedure.
                dataXML.Append("<Root>");
                foreach (var p in lst)
                {
                    // Each item becomes one PurviewInfo element. FormId always comes from the
                    // formId argument, and PurviewType is written as its integer value. A null
                    // FieldId, IsShow or IsInput makes .Value throw, which is logged and wrapped
                    // below.
                    dataXML.AppendFormat("<PurviewInfo CoObject=\"{0}\" PurviewType=\"{1}\" PurviewObjID=\"{2}\" FormId=\"{3}\" FieldId=\"{4}\" IsShow=\"{5}\" IsInput=\"{6}\"/>",
                        p.CoObject, (int)p.PurviewType, p.PurviewObjectID, formId, p.FieldId.Value, p.IsShow.Value, p.IsInput.Value);
                }

                dataXML.Append("</Root>");

                DAL.UpdatePurviewFormField(dataXML.ToString(), formId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

    }

}
