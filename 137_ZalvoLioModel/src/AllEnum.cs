/*
 * Defines integer codes used across the model layer. TreeType covers kinds of tree, such as
 * departments, unit and product categories, external-system sources and many named
 * classifications. UserExperienceFunType covers user-experience functions, and TreeManageType
 * covers where a tree is used. Most TreeType members carry an explicit number, so moving a line
 * does not change its code. Members without one take the previous member's value plus one. Numbers
 * are not in source order, and one name is an alias of another, so a member's position in the list
 * says nothing about its code.
 */
namespace ZalvoLio.Model
{
    public enum TreeType
    {
        Department    = 1,    // 部门树
        InterunitStyle = 2, // 往来单位类别
        Interunit_Classification1Name = 3,    // 往来单位分类1
        Interunit_Classification2Name = 4,    // 往来单位分类2
        Interunit_Classification3Name = 5,    // 往来单位分类3
        Interunit_Classification4Name = 6,    // 往来单位分类4
        Interunit_Classification6Name = 7,    // 往来单位分类6
        Interunit_Classification7Name = 8,    // 往来单位分类7
        Interunit_Classification8Name = 9,    // 往来单位分类8
        Interunit_Field26 = 10,               // 其他信息1
        Interunit_Field27 = 11,               // 其他信息2
        WorkFlowType = 12,                    // 工作流类型
        CommodityStyle = 13,  // 商品类别
        V3 = 14, // V3反写往来单位
        A8 = 15, // A8往来单位
        RENMETRA = 16, // 仓盟
        GM   = 17, // 果蔓SaaS
        HH   = 18, // 畅捷通
        K3   = 19, // 金蝶K3
        V3CommodityStyle = 20,  // V3反写商品类别
        A8CommodityStyle = 21,  // A8商品类别
        V3Department = 22, // V3反写部门
        A8Department = 23, // A8部门
        V3Employee = 24, // V3反写员工
        ServiceCategory = 25,    // 服务类别树
        SaleTaskCategory = 26,   // 销售任务类别
        ServiceQuestionClassification = 27, // 问题分类
        MessageSourceType = 28, //留言来源
        U6Interunit  = 29, // 用友U6往来单位
        U6Commity = 30,    // 用友U6商品类别
        U6 = 31 , // 用友U6
        UserGroup = 32,    // 用户组
        FeeUseStyle = 33,    // 费用用途(来自费用或活动)
        ActivityUseStyle = 34, // 活动用途(来自费用或活动)
        QP = 35, // 64位
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        StandardProcessSort = 40,
        Style = 41,
        CustomerExpanField1 = 46,
        CustomerExpanField2 = 47,
        CustomerExpanField3 = 48,
        联系人扩展资料1 = 57,
        联系人扩展资料2 = 58,
        视图客户负责人归类 = 60,
        视图客户部门归类 = 61,
        视图客户部门类型归类 = 62,
        视图产品归类 = 63,
        视图产品归类报价 = 64,
        视图下属客户归类 = 65,
        视图下属客户部门归类 = 66,
        视图下属客户部门类型归类 = 67,
        视图下属客户分类归类 = 68,
        视图下属客户负责人归类 = 69,
        视图客户 = 70,
        客户扩展资料1 = 71,
        客户扩展资料2 = 72,
        客户扩展资料3 = 73,
        客户扩展资料4 = 74,
        客户扩展资料5 = 75,
        客户扩展资料6 = 76,
        客户扩展资料7 = 77,
        // 以下名称供 PubBusiness（036/048/062/077/107/122）使用（在上面的成员之后编号）
        MsgSourceType = 78,
        Customer = 79,
        CrmCustomerType = 80,
        SaleStyle = 81,
        ServiceStyle = 82,
        部门分类 = 83,
        扩展信息1 = 84,
        扩展信息2 = 85,
        /// <summary>
        /// Alias with the value 2, so it and InterunitStyle compare equal and parse to the same
        /// value, and Enum.ToString on 2 may return either name; 86 is left unused between 85 and
        /// 87.
        /// </summary>
        客户类型 = InterunitStyle, // the same tree (CRM_InterunitStyle) under 065's name
        跟单分类 = 87,
        服务分类 = 88,
        流程分类 = 89,
        产品分类 = 90,
        用户组分类 = 91,
        工作组分类 = 92,
        下级公司分类 = 93,
        单位分类 = 94,
        费用科目分类 = 95,
        渠道分类 = 96,
        合作伙伴地点 = 97,
        合作伙伴行业 = 98,
        合作伙伴规模 = 99,
        合作伙伴级别 = 100,
        合作伙伴性质 = 101,
        客户分类 = 102,
        费用科目 = 103,
        活动类型 = 104,
        问题分类 = 105,
        联系人分类1 = 106,
        联系人分类2 = 107,
        联系人分类3 = 108,
        联系人分类4 = 109,
        扩展属性1 = 110,
        扩展属性2 = 111,
        扩展属性3 = 112,
        消息中心订阅分类 = 113,
        InterunitMainColumn = 114,
        SaleTaskTemplet = 115,
        ServiceManagerStyle = 116,
        Role = 117,
        ChartRoleTemplet = 118,
        ProductType = 119,
        WfType = 120,
        CommonTree = 142,
        CoInterunitClassTree = 143,
        InterunitClass = 144,
        TaskCategory = 145,
        AgentCategory = 146,
        ProductCategory = 147,
        Area = 148,
        Industry = 149,
        CustomerCategory = 150,
        CustomerPoolCategory = 151,
        ContactsCategory = 152,
        LeadsCategory = 153,
        OpportunityCategory = 154,
        /// <summary>
        /// Has no explicit number, so it takes 154 + 1 = 155; renumbering OpportunityCategory would
        /// move it too, while the next lines jump to 157 and then back to 156.
        /// </summary>
        ContractCategory,
        InvoiceCategory = 157,
        客户 = 156,
        /// <summary>
        /// Employee through ProductPrice hold 130 to 133 even though they sit after 157 in the
        /// list; 134 and 135 are unused.
        /// </summary>
        Employee = 130,
        Product = 131,
        External = 132,
        ProductPrice = 133,
        // 以下名称供 062 的 UtilityManager（高级查询的分类选项）使用（在上面的成员之后编号）
        Chnl_Interunit_Classification1 = 121,
        Chnl_Interunit_Classification2 = 122,
        Chnl_Interunit_Classification3 = 123,
        Chnl_Interunit_Classification4 = 124,
        Chnl_Interunit_ExpanField1 = 125,
        Chnl_Interunit_ExpanField2 = 126,
        Chnl_Interunit_ExpanField3 = 127,
        BasicInfo_UserDefined20 = 128,
        BasicInfo_UserDefined21 = 129,
        InterunitClassfication1 = 136,
        InterunitClassfication2 = 137,
        InterunitClassfication3 = 138,
        InterunitClassfication4 = 139,
        /// <summary>
        /// InterunitUseTemplet and ServiceType have no explicit numbers and become 140 and 141, one
        /// past InterunitClassfication4 = 139, just below CommonTree = 142.
        /// </summary>
        InterunitUseTemplet,
        ServiceType,
        SalesTaskType = 158,
        CustomerClass  = 161,
        Sales = 159,
        Service = 160,
        OrgMan  = 162,
        /// <summary>
        /// Last member with no explicit number, so it takes 163, one past OrgMan = 162.
        /// </summary>
        InterunitDynamic,
    }

	public enum UserExperienceFunType
	{
		/// <summary>
		/// Holds value 0, so an uninitialised UserExperienceFunType reads as this member.
		/// </summary>
		UserExperience_MoudleMenu = 0,  //客户管理（5月）
		// 以下名称供 056 使用（按成员名存库）
		菜单 = 1,
	}
    /// <summary>
    /// 树的使用场合：ListViewFast 是列表页的快速筛选树（模板1，非管理页）
    /// </summary>
    public enum TreeManageType
    {
        /// <summary>
        /// Only member and implicitly 0, so default(TreeManageType) is ListViewFast.
        /// </summary>
        ListViewFast,
    }
}
