/*
 * Maps a row of template field settings: visibility when adding, general visibility, secrecy and
 * sort order as nullable ints, plus the object name from TagObjectValue, a FormFieldFlagType flag
 * and whether the field belongs to a new table.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common;

namespace ZalvoLio.Model
{
    [Serializable]
    public class TypeTemplateSettingInfo
    {
        public int? ID { get; set; }

        public string CoObjectName { get; set; }

        public int? IsShowInAdd { get; set; }

        public int? IsShow { get; set; }

        public int? IsSecrecy { get; set; }

        public int? SortOrder { get; set; }

        public FormFieldFlagType Flag { get; set; }

        public bool IsNewTable { get; set; }

        public TypeTemplateSettingInfo() { }

        public TypeTemplateSettingInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
                ID = db.ReadInt("ID");
                IsShowInAdd = db.ReadInt("isShowInAdd");
                IsShow = db.ReadInt("isShow");
                IsSecrecy = db.ReadInt("IsSecrecy");
                SortOrder = db.ReadInt("SortOrder");

                CoObjectName = db.ReadString("TagObjectValue");

                int? flag = db.ReadInt("Flag");
                // A missing Flag becomes 0 cast to FormFieldFlagType; the cast does not validate,
                // so any stored integer becomes an enum value even if no named member has it.
                Flag = (FormFieldFlagType)(flag.HasValue ? flag.Value : 0);
                var isNewTable = db.ReadBool("NewTable");
                // IsNewTable stays false unless the NewTable column yields a value.
                if (isNewTable.HasValue)
                {
                    IsNewTable = isNewTable.Value;
                }
            }
        }
    }
}
