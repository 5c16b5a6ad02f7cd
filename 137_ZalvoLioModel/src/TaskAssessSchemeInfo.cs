/*
 * Describes a task-assessment scheme: its name, creator and editor, score settings, and who scores
 * whom. The DataRow constructor fills only the scalar columns. The scoring mode is not stored
 * directly; it is derived from MaxScore through ScoreModeTypeName. The KPI lists, range lists and
 * employee lists are left for callers to assign.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;
using System.Data;
namespace ZalvoLio.Model
{
    [Serializable]
   public class TaskAssessSchemeInfo
    {
        #region 成员属性
       public int? ID { get; set; }
        public string TypeID { get; set; } 
        public string Name { get; set; } 
        /// <summary>
        /// Computed on each read and has no setter. Only the exact strings "5", "10" and "100" map
        /// to a mode; any other text, or null, gives null.
        /// </summary>
        public AssessScoreModeType? ScoreModeType 
        {
            get
            {
                switch (ScoreModeTypeName)
                {
                    case "5":
                        return AssessScoreModeType.M5;
                    case "10":
                        return AssessScoreModeType.M10;
                    case "100":
                        return AssessScoreModeType.M100;
                    default:
                        return null;

                }
            }
        } 
        public string ScoreModeTypeName { get; set; }
        /// <summary>
        /// This list and the other KPI lists are not set by either constructor, so they are null
        /// until assigned.
        /// </summary>
        public List<TaskAssessKPIItemInfo> WeekKPIList { get; set; }
        public List<TaskAssessKPIItemInfo> DayKPIList { get; set; }
        public List<TaskAssessKPIItemInfo> MonthKPIList { get; set; }
        public DateTime? CreateTime { get; set; }
        public string CreatorTypeId { get; set; } 
        public string CreatorName { get; set; } 
        public DateTime? ModifyDate { get; set; } 
        public string EditorTypeId { get; set; } 
        public string EditorName { get; set; }
        public string FinishMan { get; set; }
        public float? DayPercentage{ get; set; }
        public float? WeekPercentage{ get; set; }
        public float? MonthPercentage{ get; set; }
        public List<TaskAssessRangeInfo> AssessList{ get; set; }
        public List<TaskAssessRangeInfo> ExamineList { get; set; }
       public decimal MaxScore { get; set; }
       public string Assess { get; set; }
       public string Examine { get; set; }
       public ScorePatternType ScorePattern { get; set; }
       public bool? AllowSuperior { get; set; }
       public bool? AllowPrincipal { get; set; }
       public bool? CheckScoreDay { get; set; }
       public int? ScoreInDays { get; set; }

       public bool? IsDelete { get; set; }

       /// <summary>
       /// 评分人列表: the name the data layer uses for Assess (the same value).
       /// </summary>
       public string AssessPersonal
       {
           get { return Assess; }
           set { Assess = value; }
       }

       /// <summary>
       /// 被考核人列表: the name the data layer uses for Examine (the same value).
       /// </summary>
       public string Examinee
       {
           get { return Examine; }
           set { Examine = value; }
       }

       /// <summary>
       /// 日总结表单编号
       /// </summary>
       public string DaySummaryTemplateId { get; set; }

       /// <summary>
       /// 周计划表单编号
       /// </summary>
       public string WeekPlanTemplateId { get; set; }

       /// <summary>
       /// 周总结表单编号
       /// </summary>
       public string WeekSummaryTemplateId { get; set; }

       /// <summary>
       /// 评分人
       /// </summary>
       public List<EmployeeInfo> List_AssessPersonal { get; set; }

       /// <summary>
       /// 被考核人
       /// </summary>
       public List<EmployeeInfo> List_Examinee { get; set; }
        #endregion

        /// <summary>
        /// These defaults are applied only here. The DataRow constructor does not chain to this
        /// one, so it relies on the row for ScoreInDays and ScorePattern.
        /// </summary>
        public TaskAssessSchemeInfo()
        {
            ScoreInDays = 0;
            ScorePattern = ScorePatternType.Total;
        }

        public TaskAssessSchemeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                CheckScoreDay = reader.ReadBool("CheckScoreDay");
                ScoreInDays = reader.ReadInt("ScoreInDays");
                // The row value is cast straight to the enum, so the integer stored in
                // ScorePattern must match a ScorePatternType member.
                ScorePattern = (ScorePatternType)reader.ReadInt("ScorePattern");
                AllowSuperior = reader.ReadBool("AllowSuperior");
                AllowPrincipal = reader.ReadBool("AllowPrincipal");
                IsDelete = reader.ReadBool("IsDelete");
                ID = reader.ReadInt("ID"); 
                TypeID = reader.ReadString("TypeID"); 
                Name = reader.ReadString("Name");
                CreateTime = reader.ReadDateTime("CreateDate");
                CreatorTypeId = reader.ReadString("CreatorTypeID"); 
                CreatorName = reader.ReadString("CreatorName"); 
                ModifyDate = reader.ReadDateTime("ModifyDate");
                EditorTypeId = reader.ReadString("EditorTypeId"); 
                EditorName = reader.ReadString("EditorName");
                // Requires the MaxScore column to yield a value, because calling .Value on a null
                // result throws InvalidOperationException.
                MaxScore = reader.ReadDecimal("MaxScore").Value;
                // Math.Round on a decimal rounds halves to even. For example, 10.00 becomes "10",
                // which gives M10, while 12.5 becomes "12", which gives no ScoreModeType.
                ScoreModeTypeName = Math.Round(MaxScore).ToString();

                // Removes only trailing commas from the stored list text. For example, "a,b,,"
                // becomes "a,b". Commas inside the list are kept.
                Assess = reader.ReadString("Assess").TrimEnd(new char[]{','});
                Examine = reader.ReadString("Examine").TrimEnd(new char[]{','});
            }
        }
    }
}
