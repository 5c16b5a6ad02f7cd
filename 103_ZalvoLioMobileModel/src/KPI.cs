using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// KPI类
    /// </summary>
    public class KpiInfo : AnnexBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }

        /// <summary>
        /// 分类Id
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { get; set; }

        /// <summary>
        /// 使用的任务类型
        /// </summary>
        [DataMember]
        [Field("TaskTypeId", DataType.String)]
        public string TaskTypeId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String)]
        public string Name { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [Field("CreateTime", DataType.DateTime)]
        public string CreateTime { get; set; }


        /// <summary>
        /// 创建人（姓名）
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建人（Id）
        /// </summary>
        [DataMember]
        [Field("CreatorTypeId", DataType.String)]
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 总分
        /// </summary>
        [DataMember]
        [Field("MaxScore", DataType.Decimal)]
        public decimal MaxScore { get; set; }

        /// <summary>
        /// KPI目标明显
        /// </summary>
        [DataMember]
        [Field("KpiList", DataType.String)]
        public List<KpiItemInfo> KpiList { get; set; }

        /// <summary>
        /// 任务是否有要打分的人
        /// </summary>
        [DataMember]
        [Field("IsScorer", DataType.Boolean)]
        public bool IsScorer { get; set; }

        /// <summary>
        /// 评分人名称（一个或多个）
        /// </summary>
        [DataMember]
        [Field("ScorerName", DataType.String)]
        public string ScorerName { get; set; }

        /// <summary>
        /// 任务收件人
        /// </summary>
        [DataMember]
        [Field("TaskCreatorTypeId", DataType.String)]
        public string TaskCreatorTypeId { get; set; }

        /// <summary>
        /// 目标达成日期
        /// </summary>
        [DataMember]
        [Field("targetDate", DataType.DateTime)]
        public string TargetDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Field("Comment", DataType.String)]
        public string Comment { get; set; }

        /// <summary>
        /// 总分
        /// </summary>
        [DataMember]
        [Field("SumScore", DataType.Decimal)]
        public decimal? SumScore { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [DataMember]
        [Field("TaskType", DataType.Int32)]
        public Int32? TaskType { get; set; }

        /// <summary>
        /// 当前任务是否被选中打分
        /// </summary>
        [DataMember]
        [Field("IsCheck", DataType.Boolean)]
        public bool IsCheck { get; set; }

        /// <summary>
        /// 任务是否已评分
        /// </summary>
        [DataMember]
        [Field("HasScore", DataType.Boolean)]
        public bool HasScore { get; set; }
        /// <summary>
        /// 评分模式：1：基础模式；2：百分比模式
        /// </summary>
        [DataMember]
        [Field("ScorePattern", DataType.Int32)]
        public int ScorePattern { get; set; }
        /// <summary>
        /// 当前登陆用户拥有的KPI类型ID，逗号分隔
        /// </summary>
        [DataMember]
        [Field("NowRightKpiTypeID", DataType.String)]
        public string NowRightKpiTypeID { get; set; }
        /// <summary>
        /// 是否判断打分的时间范围，默认为False
        /// </summary>
        [DataMember]
        [Field("CheckScoreDay", DataType.Boolean)]
        public bool CheckScoreDay { get; set; }
        /// <summary>
        /// 打分时间范围为当前时间前后多少天，CheckScoreDay为True时有效，默认为0
        /// </summary>
        [DataMember]
        [Field("ScoreInDays", DataType.Int32)]
        public int ScoreInDays { get; set; }

        /// <summary>
        /// 是否启用查看KPI评分日志
        /// </summary>
        [DataMember]
        [Field("KpiSocreLogView", DataType.Boolean)]
        public bool KpiSocreLogView { get; set; }
    }

    /// <summary>
    /// This is one weighted line of a KPI sheet. A KpiInfo carries these items in KpiList.
    /// </summary>
    public class KpiItemInfo : AnnexBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }

        /// <summary>
        /// 任务分类
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String)]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Field("Description", DataType.String)]
        public string Description { get; set; }

        /// <summary>
        /// 权重占比
        /// </summary>
        [DataMember]
        [Field("Percentage", DataType.Decimal)]
        public float? Percentage { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        [DataMember]
        [Field("Score", DataType.Decimal)]
        public decimal? Score { get; set; }

        /// <summary>
        /// 评分值
        /// </summary>
        [DataMember]
        [Field("ScoreDetail", DataType.Decimal)]
        public decimal ScoreDetail { get; set; }

        /// <summary>
        /// 数据来源类型
        /// 0:自定义分项
        /// 1:客户资料积分情况
        /// 2:客户资料积分比例
        /// 3:客户拜访次数
        /// 4:拜访次数占比
        /// 5:未到门店拜访客户数比例
        /// 6:商机总数统计
        /// 7:商机阶段成功率
        /// 8:任务总数统计
        /// 9:任务按时完成比例
        /// 10:任务按时完成率
        /// 11:使用工作流评分
        /// 12:应收款回款金额占比
        /// 13:客户建档个数
        /// 14:客户拜访记录数
        /// 15:商机跟进总数
        /// 16:日程小结样书
        /// 17:准时出席会议
        /// 18:商机跟进及时率
        /// 19:拜访客户参会率
        /// 20:参会人数及时率
        /// 21:会议纪要及时率
        /// 22:签到总次数(按天)
        /// 23:准时签到统计
        /// 24:最早签到统计
        /// 25:客户满意度调查，满意项占比
        /// 26:无空白项调查数量
        /// 27:有空白项调查数量
        /// 28:商机跟进述职占比
        /// 29:拜访客户签到总次数
        /// 30:正常拜访客户数统计
        /// 31:拜访记录总数统计
        /// 32:日程任务完成占比
        /// 33:主动完成日程数统计
        /// 34:关闭日程数统计
        /// 35:关闭日程数占比
        /// 36:工资总额排名
        /// 37:月离职率排名 
        /// 38:加班总时常排名 
        /// </summary>
        [DataMember]
        [Field("SourceType", DataType.Int32)]
        public Int32? SourceType { get; set; }

        /// <summary>
        /// 是否有打分权限，1查看，2修改 
        /// </summary>
        [DataMember]
        [Field("HaveScoreRight", DataType.Int32)]
        public int HaveScoreRight { get; set; }
    }
}
