namespace ZalvoLio.OutSide.BangWoBa.Model
{
   /// <summary>
   /// Parameters for changing a contact. The contact fields sit beside the account and credential
   /// fields.
   /// </summary>
   public class BWBModifyLinkManParmeter
    {
        public string companyid { get; set; }

        public string contactmobile { get; set; }

        /// <summary>
        ///联系人名称
        /// </summary>
        public string contactname { get; set; }

        /// <summary>
        /// 联系人备注
        /// </summary>
        public string contactremark { get; set; }

        public string uniquenumber { get; set; }

        /// <summary>
        /// Nullable, so an absent cid is left out when serialised with null values ignored.
        /// </summary>
        public int? cid { get; set; }
        /// <summary>
        /// 用户的邦我账户号
        /// </summary>
        public string supprotname { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string authcode { get; set; }

        /// <summary>
        /// CRM账户昵称（和帮我使用的账户名可以匹配的）
        /// </summary>
        public string crmname { get; set; }
        /// <summary>
        /// 该CRM对应的密码
        /// </summary>
        public string pwd { get; set; }
    }
}
