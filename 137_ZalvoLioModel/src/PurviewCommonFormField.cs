/*
 * Maps one form field permission row: the business object, permission subject, form and field it
 * covers, and whether that field is shown and editable.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 表单字段权限(CRM_PurviewCommon_FormField 的一行):某权限对象对表单某字段是否显示、是否可录入
    /// </summary>
    [Serializable]
    public class PurviewCommonFormField
    {
        public PurviewCommonFormField() { }

        /// <summary>
        /// A null row leaves PurviewType at (PurviewType)0 and every other property null.
        /// </summary>
        public PurviewCommonFormField(DataRow dataRow)
        {
            if (dataRow != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dataRow);
                // ID, FormId, FieldId, IsShow and IsInput stay nullable, so a null column is kept
                // as null here.
                this.ID = reader.ReadInt("ID");
                this.CoObject = reader.ReadString("CoObject");
                // A null PurviewType column becomes (PurviewType)0 rather than null, because the
                // property is not nullable. Any other integer is cast without checking that
                // PurviewType defines it.
                this.PurviewType = (PurviewType)(reader.ReadInt("PurviewType") ?? 0);
                this.PurviewObjectID = reader.ReadString("PurviewObjID");
                this.FormId = reader.ReadInt("FormId");
                this.FieldId = reader.ReadInt("FieldId");
                this.IsShow = reader.ReadInt("IsShow");
                this.IsInput = reader.ReadInt("IsInput");
            }
        }

        public int? ID { get; set; }

        /// <summary>
        /// 业务对象(库中的字符串形式)
        /// </summary>
        public string CoObject { get; set; }

        /// <summary>
        /// 权限对象类型
        /// </summary>
        public PurviewType PurviewType { get; set; }

        /// <summary>
        /// 权限对象编号(列 PurviewObjID)
        /// </summary>
        public string PurviewObjectID { get; set; }

        public int? FormId { get; set; }

        public int? FieldId { get; set; }

        /// <summary>
        /// 1 显示,0 隐藏
        /// </summary>
        public int? IsShow { get; set; }

        /// <summary>
        /// 1 可录入,其它只读
        /// </summary>
        public int? IsInput { get; set; }
    }
}
