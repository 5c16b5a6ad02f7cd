/*
 * Holds a serializable service template's name, style, sort order, and form and flow settings,
 * read from a data row or left empty.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ServiceTemplateInfo
    {
        public int? ID { get; set; }
        public string Name { get; set; }

        public int? StyleID { get; set; }

        public string StyleName { get; set; }

        public int? SortOrder { get; set; }

        public bool UseForm { get; set; }

        public int? FormID { get; set; } 

        public int? FlowID { get; set; }
        /// <summary>
        /// IsFlowEnabled is kept as a nullable integer, not turned into a bool as UseForm is.
        /// </summary>
        public int? IsFlowEnabled { get; set; }
        
        public ServiceTemplateInfo() { }

        public ServiceTemplateInfo(DataRow dr)
        {
            // Every property is read unconditionally from the row's columns by the reader.
            ISqlDbFieldReader reader=DbFieldReaderFactory.CreateReader(dr);
            this.ID = reader.ReadInt("ID");
            this.Name = reader.ReadString("Name");
            this.StyleID = reader.ReadInt("StyleID");
            this.StyleName = reader.ReadString("StyleName");
            this.SortOrder = reader.ReadInt("SortOrder");
            // UseForm keeps its default false when the column value is missing, while the nullable
            // properties take null.
            bool? b = reader.ReadBool("UseForm");
            if (b.HasValue)
            {
                this.UseForm = b.Value;
            }
            this.FormID = reader.ReadInt("FormID");
            this.FlowID = reader.ReadInt("FlowID");
            this.IsFlowEnabled = reader.ReadInt("IsFlowEnabled");

        }
    }
}
