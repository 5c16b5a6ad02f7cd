using System.Collections.Generic;
using ZalvoLio.Mobile.Model;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Frame.Const;
namespace ZalvoLio.Mobile.Map
{
    [DataContract]
    public class CmdWrapper
    {
        [DataMember]
        public Token Token { get; set; }
       /// <summary>
        /// 查询类型
        /// </summary>
        [DataMember]
        public FetchType FetchType { get; set; }

        /// <summary>
        /// 类型（sql,text,或者procedure,与DbCommand中对应）
        /// </summary>
        [DataMember]
        public CmdType CmdType { get; set; }

        /// <summary>
        /// 自定义TextBase的类型名称
        /// </summary>
        [DataMember]
        public string SqlType { get; set; }

        /// <summary>
        /// 自定义计数TestBase的类型名称
        /// </summary>
        [DataMember]
        public string SqlCountType { get; set; }

        /// <summary>
        /// 是否属于服务端（此时Sql由由服务端生成）
        /// </summary>
        [DataMember]
        public bool IsServer { get; set; }

        /// <summary>
        /// 执行的文本
        /// </summary>
        [DataMember]
        public string Text { get; set; }

        /// <summary>
        /// 查询的参数字符串
        /// </summary>
        [DataMember]
        public List<DbParam> Parameters { get; set; }

        /// <summary>
        /// 对应的EntityBase类型名称
        /// </summary>
        [DataMember]
        public string EntityType { get; set; }

        /// <summary>
        /// 自定义表单的模板名称或表名
        /// </summary>
        [DataMember]
        public DbTemplate Template { get; set; }

        /// <summary>
        /// 提交的EntityBase
        /// </summary>
        [DataMember]
        public List<EntityBase> Entities { get; set; }

        /// <summary>
        /// 多语句查询、更新和批量提交的命令列表
        /// </summary>
        [DataMember]
        public List<CmdWrapper> Commands { get; set; }

        /// <summary>
        /// 作用于DbId的操作，如更新，删除
        /// </summary>
        [DataMember]
        public string DbId { get; set; }

        /// <summary>
        /// 作用于DbTable操作
        /// </summary>
        [DataMember]
        public string DbTable { get; set; }

        /// <summary>
        /// 备用附加信息
        /// </summary>
        [DataMember]
        public object Tag { get; set; }

        /// <summary>
        /// 记录数据标记
        /// </summary>
        [DataMember]
        public DataFlag DataFlag { get; set; }
    }
}
