/*
 * Gives a logged-in user read access to the field change log in CRM_AllowModifyField_Log, passing
 * every query to one FieldDataLogManagerDAL made in the constructor. GetFieldDataLog wraps each
 * returned row in a FieldDataLogInfo. GetFieldsOfExistsLog lists the field names that have
 * entries. IsExistsFormFieldLog answers whether a form has any entry at all. Each method rethrows
 * CrmCustomException unchanged; any other exception is logged under UNKNOWN_ERROR and raised again
 * as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 字段数据日志
    /// CRM.FieldDataLog
    /// </summary>
    public class FieldDataLogManager : CrmBllBase
    {
        #region 私有变量

        /// <summary>
        /// Created once per manager and shared by all three queries; the DAL class keeps no fields,
        /// so no state carries between calls.
        /// </summary>
        private FieldDataLogManagerDAL DAL;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FieldDataLogManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new FieldDataLogManagerDAL();
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取字段数据日志
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <param name="detailId"></param>
        /// <param name="fieldName"></param>
        /// <param name="detailTabIndex"></param>
        /// <returns></returns>
        public ListAndTotalCount<FieldDataLogInfo> GetFieldDataLog(FormDataType bizObject, string bizTypeId, int formId, int detailId, string fieldName, int detailTabIndex)
        {
            try
            {
                List<FieldDataLogInfo> infoList = new List<FieldDataLogInfo>();
                // The DAL sorts rows by ModifyDate descending, so the list keeps the newest change
                // first.
                DataTable dtInfo = DAL.SelectFieldDataLog(bizObject, bizTypeId, formId, detailId, fieldName, detailTabIndex);
                // A null or empty table gives an empty list with TotalCount 0, never a null
                // result.
                if (dtInfo != null && dtInfo.Rows.Count > 0)
                {
                    foreach (DataRow drData in dtInfo.Rows)
                    {
                        infoList.Add(new FieldDataLogInfo(drData));
                    }
                }
                // TotalCount is the number of rows just loaded, not a count from paging; for
                // example, 7 log rows give List.Count 7 and TotalCount 7.
                return new ListAndTotalCount<FieldDataLogInfo> { List=infoList, TotalCount=infoList.Count};
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions pass through as is, so callers still see their type and
                // message.
                throw;
            }
            catch (Exception ex)
            {
                // Only this log line holds the full exception text and stack; the ProgramException
                // thrown next carries just the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 取得某些数据存在数据日志的字段
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <param name="detailId"></param>
        /// <param name="detailTabIndex"></param>
        /// <returns></returns>
        public List<string> GetFieldsOfExistsLog(FormDataType bizObject, string bizTypeId, int formId, int detailId, int detailTabIndex)
        {
            try
            {
                DataTable dtResult = DAL.SelectFieldsOfExistsLog(bizObject, bizTypeId, formId, detailId, detailTabIndex);
                List<string> fieldList = new List<string>();
                // The DAL query uses SELECT DISTINCT, so each field name appears once, and no
                // matching rows give an empty list.
                foreach (DataRow drData in dtResult.Rows)
                {
                    fieldList.Add(drData["FieldName"].ToString());
                }
                return fieldList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断的菜单下是否存在数据日志
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <returns></returns>
        public bool IsExistsFormFieldLog(FormDataType bizObject, string bizTypeId, int formId)
        {
            try
            {
                // A form id below 1, including 0, returns false without a database round trip.
                if (formId < 1)
                {
                    return false;
                }
                return DAL.SelectExistsFormFieldLog(bizObject, bizTypeId, formId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
