/*
 * Holds the reviewer and signer rows of one record. CoCheckAndSignList groups them into two lists,
 * which GetEmployeeList fills and Save compares against. CoCheckInfo and CoSignInfo share their
 * base class and differ only in how they read the State column: as a CheckStateType for reviewers,
 * or as a SignActionType for signers, each with a display name. Each has a constructor from plain
 * IDs and a constructor from a DataRow, which reads the row through the base class first.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
namespace ZalvoLio.PubBusiness.CheckAndSign
{
    /// <summary>
    /// 会签管理的列表
    /// </summary>
    [Serializable]
    public class CoCheckAndSignList
    {
        /// <summary>
        /// 会签列表
        /// </summary>
        public List<CoCheckInfo> CoCheckList { get; set; }
        /// <summary>
        /// 签收列表
        /// </summary>
        public List<CoSignInfo> CoSignList { get; set; }
    }

    /// <summary>
    /// 会签信息
    /// </summary>
    [Serializable]
    public class CoCheckInfo : CoCheckAndSignInfoBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public CoCheckInfo(CrmBizObjectType coObjectType, string coObjectTypeID, string emplyeeTypeID)
            : base(coObjectType, coObjectTypeID, emplyeeTypeID)
        {

        }

        /// <summary>
        /// 会签
        /// </summary>
        public CoCheckInfo(DataRow row)
            : base(row)
        {
            // The base constructor has already read the shared columns; this reads the State
            // column and casts it to CheckStateType.
            var reader = DbFieldReaderFactory.CreateReader(row);
            CheckState = (CheckStateType)reader.ReadInt("State").Value;
            // The display name is worked out once here from CheckState, so it only matches
            // CheckState if CheckState is not changed afterwards.
            CheckStateName = EnumNameConvert.GetNamedEnumItemDisplayName(CheckState);
        }

        /// <summary>
        /// 审核的状态
        /// </summary>
        public Nullable<CheckStateType> CheckState { get; set; }

        /// <summary>
        /// 审核状态的名称
        /// </summary>
        public string CheckStateName { get; set; }
    }

    /// <summary>
    /// 签收信息
    /// </summary>
    [Serializable]
    public class CoSignInfo : CoCheckAndSignInfoBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public CoSignInfo(CrmBizObjectType coObjectType, string coObjectTypeID, string emplyeeTypeID)
            : base(coObjectType, coObjectTypeID, emplyeeTypeID)
        {

        }
        /// <summary>
        /// 签收
        /// </summary>
        public CoSignInfo(DataRow row)
            : base(row)
        {
            // The same State column that CoCheckInfo reads, cast here to SignActionType; which
            // enum applies depends on which list GetEmployeeList placed the row in.
            var reader = DbFieldReaderFactory.CreateReader(row);
            SignState = (SignActionType)reader.ReadInt("State").Value;
            SignStateName = EnumNameConvert.GetNamedEnumItemDisplayName(SignState);
        }

        /// <summary>
        /// 签收的状态
        /// </summary>
        public Nullable<SignActionType> SignState { get; set; }

        /// <summary>
        /// 签收状态名称
        /// </summary>
        public string SignStateName { get; set; }
    }
}
