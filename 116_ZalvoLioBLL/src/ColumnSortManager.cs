/*
 * Reads and updates the column settings for one resource object type and template. Both values are
 * fixed at construction and handed to a ColumnSortManagerDAL that lives as long as the manager, so
 * every call on an instance acts on that same pair. Errors other than CrmCustomException are
 * logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 列自定义管理类
    /// </summary>
    public class ColumnSortManager : CrmBllBase
    {
        /// <summary>
        /// Built once in the constructor, and ResourceType and TemplateId have private setters, so
        /// the public properties always match the keys this DAL was given.
        /// </summary>
        private ColumnSortManagerDAL DAL;

        /// <summary>
        /// 资源对象类型
        /// </summary>
        public CrmBizObjectType ResourceType { get; private set; }

        /// <summary>
        /// 模板Id
        /// </summary>
        public int TemplateId { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="resourceType">资源对象类型</param>
        /// <param name="templateId">模板Id</param>
        public ColumnSortManager(CrmBizObjectType resourceType, int templateId)
        {
            ResourceType = resourceType;
            TemplateId = templateId;
            DAL = new ColumnSortManagerDAL(resourceType, templateId);
        }

        /// <summary>
        /// 获取列信息
        /// </summary>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetColumns()
        {
            try
            {
                List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                DataTable dt = this.DAL.SelectColumns();
                // One settings object is built per returned row, in table order; an empty table
                // gives an empty list, not null.
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ConstDefineCustomSettingInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 修改列排序设置
        /// </summary>
        /// <param name="orderSetting"></param>
        public void ModifyOrderSetting(string orderSetting)
        {
            try
            {
                // The setting string goes to the DAL as given; this method checks neither its
                // content nor null.
                this.DAL.UpdateOrderSetting(orderSetting);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

    }
}
