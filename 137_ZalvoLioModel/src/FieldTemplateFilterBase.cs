/*
 * Selects field templates by business object type, key type and an optional template id. Only
 * TemplateId can be null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（FieldTemplateFilterBase）
    /// </summary>
    [Serializable]
    public class FieldTemplateFilterBase
    {
        public CrmBizObjectType CobjectType { get; set; }

        public FieldTemplateKeyType FieldTemplateKeyType { get; set; }

        public int? TemplateId { get; set; }
    }
}
