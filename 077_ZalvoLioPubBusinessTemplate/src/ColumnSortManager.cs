/*
 * Business wrapper around ColumnSortManagerDAL for one object type and one layout template. It
 * reads the columns whose order can be changed and saves a new order. Both settings are fixed at
 * construction and handed to the data layer. Failures other than CrmCustomException are logged and
 * replaced by a ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Template
{
    public class ColumnSortManager : CrmBllBase
    {
        public CrmBizObjectType ResourceType { get; private set; }

        public int TemplateId { get; private set; }

        private ColumnSortManagerDAL DAL;

        public ColumnSortManager(CrmBizObjectType resourceType, int templateId, LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            this.ResourceType = resourceType;
            this.TemplateId = templateId;
            // The data layer receives the same type and template id, so these two properties
            // always describe what it queries and updates.
            this.DAL = new ColumnSortManagerDAL(resourceType, templateId);
        }

        /// <summary>
        /// 获取列集合
        /// </summary>
        /// <returns>列集合</returns>
        public List<ConstDefineCustomSettingInfo> GetColumns()
        {
            try
            {
                List<ConstDefineCustomSettingInfo> result = new List<ConstDefineCustomSettingInfo>();
                foreach (System.Data.DataRow row in this.DAL.SelectColumns().Rows)
                {
                    // Rows arrive already sorted by SortOrder, so the list keeps display order.
                    // Each row carries an IsDynamic flag that tells fixed fields apart from custom
                    // ones.
                    result.Add(new ConstDefineCustomSettingInfo(row));
                }
                return result;
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改排序设置
        /// </summary>
        /// <param name="orderSetting">排序设置</param>
        public void ModifyOrderSetting(string orderSetting)
        {
            try
            {
                // The string is passed on unchanged. The data layer expects comma-separated
                // ID:SortOrder entries with an optional third part for IsDynamic.
                this.DAL.UpdateOrderSetting(orderSetting);
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
