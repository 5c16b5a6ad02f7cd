/*
 * Holds one checker or signer row for a business object, built either in memory from a type, id
 * and employee type id, or from a row of the DAL's employee-list query. The base class carries the
 * columns both kinds share, and CoCheckInfo adds the check state read from the State column
 * together with its display name.
 */
using System;

using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.CheckAndSign
{
    /// <summary>
    /// 审核人员或签收人员的基类
    /// </summary>
    [Serializable]
    public class CoCheckAndSignInfoBase
    {
        /// <summary>
        /// ID
        /// </summary>
        public Nullable<Int64> ID
        {
            get;
            set;
        }

        /// <summary>
        /// 相关表的类型
        /// </summary>
        public CrmBizObjectType CoObjectType
        {
            get;
            set;
        }

        /// <summary>
        /// 相关表的主键
        /// </summary>
        public string CoObjectTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 员工类型ID
        /// </summary>
        public string EmplyeeTypeID
        {
            get;
            set;
        }


        /// <summary>
        /// 员工类型名称
        /// </summary>
        public string EmplyeeName
        {
            get;
            set;
        }

        /// <summary>
        /// 操作时间
        /// </summary>
        public Nullable<DateTime> OperateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public Nullable<DateTime> CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remark
        {
            get;
            set;
        }

        /// <summary>
        /// In-memory construction leaves ID, EmplyeeName and OperateTime null.
        /// </summary>
        public CoCheckAndSignInfoBase(
            CrmBizObjectType coObjectType,
            string coObjectTypeID,
            string emplyeeTypeID
            )
        {
            this.CoObjectType = coObjectType;
            this.CoObjectTypeID = coObjectTypeID;
            this.EmplyeeTypeID = emplyeeTypeID;

            // CreateTime takes the local clock at construction, and Remark starts empty rather
            // than null.
            this.CreateTime = DateTime.Now;
            this.Remark = String.Empty;
        }

        /// <summary>
        /// 使用数据库行构建此实例
        /// </summary>
        /// <param name="row"></param>
        public CoCheckAndSignInfoBase(System.Data.DataRow row)
        {
            // Columns are read by name, matching the a.* columns and the EmplyeeName alias of the
            // DAL's select.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.ID = reader.ReadLong("ID");
            // The stored string is turned back into the enum with
            // CrmBizObjectTypeDBMap.FromDBString, while the DAL writes it with ToDBString.
            this.CoObjectType= CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("CoObjectType"));
            this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
            this.EmplyeeTypeID = reader.ReadString("EmplyeeTypeID");
            this.EmplyeeName = reader.ReadString("EmplyeeName");
            this.OperateTime = reader.ReadDateTime("OperateTime");
            this.CreateTime = reader.ReadDateTime("CreateTime");
            this.Remark = reader.ReadString("Remark");
        }
    }

    /// <summary>
    /// 审核人员
    /// </summary>
    [Serializable]
    public class CoCheckInfo : CoCheckAndSignInfoBase
    {
        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType? CheckState
        {
            get;
            set;
        }

        /// <summary>
        /// 审核状态名称
        /// </summary>
        public string CheckStateName
        {
            get;
            set;
        }

        public CoCheckInfo(
            CrmBizObjectType coObjectType,
            string coObjectTypeID,
            string emplyeeTypeID
            )
            : base(coObjectType, coObjectTypeID, emplyeeTypeID)
        {
        }

        /// <summary>
        /// 使用数据库行构建此实例
        /// </summary>
        /// <param name="row"></param>
        public CoCheckInfo(System.Data.DataRow row)
            : base(row)
        {
            // A second reader is created over the same row, since the base constructor's reader is
            // not kept.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // The State column must hold a value for .Value to succeed, and the int is cast to
            // CheckStateType without a range check.
            this.CheckState = ((CheckStateType)(reader.ReadInt("State").Value));
            // The display name is derived from the state just set, so the two properties agree for
            // rows built here.
            this.CheckStateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.CheckState);
        
        }
    }

    
}
