/*
 * Describes a counterpart unit, such as a customer or supplier, with its identity, name and one
 * contact person's details. LightInterunitInfo extends it and GoalContentInfo holds a list of it,
 * so a change here affects both.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// The property LinkManOfficePhone is mapped under the Field key OfficePhone, and LinkManTel
    /// and MobilePhone use separate keys, so code that maps by Field metadata must use those keys.
    /// The Id Field carries the same three extra flags as GoalContentInfo.Id.
    /// </summary>
    public class InterunitBase : AnnexBase
    {
        /// <summary>
        /// 对方单位的ID
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }
        /// <summary>
        /// 对方单位的数据类型(供应商，客户等)
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { get; set; }

        /// <summary>
        /// 对方单位的名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String)]
        public string Name { get; set; }


        /// <summary>
        /// 联系人名称
        /// </summary>
        [DataMember]
        [Field("LinkMan", DataType.String)]
        public string LinkMan { get; set; }

        /// <summary>
        /// 联系人手机
        /// </summary>
        [DataMember]
        [Field("LinkManTel", DataType.String)]
        public string LinkManTel { get; set; }


        /// <summary>
        /// 联系人类型
        /// </summary>
        [DataMember]
        [Field("LinkManTypeId", DataType.String)]
        public string LinkManTypeId { get; set; }


        /// <summary>
        /// 移动电话
        /// </summary>
        [DataMember]
        [Field("MobilePhone", DataType.String)]
        public string MobilePhone { get; set; }

        /// <summary>
        /// 联系人职位
        /// </summary>
        [DataMember]
        [Field("LinkManJob", DataType.String)]
        public string LinkManJob { get; set; }

        /// <summary>
        /// 联系人办工电话
        /// </summary>
        [DataMember]
        [Field("OfficePhone", DataType.String)]
        public string LinkManOfficePhone { get; set; }
    }
}
