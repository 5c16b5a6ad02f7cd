/*
 * Holds the fields shared by office-supply bills and fills them from a DataRow. The parameterless
 * constructor sets the defaults: empty strings, the current time, CheckBefore and NotSigned. The
 * DataRow constructor chains to it first, so a nullable column that reads as null keeps its
 * default. CheckStateName and SignStateName turn the enum values into display text through two
 * hashtables taken from a shared UI-language dictionary. The Crm* properties format the two
 * timestamps through CRMBusinessUtil. BillBaseInfoWithSubject adds a Subject, read from the same
 * row after the base constructor has run.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using System.Collections;
using ZalvoLio.Common.Resources;
using System.Data;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】通用的单据属性
    /// </summary>
    public class BillBaseInfo
    {
        #region 属性集

        #region 单据ID
        /// <summary>
        /// 单据ID
        /// </summary>
        public int? ID { get; set; }
        #endregion

        #region 备注
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion

        #region 单据创建人
        /// <summary>
        /// 单据创建人
        /// </summary>
        public string CreatorTypeID { get; set; }
        #endregion

        #region 单据创建人的名字
        /// <summary>
        /// 单据创建人的名字
        /// </summary>
        public string CreatorName { get; set; }
        #endregion

        #region 审核状态
        /// <summary>
        /// 审核状态
        /// </summary>
        public CheckStateType CheckState { get; set; }
        #endregion

        #region 审核状态的名字 
        /// <summary>
        /// 审核状态的名字 
        /// </summary>
        public string CheckStateName
        {
            get
            {
                // The lookup key is the enum member name from ToString(), so CheckBefore looks up
                // "CheckBefore". The ContainsKey guard matters because a Hashtable indexer returns
                // null for a missing key, and calling ToString() on that null would throw. With
                // the guard, an unlisted value gives empty text.
                if (!CHECKSTATETYPE_DICT.ContainsKey(CheckState.ToString()))
                {
                    return string.Empty;
                }
                return CHECKSTATETYPE_DICT[CheckState.ToString()].ToString();
            }
        }
        #endregion

        #region 签收状态
        /// <summary>
        /// 签收状态
        /// </summary>
        public SignActionType SignState { get; set; }
        #endregion

        #region 签收状态 的名字
        /// <summary>
        /// 签收状态 的名字
        /// </summary>
        public string SignStateName
        {
            get
            {
                // Same lookup as CheckStateName, keyed by the SignActionType member name; a
                // missing key gives empty text instead of a null dereference.
                if (!SIGNSTATE_DICT.ContainsKey(SignState.ToString()))
                {
                    return string.Empty;
                }
                return SIGNSTATE_DICT[SignState.ToString()].ToString();
            }
        }
        #endregion

        #region 单据创建时间(CRM显示格式)
        /// <summary>
        /// 单据创建时间(CRM显示格式)
        /// </summary>
        public string CrmCreateTime
        {
            get
            {
                // Computed on every read, so it always follows the current CreateTime; it uses the
                // same formatting call and flag as CrmLastModifyTime.
                return CRMBusinessUtil.ToCRMDateTime(CreateTime, false);
            }
        }
        #endregion

        #region 单据创建时间
        /// <summary>
        /// 单据创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        #endregion

        #region 最后修改时间
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModifyTime { get; set; }
        #endregion

        #region 最后修改时间(CRM显示格式)
        /// <summary>
        /// 最后修改时间(CRM显示格式)
        /// </summary>
        public string CrmLastModifyTime
        {
            get
            {
                // The nullable value is passed as is, so for a bill that has never been modified,
                // what is shown is left to ToCRMDateTime's handling of null.
                return CRMBusinessUtil.ToCRMDateTime(LastModifyTime, false);
            }
        }
        #endregion

        #endregion

        #region 私有属性集
        /// <summary>
        /// Both tables are fetched from NAMED_ENUMNAME_DICT for each new instance, keyed by the
        /// enum type name. The casts require those entries to be Hashtables. Field initializers run
        /// before any constructor body, so the tables exist before the row is read.
        /// </summary>
        private Hashtable CHECKSTATETYPE_DICT = (Hashtable)UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["CheckStateType"];
        private Hashtable SIGNSTATE_DICT = (Hashtable)UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["SignActionType"];

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BillBaseInfo()
        {
            // These defaults are in place before any row is read, and the DataRow constructor
            // relies on them for the columns it only copies when non-null.
            Remark = string.Empty;
            CreatorTypeID = string.Empty;
            CreatorName = string.Empty;
            CreateTime = DateTime.Now;
            CheckState = CheckStateType.CheckBefore;
            SignState = SignActionType.NotSigned;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public BillBaseInfo(DataRow row)
            : this()
        {
            // A null row leaves every default from this() in place and reads nothing.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // ID is nullable and takes ReadInt's result directly, so a null column leaves it
                // null rather than 0.
                ID = reader.ReadInt("ID");
                Remark = reader.ReadString("Remark");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreatorName = reader.ReadString("CreatorName");

                // The state columns are cast straight to the enums with no range check. A stored
                // number that matches no declared member still becomes an enum value, and the name
                // lookups then handle it through their missing-key branch.
                int? intValue = reader.ReadInt("CheckState");
                if (intValue != null)
                {
                    CheckState = (CheckStateType)intValue;
                }

                // The same nullable holder is reused; it is overwritten before its second check,
                // so the CheckState value cannot leak into SignState.
                intValue = reader.ReadInt("SignState");

                if (intValue != null)
                {
                    SignState = (SignActionType)intValue;
                }

                // CreateTime only replaces its DateTime.Now default when the column holds a value,
                // while LastModifyTime below takes the nullable result directly and may stay null.
                DateTime? dateTimeValue = reader.ReadDateTime("CreateTime");
                if (dateTimeValue != null)
                {
                    CreateTime = dateTimeValue.Value;
                }

                LastModifyTime = reader.ReadDateTime("LastModifyTime");
            }
        }
        #endregion
    }

    /// <summary>
    /// 【办公用品管理系统】带主题的单据基本信息
    /// </summary>
    public class BillBaseInfoWithSubject : BillBaseInfo
    {
        #region 属性集

        #region 单据主题
        /// <summary>
        /// 单据主题
        /// </summary>
        public string Subject { get; set; }
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BillBaseInfoWithSubject()
        {
            // Runs after the base parameterless constructor, so the shared defaults are already
            // set when Subject is emptied.
            Subject = string.Empty;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public BillBaseInfoWithSubject(DataRow row)
            : base(row)
        {
            // This constructor chains to base(row), not to this(), so the empty-string default
            // above is not applied: with a null row Subject stays null, and otherwise it takes
            // ReadString's result after the shared columns have been read.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                Subject = reader.ReadString("Subject");
            }
        }
        #endregion
    }
}
