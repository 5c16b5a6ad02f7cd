/*
 * Holds one reminder message tied to a business object, and adds its subject, description, sender,
 * flags, replacement text and target object to what RemindMessageInfo holds. The DataRow
 * constructor first lets the base class read its own columns. It then reads this class's columns
 * through one ISqlDbFieldReader and maps the MainCoObject text to a CrmBizObjectType through
 * CrmBizObjectTypeDBMap. CoInterunit and every Remind...Lst property are never read from the row,
 * so they stay null on a loaded object until the code that builds it sets them.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 单据提醒消息的模型
    /// </summary>
   public class ObjectRemindMessageInfo:RemindMessageInfo
    {
        #region ---属性---
      
        /// <summary>
        /// 主体对象的提醒消息编号
        /// </summary>
        public Nullable<Int32> RemindID { get; set; }

        /// <summary>
        /// 被操作对象的类型
        /// </summary>
        public Nullable<CrmBizObjectType> MainCoObject { get; set; }

        /// <summary>
        /// 被操作对象的类型编号
        /// </summary>
        public String MainCoObjectTypeID { get; set; }
      

        /// <summary>
        /// 提醒显示类型  
        /// </summary>
        public String RemindTypeID { get; set; }

       /// <summary>
       /// 提醒标题 
       /// </summary>
        public String RemindSubject { get; set; }

        /// <summary>
        /// 提醒描述 
        /// </summary>
        public String RemindDescription { get; set; }

        /// <summary>
        /// 消息发送者编号 
        /// </summary>
        public String RemindCreatorTypeID { get; set; }

        /// <summary>
        /// 消息发送者名称 
        /// </summary>
        public String RemindCreatorName { get; set; }

        /// <summary>
        /// 提醒创建时间 
        /// </summary>
        public Nullable<DateTime> RemindCreateDate { get; set; }

        /// <summary>
        /// 是否由系统自动添加1是，0：不是 
        /// </summary>
        public Nullable<Int32> IsSystem { get; set; }

        /// <summary>
        /// 提醒类型：
        /// -1：自动提醒(数据和逾期工作未处理的3天的工作)
        /// 1来自其他人的单据提醒
        /// 2来自单据提醒
        /// 3：用户自定义
        /// 4：系统错误提示，只可删除。
        /// </summary>
        public Nullable<Int32> Flag { get; set; }

        /// <summary>
        /// 消息替换符 
        /// </summary>
        public String Replacement { get; set; }

        /// <summary>
        /// 消息替换符名称 
        /// </summary>
        public String ReplacementName { get; set; }

        /// <summary>
        /// 查看的部门编号 
        /// </summary>
        public String CoInterunit { get; set; }

        /// <summary>
        /// 查看人员编号 
        /// </summary>
        public String CoRemindUser { get; set; }

        /// <summary>
        /// 提醒时间 
        /// </summary>
        public String RemindDateTime { get; set; }

        /// <summary>
        /// 前台传递的，接受提醒的员工编号列表
        /// </summary>
        public String RemindReceiverLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的资讯编号列表
        /// </summary>
        public String RemindBbsLst { get; set; }

        /// <summary>
        /// 前台传递的，受到提醒的我的任务编号列表
        /// </summary>
        public String RemindMyTaskLst { get; set; }


        /// <summary>
        /// 前台传递的，收到提醒的日程安排编号列表
        /// </summary>
        public String RemindSchedulesLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的往来单位编号列表
        /// </summary>
        public String RemindInterunitLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的联系人编号列表
        /// </summary>
        public String RemindLinkManLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的营销任务编号列表
        /// </summary>
        public String RemindSalesTaskLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的登记记录编号列表
        /// </summary>
        public String RemindSalesRegisterLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的客户服务编号列表
        /// </summary>
        public String RemindServiceLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的客户活动编号列表
        /// </summary>
        public String RemindActivityLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的客户费用编号列表
        /// </summary>
        public String RemindFeeLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的新品定价编号列表
        /// </summary>
        public String RemindPriceLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的销售合同编号列表
        /// </summary>
        public String RemindContractLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的预约会议编号列表
        /// </summary>
        public String RemindMeetLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的派车计划单编号列表
        /// </summary>
        public String RemindCarLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的签收汇款单编号列表
        /// </summary>
        public String RemindGatherLst { get; set; }

        /// <summary>
        /// 前台传递的，收到提醒的签收合同编号列表
        /// </summary>
        public String RemindGatherContractLst { get; set; }

        #endregion

        #region -Ctors-

        /// <summary>
        /// Leaves every property of this class null, while the inherited part is set up by
        /// RemindMessageInfo's parameterless constructor.
        /// </summary>
        public ObjectRemindMessageInfo() { }

        /// <summary>
        /// The base(row) call runs before this body, so the inherited columns are handled even when
        /// row is null, and what happens then is decided in RemindMessageInfo.
        /// </summary>
        public ObjectRemindMessageInfo(DataRow row)
            : base(row)
        {
            // A null row gives an object whose own properties all stay null, the same as the
            // parameterless constructor.
            if (row != null)
            {
                // One reader wraps the row and serves every column read below.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.RemindID = reader.ReadInt("RemindID");
                String objtype = reader.ReadString("MainCoObject");
                // A null, empty or all-whitespace MainCoObject column gives null without calling
                // FromDBString, so only non-blank text is mapped. For example, "   " yields null.
                this.MainCoObject = !String.IsNullOrWhiteSpace(objtype) ? CrmBizObjectTypeDBMap.FromDBString(objtype) : (Nullable<CrmBizObjectType>)null;
                this.MainCoObjectTypeID = reader.ReadString("MainCoObjectTypeID");
                this.RemindTypeID = reader.ReadString("RemindTypeID");
                this.RemindSubject = reader.ReadString("RemindSubject");
                this.RemindDescription = reader.ReadString("RemindDescription");
                this.RemindCreatorTypeID = reader.ReadString("RemindCreatorTypeID");
                this.RemindCreatorName = reader.ReadString("RemindCreatorName");
                this.RemindCreateDate = reader.ReadDateTime("RemindCreateDate");
                // IsSystem and Flag are kept as raw integers. The meanings listed on those
                // properties are not checked here, so any stored number, such as 7, is kept as it
                // is.
                this.IsSystem = reader.ReadInt("IsSystem");
                this.Flag = reader.ReadInt("Flag");
                this.Replacement = reader.ReadString("Replacement");
                this.ReplacementName = reader.ReadString("ReplacementName");
                this.CoRemindUser = reader.ReadString("CoRemindUser");
                // RemindDateTime is read as text, not as a date, so it keeps whatever format the
                // column holds. CoRemindUser is read here but CoInterunit is not.
                this.RemindDateTime = reader.ReadString("RemindDateTime");
            }
        }
        #endregion
    }
}
