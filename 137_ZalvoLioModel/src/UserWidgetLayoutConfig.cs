/*
 * Holds one widget's layout settings for an employee type: which widget, whether it is shown or
 * expanded, auto reload, position and order. It also holds options used by particular widgets,
 * such as topic mode, work-review filters, postile settings and schedule range. The DataRow
 * constructor reads every column through an ISqlDbFieldReader. Two read-only values are derived
 * from the stored ones: WidgetName looks up a display name by the enum member's name, and
 * WaitWorkFlag folds the two work-review flags into one number.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
	/// <summary>
	/// 下表模型 [dbo].[T_User_Widget_Layout_Config]
	/// </summary>
	public class UserWidgetLayoutConfig
	{

		#region 公共属性
		/// <summary>
		/// 部件编号
		/// </summary>
		public Int32 ID { get; set; }
			
		/// <summary>
		/// 部件名称，参考ZalvoLio.Common.Util.EnumNameConvert类中的字典 0-20
		/// </summary>
		public Widget Widget { get; set; }

		/// <summary>
		/// 部件名称，参考ZalvoLio.Common.Util.EnumNameConvert类中的字典 0-20
		/// </summary>
		public String WidgetName 
        {
            get
            {
                // The name dictionary is fetched from the Widget enum type on every read, and the
                // lookup key is the text of this.Widget.ToString(). A name with no entry gives
                // String.Empty.
                var dict = EnumNameConvert.GetNamedEnumNameDict(typeof(Widget));
                if (dict.Contains(this.Widget.ToString()))
                    return dict[this.Widget.ToString()].ToString();
                else return String.Empty;
            }
            // The setter discards its value, so assigning WidgetName has no effect and the name
            // always follows Widget.
            set { }
		}
            
		/// <summary>
		/// 是否显示该部件
		/// </summary>
		public Boolean IsShow { get; set; }

		/// <summary>
		/// 该部件是展开状态还是收放状态
		/// </summary>
		public Boolean IsExpand { get; set; }

		/// <summary>
		/// 是否自动刷信
		/// </summary>
		public Boolean IsAutoReload { get; set; }

		/// <summary>
		/// 部件布局位置
		/// </summary>
		public Postion Postion { get; set; }

		/// <summary>
		/// 员工类别编号
		/// </summary>
		public String EmployeeTypeID { get; set; }

        /// <summary>
        ///企业圈的模式 0: 全显示 1: 精简版 2:商业效率核心版 3:私信
        /// </summary>
        public Int32 TopicMode { get; set; }

        /// <summary>
        /// 是否只显示置顶评论
        /// </summary>
        public bool ShowTopTopic { get; set; }

        /// <summary>
        /// 工作审核里面：是否显示待审核工作
        /// </summary>
        public bool ShowWaitAuditWork { get; set; }
        /// <summary>
        /// 工作审核里面：是否显示待签阅工作
        /// </summary>
        public bool ShowWaitSignWork { get; set; }
        /// <summary>
        /// 工作审核里面：得到工作flag
        /// </summary>
        public int WaitWorkFlag
        {
            get
            {
                // Works as two bits, with audit worth 1 and sign worth 2. Both give 3, audit only
                // gives 1, sign only gives 2 and neither gives 0.
                if (ShowWaitAuditWork && ShowWaitSignWork)
                {
                    return 3;
                }
                else if (ShowWaitAuditWork)
                {
                    return 1;
                }
                else if (ShowWaitSignWork)
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// 周程安排：指定日程包含的日程类型
        /// </summary>
        public String IncludeObjectType { get; set; }

        /// <summary>
        /// 日程批复: 类型
        /// </summary>
        public String PostileObjectType { get; set; }

        /// <summary>
        /// 日程批复: 批复日期
        /// </summary>
        public Int32 PostileDate { get; set; }

        /// <summary>
        /// 日程批复: 限量
        /// </summary>
        public Int32 PostileRange { get; set; }

        /// <summary>
        /// 日程安排: 是否显示已完成工作
        /// </summary>
        public Boolean ShowCompletedWork { get; set; }

        /// <summary>
        /// 日程范围
        /// </summary>
        public ScheduleViewRangeType? ScheduleRange { get; set; }

		#endregion       

		#region -Ctors-
		/// <summary>
		/// 初始化默认构造函数
		/// </summary>
		public UserWidgetLayoutConfig() 
		{}

		/// <summary>
		/// 初始化部件布局配置信息
		/// </summary>
		/// <param name="row"></param>
		public UserWidgetLayoutConfig(DataRow row) 
		{
			// The row is used without a null check, so callers must pass a row.
			ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // Every cast column is converted straight to a non-nullable type, except
            // ScheduleRange, which alone keeps an absent value as null.
            this.ID = (Int32)reader.ReadInt("ID");
            // The column name here is lowercase "widget". Any stored number is cast to Widget,
            // even one with no named member.
            this.Widget = (Widget)reader.ReadInt("widget");
            this.IsShow = (Boolean)reader.ReadBool("IsShow");
            this.IsExpand = (Boolean)reader.ReadBool("IsExpand");
            this.IsAutoReload = (Boolean)reader.ReadBool("IsAutoReload");
            this.Postion = (Postion)reader.ReadInt("Postion");
            this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            this.SortOrder = (Int32)reader.ReadInt("SortOrder");
            this.TopicMode = (Int32)reader.ReadInt("TopicMode"); // 企业圈的模式
            this.ShowTopTopic = (Boolean)reader.ReadBool("ShowTopTopic");
            this.ShowWaitAuditWork = (bool)reader.ReadBool("ShowWaitAuditWork");
            this.ShowWaitSignWork = (bool)reader.ReadBool("ShowWaitSignWork");
            //周程列表部件中的类型类型
            this.IncludeObjectType = reader.ReadString("IncludeObjectType");
            //日程批复中的批复日期
            this.PostileDate = (Int32)reader.ReadInt("PostileDate");
            //日程批复中的批复类型
            this.PostileObjectType = reader.ReadString("PostileObjectType");
            //日程批复中的批复限量
            this.PostileRange = (Int32)reader.ReadInt("PostileRange");
            //日程安排中的显示已完成
            this.ShowCompletedWork = (Boolean)reader.ReadBool("ShowCompletedWork");
            //范围日程
            int? iRange = reader.ReadInt("ScheduleRange");
            // HasValue chooses the branch. A stored 2 becomes (ScheduleViewRangeType)2, while an
            // empty column gives a null ScheduleRange rather than the enum's zero member.
            this.ScheduleRange = iRange.HasValue ? ((ScheduleViewRangeType)iRange.GetValueOrDefault()) : (new Nullable<ScheduleViewRangeType>());
        }

		#endregion


	}
}
