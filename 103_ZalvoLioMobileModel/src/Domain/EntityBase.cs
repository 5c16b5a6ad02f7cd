/*
 * Gives derived entities a string Id, a RowState marker and a Clone that delegates to
 * Utility.DeepClone. ToString returns the Id when one is set.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model.Domain
{
    /// <summary>
    /// 数据库实体的基类
    /// </summary>
    [DataContract]
    public class EntityBase : ICloneable
    {
        /// <summary>
        /// 实体标识 
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 实体状态
        /// </summary>
        [DataMember]
        public RowState RowState
        {
            get;
            set;
        }

        /// <summary>
        /// 重新本对象的ToString，返回实体Id
        /// </summary>
        /// <returns>实体Id</returns> 
        public override string ToString()
        {
            // A null Id falls back to object.ToString, which yields the runtime type's full name.
            // An empty Id string is returned as it is.
            if (this.Id==null)
            {
                return base.ToString(); 
            }
            return this.Id;
        }

        /// <summary>
        /// 重写GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Defers to object's hash, which depends on the instance, not on Id, so two objects
            // with equal Ids usually hash differently.
            return base.GetHashCode();
        }

        /// <summary>
        /// 深层克隆
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return ZalvoLio.Common.Util.Utility.DeepClone(this);
        } 
    }
}
