/*
 * Response body for the more-contacts call, bundling three lists (the defined contact settings,
 * the customer's roles and the contacts themselves) plus a secrecy flag. Each list is null until
 * assigned, and the Field tags declare String even for the lists and the bool.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 有关更多客户联系人 接口的返回信息体
    /// </summary>
    public class MoreLinkManInfo : EntityBase
    {
        /// <summary>
        /// 客户联系人相关已有定义项列表
        /// </summary>
        [DataMember]
        [Field("Cdcsi",DataType.String,false,false,false)]
        public List<ConstDefineCustomSettingInfo> Cdcsi
        {
            get;
            set;
        }

        /// <summary>
        /// 当前所属客户的客户角色列表
        /// </summary>
        [DataMember]
        [Field("Roles",DataType.String,false,false,false)]
        public List<EnumInfo> Roles
        {
            get;
            set;
        }

        /// <summary>
        /// 指定的联系人列表
        /// </summary>
        [DataMember]
        [Field("UserList",DataType.String,false,false,false)]
        public List<LinkManInfo> UserList
        {
            get;
            set;
        }

        /// <summary>
        /// 是否加密
        /// </summary>
        [DataMember]
        [Field("IsSecrecy",DataType.String,false,false,false)]
        public bool IsSecrecy
        {
            // A bool that stays false when the producer never sets it.
            get;
            set;
        }
    }
}
