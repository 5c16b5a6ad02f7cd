/*
 * Holds an employee's experience summaries, where each category (intake record, work, education,
 * transaction and a final one) has a text description and a nullable length. The inherited
 * employee fields come from EmployeeInfo. The DataRow constructor lets the base class read its
 * columns first and then reads the extension columns through an ISqlDbFieldReader. Init can be
 * called afterwards to normalise every writable string property before the text is used further.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 扩展信息类数据对象
    /// </summary>
    public class EmployeeExtInfo : EmployeeInfo
    {
        #region 成员属性

        /// <summary>
        /// 最终履历       
        /// </summary>
        public string FimalExperience { get; set; } 

        /// <summary>
        /// 应聘(入职)时间-长度  
        /// </summary>
        public int? InRecordExperienceLen { get; set; }

        /// <summary>
        /// 应聘(入职)时间-描述  
        /// </summary>
        public string InRecordExperience { get; set; }

        /// <summary>
        /// 工作经历-长度 
        /// </summary>
        public int? WorkExperienceLen { get; set; }

        /// <summary>
        /// 工作经历-描述 
        /// </summary>
        public string WorkExperience { get; set; }

        /// <summary>
        /// 教育经历-长度 
        /// </summary>
        public int? EduExperienceLen { get; set; }


        /// <summary>
        /// 教育经历-描述 
        /// </summary>
        public string EduExperience { get; set; }

        /// <summary>
        /// 交易经历-长度  
        /// </summary>
        public int? TranExperienceLen { get; set; }


        /// <summary>
        /// 交易经历-描述  
        /// </summary>
        public string TranExperience { get; set; }


        /// <summary>
        /// 成功经历
        /// </summary>
        public int? FimalExperienceLen { get; set; }

        #endregion

        public EmployeeExtInfo() { }
        /// <summary>
        /// Each value read here stays null when row is null. FimalExperienceLen is not read from
        /// the row and keeps whatever value it was given elsewhere.
        /// </summary>
        public EmployeeExtInfo(DataRow row)
            : base(row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                FimalExperience = reader.ReadString("FimalExperience");
                InRecordExperienceLen = reader.ReadInt("InRecordExperienceLen");
                InRecordExperience = reader.ReadString("InRecordExperience");
                WorkExperienceLen = reader.ReadInt("WorkExperienceLen");
                WorkExperience = reader.ReadString("WorkExperience");
                EduExperienceLen = reader.ReadInt("EduExperienceLen");
                EduExperience = reader.ReadString("EduExperience");
                TranExperienceLen = reader.ReadInt("TranExperienceLen");
                TranExperience = reader.ReadString("TranExperience");
            }
        }

        /// <summary>
        /// 初始化入职记录头表文本属性
        /// </summary>
        public void Init()
        {
          
            // GetProperties returns inherited public properties as well, so the string fields
            // declared on EmployeeInfo are normalised along with the ones declared here.
            foreach (System.Reflection.PropertyInfo p in typeof(EmployeeExtInfo).GetProperties())
            {
                if (p.CanWrite)
                {
                    // A null string becomes "". Non-string properties fall through both branches
                    // and are never touched.
                    if (p.GetValue(this, null) == null && p.PropertyType == typeof(string))
                    {
                        p.SetValue(this, "", null);
                    }
                    else
                       if (p.PropertyType == typeof(string))
                       {
                           // This branch is reached only for non-null strings. For example, "  abc
                           // " is trimmed to "abc" and then passed through ReplaceSqlInjectChar
                           // before being written back.
                           p.SetValue(this, p.GetValue(this, null).ToString().Trim().ReplaceSqlInjectChar(), null);
                       }

                }
            }


        }

    }
}
