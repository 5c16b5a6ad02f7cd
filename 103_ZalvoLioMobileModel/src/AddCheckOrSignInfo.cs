/*
 * Carries the input for attaching check or sign relations to a document: the document's id and
 * numeric type, the relation kind, a comment, the employees being linked, a node id and a review
 * style. Every property is a [DataMember] whose Field attribute names a column of the same name,
 * and AnnexBase adds whatever it holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 关联添加Model
    /// </summary>
    public class AddCheckOrSignInfo : AnnexBase {

        /// <summary>
        /// 单据id
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String, false, true)]
        public string TypeID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [DataMember]
        [Field("ObjectTypeInt", DataType.Int32, false, true)]
        public int ObjectTypeInt { get; set; }

        /// <summary>
        /// 关联类型 1,核签;2背书
        /// </summary>
        [DataMember]
        [Field("CheckOrSing", DataType.String, false, true)]
        public int CheckOrSing { get; set; }

        /// <summary>
        /// 关联说明
        /// </summary>
        [DataMember]
        [Field("Comment", DataType.String, false, true)]
        public string Comment { get; set; }

        /// <summary>
        /// 被关联的人员列表
        /// </summary>
        [DataMember]
        [Field("EmployeeList", DataType.String, false, false)]
        public List<LightEmployeeInfo> EmployeeList { get; set; }


        /// <summary>
        /// NodeId is a plain int, so a request that never sets it carries 0, not an absent value;
        /// it is the only member here without its own summary.
        /// </summary>
        [DataMember]
        [Field("NodeId", DataType.Int32, false, true)]
        public int NodeId { get; set; }

        /// <summary>
        /// 审核类型
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String, false, true)]
        public string Style { get; set; }
    }
}
