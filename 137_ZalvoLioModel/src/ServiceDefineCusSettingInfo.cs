/*
 * Holds one serializable service field display setting read from a data row. It records whether
 * the field shows on add and in general, its sort order, the target object name, a flag and a
 * new-table marker.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    [Serializable]
    public class ServiceDefineCusSettingInfo
    {
        public int? ID { get; set; }
        /// <summary>
        /// 对应的字段
        /// </summary>
        public string CoObjectName { get; set; }
        public int? IsShowInAdd { get; set; }
        public int? IsShow { get; set; }
        public int? SortOrder { get; set; }
        public FormFieldFlagType Flag { get; set; }
        public bool IsNewTable { get; set; }
        public ServiceDefineCusSettingInfo() { }
        public ServiceDefineCusSettingInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
               
                this.IsShowInAdd = reader.ReadInt("isShowInAdd");
                this.IsShow = reader.ReadInt("isShow");
                this.SortOrder = reader.ReadInt("SortOrder");
                // CoObjectName is read from the TagObjectValue column.
                this.CoObjectName = reader.ReadString("TagObjectValue");
                int? flag = reader.ReadInt("Flag");
                // A missing Flag value is cast from 0, so Flag takes the enum's zero value rather
                // than staying unset.
                this.Flag = (FormFieldFlagType)(flag.HasValue ? flag.Value : 0);
                bool? isEvent = reader.ReadBool("NewTable");
                // IsNewTable keeps its default false when the NewTable value is missing.
                if (isEvent.HasValue)
                {
                    this.IsNewTable = isEvent.Value;
                }
               
            }
            
            
        
        }

    }
}
