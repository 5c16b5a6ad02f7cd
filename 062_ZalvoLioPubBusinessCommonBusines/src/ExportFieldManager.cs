/*
 * Reads and saves export field settings for a business object type and product type through one
 * ExportFieldManagerDAL created in the constructor. Reading turns each returned DataRow into an
 * ExportFieldSetInfo, and saving passes the field XML string through unchanged. Both methods let
 * CrmCustomException through and log any other exception with the UNKNOWN_ERROR text before
 * rethrowing it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 导出字段信息
    /// </summary>
    public class ExportFieldManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager and shared by both methods.
        /// </summary>
        private ExportFieldManagerDAL DAL;

        /// <summary>
        /// 初始化 导出字段 类的新实例
        /// </summary>
        /// <param name="user">登录用户信息</param>
        public ExportFieldManager(LoginUserInfo user)  
            : base(user)
        {
            DAL = new ExportFieldManagerDAL();
        }

        /// <summary>
        /// 获取文档导出字段设置
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="productType"></param>
        /// <returns></returns>
        public List<ExportFieldSetInfo> GetExportFieldSetting(CrmBizObjectType objectType, GraspProductType productType)
        {
            try
            {
                DataTable dt = DAL.SelectExportFieldSetting(objectType, productType);
                List<ExportFieldSetInfo> list = new List<ExportFieldSetInfo>();
                // A null table or a table with no rows yields an empty list rather than null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row is mapped by the ExportFieldSetInfo constructor, so the list
                        // keeps the order in which the DAL returned the rows.
                        list.Add(new ExportFieldSetInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存文档导出字段设置
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="productType"></param>
        /// <param name="fieldXML"></param>
        public void SaveExportFieldSetting(CrmBizObjectType objectType, GraspProductType productType, string fieldXML)
        {
            try
            {
                // fieldXML is passed on as given; this layer does not check or parse it.
                DAL.SaveExportFieldSetting(objectType, productType, fieldXML);
            }
            catch (Common.Exception.CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                // As in the read method, the exception is logged in full and only its message
                // travels on in the ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
