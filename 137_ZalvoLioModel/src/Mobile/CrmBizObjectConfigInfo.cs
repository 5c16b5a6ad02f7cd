using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// 配置数据存储
    /// </summary>
    public class CrmBizObjectConfigInfo<T>
    {
        /// <summary>
        /// 界面显示控件值
        /// </summary>
        public List<object> ConfigData { set; get; }

        /// <summary>
        /// 点击后在详情里显示完整的值
        /// </summary>
        public CrmBizObjectFieldsInfo<T> MasterFields { set; get; }
    }

    /// <summary>
    /// 配置数据存储,有两级
    /// </summary>
    public class CrmBizObjectConfigInfo<T, T1> where T : EntityBase
        where T1 : EntityBase
    {
        /// <summary>
        /// Master entity fields; Detail1Fields holds the second level of the two-level
        /// configuration.
        /// </summary>
        public CrmBizObjectFieldsInfo<T> MasterFields { set; get; }
        /// <summary>
        /// Detail fields of the second level, typed by T1, which must also derive from EntityBase.
        /// </summary>
        public CrmBizObjectFieldsInfo<T1> Detail1Fields { set; get; }
        /// <summary>
        /// 界面显示控件值
        /// </summary>
        public List<object> ConfigData { set; get; }
    }
    
    /// <summary>
    /// 存储 业务对象的实体 以及 字段属性
    /// </summary>
    [Serializable]
    public class CrmBizObjectFieldsInfo<T>
    {
        /// <summary>
        /// 字段属性
        /// </summary>
        public List<ConstDefineCustomSettingInfoMobile> FieldInfo { set; get; }
        /// <summary>
        /// 多条记录数据
        /// </summary>
        public T Entity { set; get; }
    }
}
