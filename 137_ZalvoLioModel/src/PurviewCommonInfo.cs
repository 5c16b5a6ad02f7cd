/*
 * Holds one permission setting that links a business object (BizType plus BizObjectID) to a
 * permission object (PurviewType, PurviewObjID, PurviewObjName). Values are either set by hand
 * after the empty constructor or read from a DataRow. Each property reads and writes its own
 * private field with no other logic.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 对应的方案实体
    /// </summary>
    [Serializable]
    public class PurviewCommonInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PurviewCommonInfo(){}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataRow"></param>
        public PurviewCommonInfo(DataRow dataRow)
        {
            // A null row leaves ID null, the strings null and PurviewType at the enum's zero
            // value.
            if(dataRow != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dataRow);
            
                this.ID = reader.ReadInt("ID");
                this.BizType = reader.ReadString("BizType");
                this.BizObjectID = reader.ReadString("BizObjectID");
                // The cast accepts any stored number as a PurviewType, even one that matches no
                // named member.
                this.PurviewType = (PurviewType)reader.ReadInt("PurviewType");
                this.PurviewObjID = reader.ReadString("PurviewObjID");
                this.PurviewObjName = reader.ReadString("PurviewObjName");
            }
        }

        /// <summary>
        /// ID starts null and is set only when a row or a caller supplies it.
        /// </summary>
        private Int32? _id = null;
        private string _biztype;
        private string _bizObjid;
        private PurviewType _type;
        private string _purobjID;
        private string _purObjName;

        /// <summary>
        /// 权限设置的ID,插入时会自动生成ID
        /// </summary>
        public Int32? ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 业务对象类型
        /// </summary>
        public String BizType
        {
            get { return _biztype; }
            set { _biztype = value; }
        }

        /// <summary>
        /// 业务对象编号
        /// </summary>
        public String BizObjectID
        {
            get { return _bizObjid; }
            set { _bizObjid = value; }
        }

        /// <summary>
        /// 权限对象类型
        /// </summary>
        public PurviewType PurviewType
        {
            get { return _type; }
            set { _type = value; }

        }

        /// <summary>
        /// 权限对象编号
        /// </summary>
        public String PurviewObjID
        {
            get { return _purobjID; }
            set { _purobjID = value; }

        }

        /// <summary>
        /// 权限对象名称
        /// </summary>
        public String PurviewObjName
        {
            get { return _purObjName; }
            set { _purObjName = value; }

        }
    }
}
