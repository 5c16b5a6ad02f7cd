/*
 * Holds one contact login setting together with the names of the linked contact, customer, service
 * manager and creator. The row constructor fills every property except IsEditPwd. A null row
 * leaves all properties at their defaults, as the parameterless constructor does. IsEditPwd is
 * therefore only ever set through its setter.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 联系人（客户服务）登录设置：crm_linkerLoginConfig 一行，连同联系人、客户、服务经理和创建人的名称
    /// </summary>
    [Serializable]
    public class LinkLoginConfigInfo
    {
        /// <summary>
        /// Leaves every property at its default, so the caller must set each value it needs,
        /// IsEditPwd included.
        /// </summary>
        public LinkLoginConfigInfo()
        {
        }

        public LinkLoginConfigInfo(DataRow dr)
        {
            if (dr != null)
            {
                // The reader wraps the row, and each Read call below takes a column name and
                // returns a string or a nullable value.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Id = reader.ReadInt("ID");
                this.LinkerTypeID = reader.ReadString("LinkerTypeID");
                this.LinkerName = reader.ReadString("LinkerName");
                this.InterunitTypeID = reader.ReadString("InterunitTypeID");
                this.InterunitName = reader.ReadString("InterunitName");
                this.LoginName = reader.ReadString("LoginName");
                this.LoginPwd = reader.ReadString("LoginPwd");
                // The service manager's type ID is read from the column named ServiceManager,
                // while the name comes from ServiceManagerName.
                this.ServiceManagerTypeID = reader.ReadString("ServiceManager");
                this.ServiceManagerName = reader.ReadString("ServiceManagerName");
                // A null flag falls back to false, so a row with no value reads as neither
                // allowing feedback nor rating.
                this.IsResponse = reader.ReadBool("IsResponse") ?? false;
                this.IsMark = reader.ReadBool("IsMark") ?? false;
                // CreateDate is not nullable, so a null date becomes DateTime.MinValue, and
                // callers can test for MinValue to spot a missing date.
                this.CreateDate = reader.ReadDateTime("CreateDate") ?? DateTime.MinValue;
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
            }
        }

        /// <summary>
        /// Id stays nullable because the ReadInt result is stored as is, so a row without an ID
        /// gives null rather than 0.
        /// </summary>
        public int? Id { get; set; }

        /// <summary>联系人</summary>
        public string LinkerTypeID { get; set; }

        public string LinkerName { get; set; }

        /// <summary>联系人所属客户</summary>
        public string InterunitTypeID { get; set; }

        public string InterunitName { get; set; }

        /// <summary>登录名</summary>
        public string LoginName { get; set; }

        /// <summary>登录密码（读出时为存储的加密形式）</summary>
        public string LoginPwd { get; set; }

        /// <summary>更新时是否修改密码</summary>
        public bool IsEditPwd { get; set; }

        /// <summary>服务经理</summary>
        public string ServiceManagerTypeID { get; set; }

        public string ServiceManagerName { get; set; }

        /// <summary>允许反馈</summary>
        public bool IsResponse { get; set; }

        /// <summary>允许评价</summary>
        public bool IsMark { get; set; }

        public DateTime CreateDate { get; set; }

        public string CreatorTypeID { get; set; }

        public string CreatorName { get; set; }
    }
}
