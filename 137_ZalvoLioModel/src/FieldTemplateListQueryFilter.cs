/*
 * Query conditions for listing field templates. The object type, field type, usage type and key
 * type are non-nullable enums, so each always holds a value, and only TemplateId can be left null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（FieldTemplateListQueryFilter）
    /// </summary>
    [Serializable]
    public class FieldTemplateListQueryFilter
    {
        public CrmBizObjectType CobjectType { get; set; }

        public FieldTemplateFieldType FieldType { get; set; }

        public int? TemplateId { get; set; }

        public FieldTemplateUsedType TemplateUsedType { get; set; }

        /// <summary>
        /// 字段键类型
        /// </summary>
        public FieldTemplateKeyType FieldTemplateKeyType { get; set; }
    }
}
