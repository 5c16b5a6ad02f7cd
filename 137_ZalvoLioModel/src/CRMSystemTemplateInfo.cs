/*
 * Holds one platform form template row and fills it from a DataRow through the reader that
 * DbFieldReaderFactory creates for that row. The DataRow constructor reads each column once and
 * turns a null result into the type default, so a partly filled row still yields a usable object.
 * The parameterless constructor leaves everything at defaults for callers that set the properties
 * themselves.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 平台表单模板实体类
    /// </summary>
    [Serializable]
    public class CRMSystemTemplateInfo
    {
        /// <summary>
        /// 表单模板ID
        /// </summary>
        public int TempletID { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        public int SortOrder { get; set; }

        public bool EnabledForm { get; set; }

        public bool isDefault { get; set; }

        public string TempletTypeName { get; set; }

        public int UseFormID { get; set; }
        /// <summary>
        /// 必需验证字段
        /// </summary>
        public string HasValidateRequirementFields { get; set; }

        public CrmBizObjectType CoObjectType { get; set; }

        /// <summary>
        /// 高级搜索时调用
        /// </summary>
        public string SubType { get; set; }

        public int Flag { get; set; }

        public int FlowID { get; set; }

        public bool EnabledFlow { get; set; }

        public bool EnabledQRcode { get; set; }

        /// <summary>
        /// 此表单的格式说明
        /// </summary>
        public string Description { get; set; }


        public CRMSystemTemplateInfo()
        {
        }

        /// <summary>
        /// 将datarow数据库记录创建CRMSystemTemplateInfo对象。
        /// </summary>
        /// <param name="row">该表数据</param>
        public CRMSystemTemplateInfo(DataRow row)
        {
            // A null row skips every read, which gives the same all-default object as the
            // parameterless constructor.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // value is declared as object so the one variable can carry both ReadInt and
                // ReadBool results; each int read becomes 0 on null, so an empty SortOrder, for
                // example, gives 0.
                object value = reader.ReadInt("TempletID");
                TempletID = value == null ? 0 : (int)value;
                // Name is read from the TempletName column, so the column name and the property
                // name differ here.
                Name = reader.ReadString("TempletName");
                value = reader.ReadInt("SortOrder");
                SortOrder = value == null ? 0 : (int)value;
                value = reader.ReadBool("EnabledForm");
                EnabledForm = value == null ? false : Convert.ToBoolean(value);
                value = reader.ReadBool("isDefault");
                isDefault = value == null ? false : Convert.ToBoolean(value);
                // Like the other reads, a null result falls back to the default value, so a row
                // with no CobjectType can still be loaded.
                value = reader.ReadString("CobjectType");
                // A non-null value is turned into text and then mapped to the enum by
                // CrmBizObjectTypeDBMap.FromDBString.
                CoObjectType = value == null ? default(CrmBizObjectType) : CrmBizObjectTypeDBMap.FromDBString(value.ToString());
                value = reader.ReadInt("Flag");
                Flag = value == null ? 0 : (int)value;
                value = reader.ReadInt("FlowID");
                FlowID = value == null ? 0 : (int)value;
                value = reader.ReadBool("EnabledFlow");
                EnabledFlow = value == null ? false : Convert.ToBoolean(value);
                value = reader.ReadInt("UseFormID");
                UseFormID = value == null ? 0 : (int)value;

                // String columns are assigned as read, with no fallback, so a null stays null in
                // SubType, HasValidateRequirementFields and TempletTypeName.
                SubType = reader.ReadString("SubType");
                HasValidateRequirementFields = reader.ReadString("HasValidateRequirementFields");
                TempletTypeName = reader.ReadString("TempletTypeName");

                value = reader.ReadBool("EnabledQRcode");
                EnabledQRcode = value == null ? false : Convert.ToBoolean(value);

                Description = reader.ReadString("Description");
            }
        }
    }
}
