/*
 * Carries one item of a user's work list, a schedule entry or another business object, for
 * display: its dates, creator, state, delegation, location and colours. The row constructor reads
 * the columns through the shared field reader and parses the object type from text. For schedule
 * items it also derives an overdue flag and a display colour from the end date, routine flag,
 * state and stored colour. DelegationTypeName turns the delegation enum into a display name
 * through EnumNameConvert. The constructor does not fill AnnexList or HeadPicture.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 我的工作简过实体
    /// </summary>
    [Serializable]
    public class MyWorkInfo
    {
        /// <summary>
        /// 任务记录id
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public CrmBizObjectType ObjectType { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建人ID
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int? State { get; set; }

        /// <summary>
        /// 是否例行
        /// </summary>
        public bool? IsRoutineWork { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// 截至时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 扩展字段
        /// </summary>
        public string ExtendField { get; set; }

        /// <summary>
        /// 对象类型名称
        /// </summary>
        public string ObjectTypeName { get; set; }

        /// <summary>
        /// 工作委托类型
        /// </summary>
        public TaskDelegationType? DelegationType { get; set; }

        /// <summary>
        /// 工作委托类型名称
        /// </summary>
        public string DelegationTypeName
        {
            // Reading this property has a side effect: a null DelegationType is set to Self before
            // the lookup, so after the first read DelegationType is never null.
            get
            {
                if (DelegationType == null)
                {
                    this.DelegationType = TaskDelegationType.Self;
                }
                // The dictionary is looked up by the member name from ToString, for example
                // "Self". A member with no entry returns a fixed fallback name instead of
                // throwing.
                var nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(TaskDelegationType));
                if (nameDict.ContainsKey(this.DelegationType.Value.ToString()) == false)
                {
                    return "自己";
                }
                return nameDict[this.DelegationType.Value.ToString()].ToString();
            }
        }

        /// <summary>
        /// 颜色类型
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// 日程类型ID
        /// </summary>
        public string CoScheduleTypeID { get; set; }

        /// <summary>
        /// 手动输入的优先级
        /// </summary>
        public string ScheduleLevelName { get; set; }

        /// <summary>
        /// 是否公开
        /// </summary>
        public bool? IsOpen { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public double? Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public double? Latitude { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string AdressName { get; set; }

        /// <summary>
        /// 是否过期
        /// </summary>
        public bool IsOverdue { get; set; }

        /// <summary>
        /// 颜色类型
        /// </summary>
        public string LevelColor { get; set; }

        /// <summary>
        /// 表单ID
        /// </summary>
        public int? FormID { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPicture { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<AnnexInfo> AnnexList { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MyWorkInfo()
        {

        }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">我的工作兼任务记录</param>
        public MyWorkInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ScheduleLevelName = reader.ReadString("ScheduleLevelName");
                this.CoScheduleTypeID = reader.ReadString("CoScheduleTypeID");
                this.BeginDate = reader.ReadDateTime("BeginDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.EndDate = reader.ReadDateTime("EndDate");
                this.ExtendField = reader.ReadString("ExtendField");
                this.IsRoutineWork = reader.ReadBool("IsRoutineWork");
                // ObjectType is stored as text and parsed case-insensitively. Enum.Parse throws if
                // the text is null or parses to no value, so one bad row stops construction.
                this.ObjectType = (CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), reader.ReadString("ObjectType"), true);
                this.State = reader.ReadInt("State");
                this.Subject = reader.ReadString("Subject");
                this.TypeID = reader.ReadString("TypeID");
                this.ObjectTypeName = reader.ReadString("ObjectTypeName");
                // A null DelegationType column stays null here, and DelegationTypeName later
                // treats it as Self.
                this.DelegationType = (TaskDelegationType?)reader.ReadInt("DelegationType");

                #region 日程的处理

                // Only schedule items get IsOverdue and Color. For every other object type,
                // IsOverdue stays false and Color stays null.
                if (this.ObjectType == CrmBizObjectType.Schedule)
                {
                    //判断是否过期
                    this.IsOverdue = this.EndDate.HasValue && this.EndDate.Value < DateTime.Now;

                    //判断是否是例行会议
                    if (IsRoutineWork == true)
                    {
                        // A routine item gets this fixed colour whatever its end date or state.
                        this.Color = "#339900";
                    }
                    else
                    {
                        //判断是否是过期，如果过期则根据完成状态判断颜色
                        if (this.IsOverdue == true)
                        {
                            // For an overdue item, states 1 and 2 show black and any other state,
                            // including null, shows red. For example, EndDate yesterday with State
                            // 3 gives red.
                            this.Color = this.State == 1 || this.State == 2 ? "#000000" : "#FF0000";
                        }
                        else
                        {
                            // For an item that is not overdue, states 1 and 2 still show black.
                            // Otherwise the row's own Color is used when it is not blank, and red
                            // when it is: State 0 with Color "#3366CC" keeps "#3366CC", while
                            // State 0 with an empty Color gives red. An item with no EndDate is
                            // never overdue and always takes this branch.
                            this.Color = this.State == 1 || this.State == 2 ? "#000000" : !string.IsNullOrWhiteSpace(reader.ReadString("Color")) ? reader.ReadString("Color") : "#FF0000";
                        }

                    }
                }

                #endregion 日程的处理

                // LevelColor always gets the raw Color column for every object type, separate from
                // the computed Color above.
                this.LevelColor = reader.ReadString("Color");
                this.IsOpen = reader.ReadBool("IsOpen");
                this.Longitude = reader.ReadDouble("Longitude");
                this.Latitude = reader.ReadDouble("Latitude");
                this.AdressName = reader.ReadString("AdressName");
                this.FormID = reader.ReadInt("FormID");
                this.Description = reader.ReadString("Description");
            }
        }
    }
}
