/*
 * Minimal list-item shape for a customer contact, carrying Id, TypeId and Name on top of
 * AnnexBase; LinkManInfo extends it with the full contact card, and ScheduleBaseInfo uses it for
 * LinkManList.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 客户联系人 列表项 模型
    /// </summary>
    public class LinkManBase : AnnexBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id
        {
            // Id is the only member here whose Field tag sets all three flags to true.
            get;
            set;
        }

        /// <summary>
        /// 联系人类型标识
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false, false)]
        public string TypeId
        {
            get;
            set;
        }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, false, false)]
        public string Name
        {
            get;
            set;
        }
    }
}
