/*
 * Holds the field codes of template fields as constants, and each value is equal to its constant's
 * name. Because these values must match the codes kept as FieldNameCode, renaming a constant is
 * harmless but changing one of its strings breaks the match.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 模板字段的字段编码（ConstDefine 表的 FieldNameCode）
    /// </summary>
    public static class FieldNameCodeDefine
    {
        /// <summary>
        /// Classifications 1 through 4 each have a separate code, matching the four classification
        /// fields a customer carries elsewhere in this model.
        /// </summary>
        public const string TAG_INTERUNIT_CLASSIFICATION1 = "TAG_INTERUNIT_CLASSIFICATION1";
        public const string TAG_INTERUNIT_CLASSIFICATION2 = "TAG_INTERUNIT_CLASSIFICATION2";
        public const string TAG_INTERUNIT_CLASSIFICATION3 = "TAG_INTERUNIT_CLASSIFICATION3";
        public const string TAG_INTERUNIT_CLASSIFICATION4 = "TAG_INTERUNIT_CLASSIFICATION4";
        public const string TAG_INTERUNIT_CREATEDATE = "TAG_INTERUNIT_CREATEDATE";
        public const string TAG_INTERUNIT_MODIFYDATE = "TAG_INTERUNIT_MODIFYDATE";
        public const string TAG_INTERUNIT_STYLE = "TAG_INTERUNIT_STYLE";
        public const string TAG_INTERUNIT_SERIALNUMBER = "TAG_INTERUNIT_SERIALNUMBER";
        public const string TAG_INTERUNIT_NAME = "TAG_INTERUNIT_NAME";
        public const string TAG_INTERUNIT_TELEPHONE = "TAG_INTERUNIT_TELEPHONE";
        public const string TAG_INTERUNIT_EMAIL = "TAG_INTERUNIT_EMAIL";
        public const string TAG_INTERUNIT_DESCRIPTION = "TAG_INTERUNIT_DESCRIPTION";
    }
}
