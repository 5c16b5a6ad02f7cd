/*
 * Business layer for SMS templates. Add, Edit and Remove each create a new SmsTemplateManagerDAL
 * and forward the call without checks or exception wrapping. GetList turns the DataTable for an
 * employee's templates into SmsTemplateInfo objects. GetTemplateInfo returns the first row for an
 * id or throws BusinessException when none exists. In both read methods only the row mapping is
 * inside the try block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 短信模版管理类
    /// </summary>
    public class SmsTemplateManager : CrmBllBase
    {

        /// <summary>
        /// 短信模版
        /// </summary>
        /// <param name="template"></param>
        public void Add(SmsTemplateInfo template)
        {
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            // The template goes to the DAL as given, and any exception propagates unwrapped.
            dal.Insert(template);
        }
        /// <summary>
        /// 编辑短信模版
        /// </summary>
        /// <param name="template"></param>
        public void Edit(SmsTemplateInfo template)
        {
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            dal.Update(template);
        }
        /// <summary>
        /// 删除短信模版
        /// </summary>
        /// <param name="lstId"></param>
        public void Remove(List<int> lstId)
        {
            SmsTemplateManagerDAL dal = new SmsTemplateManagerDAL();
            // All ids are passed to the DAL together in a single call.
            dal.Delete(lstId);
        }

        public List<SmsTemplateInfo> GetList(string EmployeeTypeID)
        {

            List<SmsTemplateInfo> lstTemp = new List<SmsTemplateInfo>();
            // The query runs before the try block, so its exceptions are neither logged nor
            // wrapped; only the row conversion below is.
            DataTable dt = new SmsTemplateManagerDAL().SelectTempInfoList(EmployeeTypeID);
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    lstTemp.Add(new SmsTemplateInfo(row));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The wrapped exception also carries null and -1, the extra arguments used
                // throughout this file.
                throw new ProgramException(ex.Message, null, -1);
            }
            return lstTemp;
        }
        public SmsTemplateInfo GetTemplateInfo(int id)
        {
            DataTable dt = new SmsTemplateManagerDAL().SelectTempInfo(id);
            // An id with no rows throws a BusinessException whose message is the
            // UILang.Mail.AddressBook_NotFound text.
            if (dt.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.AddressBook_NotFound, null, -1);
            }
            try
            {
                // If several rows come back, only the first is used.
                return new SmsTemplateInfo(dt.Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
