/*
 * Records whether an email address of a customer or contact is kept secret, filled from a DataRow
 * through the common field reader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 邮箱是否保密实体类
    /// </summary>
    [Serializable]
    public class EmailIsSecrecyInfo
    {
        /// <summary>
        /// 联系人或客户id
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 客户或联系人Id 或为空
        /// </summary>
        public string InterunitOrLinkManTypeId { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 是否保密
        /// </summary>
        public bool IsSecrecy { get; set; }

        /// <summary>
        /// Email类型
        /// </summary>
        public int? EmailType { get; set; }

        /// <summary>
        /// 公司或客户名称
        /// </summary>
        public string Name { get; set; }


        public EmailIsSecrecyInfo() { }

        public EmailIsSecrecyInfo(DataRow dr)
        {
            // A null row leaves all properties unset, with IsSecrecy false.
            if (dr != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(dr);
                TypeId = reader.ReadString("TypeId");
                // A null IsSecrecy column counts as not secret, the same as tmp ?? false.
                var tmp = reader.ReadBool("IsSecrecy");
                if (tmp == null)
                {
                    IsSecrecy = false;
                }
                else
                {
                    IsSecrecy = tmp.Value;
                }
                // EmailType stays nullable, so a missing type remains null rather than 0; the
                // string columns are likewise kept as read.
                EmailType = reader.ReadInt("EmailType");
                Name = reader.ReadString("Name");
                Email = reader.ReadString("Email");
                InterunitOrLinkManTypeId = reader.ReadString("InterunitOrLinkManTypeId");
            }
        }
    }
}
