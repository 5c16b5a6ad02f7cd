using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Model
{
    /// <summary>
    /// Cooperator and Receiver start empty from either constructor; nothing here reads them from
    /// the row.
    /// </summary>
    [Serializable]
    public class TaskTempletDetailInfo : TaskTempletBaseInfo
    {
        public TaskTempletDetailInfo() 
        {
            Cooperator = new List<ListItem>();
            Receiver = new List<ListItem>();
        }

        /// <summary>
        /// The lists are only created when row is non-null; a null row leaves Cooperator and
        /// Receiver null and Content unread.
        /// </summary>
        public TaskTempletDetailInfo(DataRow row):base(row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                Content = reader.ReadString("Content");
                Cooperator = new List<ListItem>();
                Receiver = new List<ListItem>();
            }
        }

        public string Content { get; set; }

        public Dictionary<string, object> DynamicPropertys { get; set; }
    }

    [Serializable]
    public class TaskTempletBaseInfo
    {
        /// <summary>
        /// ID object for column 'ID'.
        /// </summary>
        public Nullable<int> ID { get; set; }
        /// <summary>
        /// Name object for column 'Name'.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Cooperator object for column 'Cooperator'.
        /// </summary>
        public List<ListItem> Cooperator { get; set; }
        /// <summary>
        /// Receiver object for column 'Receiver'.
        /// </summary>
        public List<ListItem> Receiver { get; set; }
        /// <summary>
        /// CreatorTypeID object for column 'CreatorTypeID'.
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// CreateDate object for column 'CreateDate'.
        /// </summary>
        public Nullable<DateTime> CreateDate { get; set; }
        /// <summary>
        /// TempletType object for column 'TempletType'.
        /// </summary>
        public TaskTempletType TempletType { get; set; }

        /// <summary>
        /// 任务模板分类名
        /// </summary>
        public string TempletTypeName
        {
            get
            {
                // Looks up the display name for the current TempletType by its enum name; an enum
                // value with no named entry yields an empty string.
                System.Collections.Hashtable dDict = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumNameDict(typeof(TaskTempletType));
                 if (!dDict.ContainsKey(this.TempletType.ToString()))
                    return "";
                  return dDict[TempletType.ToString()].ToString();
            }
          
        }
        /// <summary>
        /// FormID object for column 'FormID'.
        /// </summary>
        public Nullable<int> FormID { get; set; }
        /// <summary>
        /// MinTask object for column 'MinTask'.
        /// </summary>
        public Nullable<double> MinTask { get; set; }
        /// <summary>
        /// NormalTask object for column 'NormalTask'.
        /// </summary>
        public Nullable<double> NormalTask { get; set; }
        /// <summary>
        /// SpurtTask object for column 'SpurtTask'.
        /// </summary>
        public Nullable<double> SpurtTask { get; set; }
        /// <summary>
        /// Subject object for column 'Subject'.
        /// </summary>
        public string Subject { get; set; }

        public TaskTempletBaseInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property at its default instead of throwing.
        /// </summary>
        public TaskTempletBaseInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreateDate = reader.ReadDateTime("CreateDate");
                ID = reader.ReadInt("ID");
                Name = reader.ReadString("Name");
                // TempletType is read with .Value, so a null TempletType column throws; the other
                // columns may be null.
                TempletType = (TaskTempletType)reader.ReadInt("TempletType").Value;
                FormID = reader.ReadInt("FormID");
                MinTask = reader.ReadDouble("MinTask");
                NormalTask = reader.ReadDouble("NormalTask");
                SpurtTask = reader.ReadDouble("SpurtTask");
                Subject = reader.ReadString("Subject");
            }
        }
    }
        
}
