using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// How one field of a business form is set up (a ConstDefine custom setting row): the table field and
    /// its label, where and how it shows, whether it is required, secret or editable, its default and
    /// scripts, and the form/template it belongs to.
    /// </summary>
    [Serializable]
    public class ConstDefineCustomSettingInfo
    {
        public int? Id { get; set; }

        public string CoTableField { get; set; }

        public string TagObjectName { get; set; }

        public string TagObjectValue { get; set; }

        public string OldTagObjectName { get; set; }

        public string CoObject { get; set; }

        public int? CoTempletID { get; set; }

        public int? FormID { get; set; }

        public int? TablePrefix { get; set; }

        public int? SortOrder { get; set; }

        public int? RowPosition { get; set; }

        public int? IsShow { get; set; }

        public int? IsShowInAdd { get; set; }

        public int? IsAllowNull { get; set; }

        public int? IsSecrecy { get; set; }

        public int? IsDefault { get; set; }

        public int? IsDetail { get; set; }

        public int? IsSysData { get; set; }

        public int? CanEdit { get; set; }

        public bool IsDynamic { get; set; }

        public bool? IfStartUse { get; set; }

        public FormFieldFlagType Flag { get; set; }

        public FormFieldShowType? ShowType { get; set; }

        public FieldValueFlag? GetValueFlag { get; set; }

        public string DefaultValueArray { get; set; }

        public int? Digital { get; set; }

        public string StyleClass { get; set; }

        public string ClickFunction { get; set; }

        public string ValueChangeFunc { get; set; }

        public string MapPropertyField { get; set; }

        public List<string> CoMapPropertyFields { get; set; }

        public List<string> Options { get; set; }

        public List<FieldPrefixConditionRelation> PrefixCondition { get; set; }

        public ConstDefineCustomSettingInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public ConstDefineCustomSettingInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.CoTableField = reader.ReadString("CoTableField");
                this.TagObjectName = reader.ReadString("TagObjectName");
                this.TagObjectValue = reader.ReadString("TagObjectValue");
                this.OldTagObjectName = reader.ReadString("OldTagObjectName");
                this.CoObject = reader.ReadString("CoObject");
                this.CoTempletID = reader.ReadInt("CoTempletID");
                this.FormID = reader.ReadInt("FormID");
                this.TablePrefix = reader.ReadInt("TablePrefix");
                this.SortOrder = reader.ReadInt("SortOrder");
                this.RowPosition = reader.ReadInt("RowPosition");
                this.IsShow = reader.ReadInt("IsShow");
                this.IsShowInAdd = reader.ReadInt("IsShowInAdd");
                this.IsAllowNull = reader.ReadInt("IsAllowNull");
                this.IsSecrecy = reader.ReadInt("IsSecrecy");
                this.IsDefault = reader.ReadInt("IsDefault");
                this.IsDetail = reader.ReadInt("IsDetail");
                this.IsSysData = reader.ReadInt("IsSysData");
                this.CanEdit = reader.ReadInt("CanEdit");
                this.IsDynamic = reader.ReadBool("IsDynamic") ?? default(bool);
                this.IfStartUse = reader.ReadBool("IfStartUse");
                this.DefaultValueArray = reader.ReadString("DefaultValueArray");
                this.Digital = reader.ReadInt("Digital");
                this.StyleClass = reader.ReadString("StyleClass");
                this.ClickFunction = reader.ReadString("ClickFunction");
                this.ValueChangeFunc = reader.ReadString("ValueChangeFunc");
                this.MapPropertyField = reader.ReadString("MapPropertyField");
                this.Id = reader.ReadInt("ID");
                this.Flag = (FormFieldFlagType)(reader.ReadInt("Flag") ?? 0);
                int? showType = reader.ReadInt("ShowType");
                if (showType.HasValue)
                {
                    this.ShowType = (FormFieldShowType)showType.Value;
                }
                int? getValueFlag = reader.ReadInt("GetValueFlag");
                if (getValueFlag.HasValue)
                {
                    this.GetValueFlag = (FieldValueFlag)getValueFlag.Value;
                }
            }
        }

        /// <summary>
        /// The same value as Id; some callers use this spelling.
        /// </summary>
        public int? ID
        {
            get { return this.Id; }
            set { this.Id = value; }
        }

        /// <summary>
        /// The same value as IsShowInAdd; some callers use this spelling.
        /// </summary>
        public int? isShowInAdd
        {
            get { return this.IsShowInAdd; }
            set { this.IsShowInAdd = value; }
        }

        /// <summary>
        /// The same value as IsAllowNull; some callers use this spelling.
        /// </summary>
        public int? isAllowNull
        {
            get { return this.IsAllowNull; }
            set { this.IsAllowNull = value; }
        }

        /// <summary>
        /// The same value as IsDetail; some callers use this spelling.
        /// </summary>
        public int? isDetail
        {
            get { return this.IsDetail; }
            set { this.IsDetail = value; }
        }

        /// <summary>
        /// A new TTarget holding this setting's values: every public property of TSource that TTarget
        /// has under the same name, writable and of an assignable type, is copied (e.g. a field setting
        /// into its mobile form, ConstDefineCustomSettingInfoMobile). Other target properties keep their
        /// defaults.
        /// </summary>
        public TTarget CopySameObjectProperty2Other<TSource, TTarget>()
            where TSource : ConstDefineCustomSettingInfo
            where TTarget : new()
        {
            TTarget target = new TTarget();
            foreach (PropertyInfo source in typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!source.CanRead || source.GetIndexParameters().Length > 0)
                    continue;
                PropertyInfo dest = typeof(TTarget).GetProperty(source.Name, BindingFlags.Public | BindingFlags.Instance);
                if (dest != null && dest.CanWrite && dest.PropertyType.IsAssignableFrom(source.PropertyType))
                    dest.SetValue(target, source.GetValue(this, null), null);
            }
            return target;
        }
    }
}
