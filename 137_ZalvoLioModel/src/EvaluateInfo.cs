/*
 * Holds one evaluation of a business object and maps the evaluation type to and from its stored
 * text. The DataRow constructor reads the record's columns, and EvaluateTypeDBMap supplies the
 * parsing, the stored form and the display label.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class EvaluateInfo
    {
        public long? ID { get; set; }

        public CrmBizObjectType? CoObject { get; set; }

        public string CoObjectTypeID { get; set; }

        public EvaluateType? EvaluateType { get; set; }

        public string CreateTypeID { get; set; }

        public string CreateName { get; set; }

        public DateTime? CreateDate { get; set; }

        public int PraiseEvaluateCount { get; set; }

        public string PraiseEvaluateName { get; set; }

        public int PoorEvaluateCount { get; set; }

        public EvaluateInfo()
        {
        }
        /// <summary>
        /// The count properties and PraiseEvaluateName are not read here and keep their defaults.
        /// </summary>
        public EvaluateInfo(DataRow row)
        {
            var reader = DbFieldReaderFactory.CreateReader(row);
            // The int read is widened to long? for ID.
            ID = reader.ReadInt("ID");
            CoObject = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("CoObject"));
            CoObjectTypeID = reader.ReadString("CoObjectTypeID");
            // The rating type is parsed from its own Evaluate column.
            EvaluateType = EvaluateTypeDBMap.FromDBString(reader.ReadString("Evaluate"));
            CreateTypeID = reader.ReadString("CreateTypeID");
            CreateName = reader.ReadString("CreateName");
            CreateDate = reader.ReadDateTime("CreateDate");
        }
    }

    public static class EvaluateTypeDBMap
    {
        /// <summary>
        /// Stores the member name, so Praise becomes "Praise", which FromDBString reads back.
        /// </summary>
        public static string ToDBString(this EvaluateType t)
        {
            return t.ToString();
        }

        public static EvaluateType FromDBString(string dbstr)
        {
            EvaluateType dt;
            // Parsing ignores case, so "praise" gives Praise; null or unmatched text throws
            // BusinessException instead of returning a default.
            if (!Enum.TryParse(dbstr, true, out dt))
                throw new Common.Exception.BusinessException(ZalvoLio.Common.Resources.UILang.CrmCommon.ENUMITEM_NOTFOUND);
            return dt;
        }

        /// <summary>
        /// Only Praise and Poor have labels, and any other value shows as an empty string.
        /// </summary>
        public static string ToDisplayName(this EvaluateType o)
        {
            switch (o)
            {
                case EvaluateType.Praise: return "好评";
                case EvaluateType.Poor: return "差评";
                default: return "";
            }
        }
    }
}
