/*
 * Models a form and its fields as read from database rows. It also defines a small holder that
 * pairs a control type with a list of key/value properties. FormInfo and FormField each take a
 * DataRow and read its columns through an ISqlDbFieldReader. Columns that may be null get fixed
 * fallbacks, while required columns are unwrapped with .Value. FormInfo also turns a
 * comma-separated UseModel column into a comma-joined list of display names. It does this only
 * when right validation is switched on. FormField copies its loaded ID, ShowType and FieldName
 * into Old* properties, so later edits can be compared with the loaded values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 改为格式模型
    /// </summary>
    public class FormInfo
    {
        public int ID { get; set; }
        public int CoTempleteID { get; set; }
        public string Name { get; set; }
        public FormType CoObject { get; set; }

        /// <summary>
        /// 表单类型名称
        /// </summary>
        public string FormTypeName
        {
            // Computed on every read from CoObject, so it always follows the current CoObject
            // value.
            get
            {
                return CoObject.GetNamedEnumItemDisplayName();
            }
        }

        public string Explain { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreatorTypeID { get; set; }
        public string CreatorName { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string EditorTypeID { get; set; }
        public string EditorName { get; set; }

        public string UseModel { get; set; }

        /// <summary>
        /// 表单对应字段的类型
        /// 0-客户字段
        /// 1-联系人字段
        /// 20-订单字段
        /// 21-订单产品字段
        /// 3-合同、销售机会
        /// (客户字段 联系人字段对应从项目合并而来的数据)
        /// </summary>
        public FormFieldType FieldType { get; set; }

        /// <summary>
        /// 0-不启用 1-启用
        /// </summary>
        public int? IsValidateRight { get; set; }

        /// <summary>
        /// The defaults here (CoTempleteID 1, IsValidateRight 0, CoObject Form) match the fallbacks
        /// the DataRow constructor uses for null columns.
        /// </summary>
        public FormInfo()
        {
            this.FieldType = FormFieldType.CustomerField;
            this.ID = 0;
            this.Name = string.Empty;
            this.CoObject = FormType.Form;
            this.Explain = string.Empty;
            this.CoTempleteID = 1;
            this.IsValidateRight = 0;
        }

        /// <summary>
        /// UseModels is used only when the row does not have IsValidateRight equal to 1. When it is
        /// 1 and UseModel holds text, a new list built from that column replaces the argument. The
        /// caller's list is not modified in either case.
        /// </summary>
        public FormInfo(DataRow dr,List<string> UseModels = null)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
            // ID is required: a null ID column throws InvalidOperationException through .Value.
            ID = reader.ReadInt("ID").Value;
            Name = reader.ReadString("Name");
            var type = typeof(FormType);
            var CoObject_str = reader.ReadString("CoObject");
            // IsEnumDefined compares names exactly, so any text that is not an exact FormType name
            // falls back to FormType.Form. This includes a name that differs only in case, even
            // though Enum.Parse is called with ignoreCase.
            CoObject = type.IsEnumDefined(CoObject_str)?(FormType)Enum.Parse(type, CoObject_str, true):FormType.Form;
            
            Explain = reader.ReadString("Explain");
            // A null FieldType becomes 0 and is then cast directly to FormFieldType. The number is
            // not checked against the defined values.
            FieldType = (FormFieldType)(reader.ReadInt("FieldType") ?? 0);
            // The column is spelled CoTemplateID while the property is CoTempleteID. A null value
            // gives 1, matching the parameterless constructor.
            CoTempleteID = reader.ReadInt("CoTemplateID") ?? 1;
            IsValidateRight =reader.ReadInt("IsValidateRight");
            if (IsValidateRight.HasValue)
            {
                // Only the value 1 turns on UseModel parsing. A value of 0, any other number, or
                // null leaves UseModel to come from the UseModels argument.
                if (IsValidateRight != null && IsValidateRight.Value == 1)
                {
                    var UseModelStrs = reader.ReadString("UseModel");
                    if (!String.IsNullOrWhiteSpace(UseModelStrs))
                    {

                        // Empty and whitespace-only pieces are dropped, but pieces are not
                        // trimmed. So "fee, bbs" gives "fee" and " bbs", and " bbs" matches no
                        // case below.
                        var UseModelStrs_arr = UseModelStrs.Split(',').Where(p => !String.IsNullOrWhiteSpace(p)).ToList();
                        UseModels = new List<string>();
                        for (var i = 0; i < UseModelStrs_arr.Count; i++)
                        {
                            // Matching is case-insensitive. For example, "Fee,BBS,xyz" adds the
                            // Fee and Bbs display names in that order, and "xyz" is skipped
                            // silently.
                            switch (UseModelStrs_arr[i].ToLower())
                            {
                                case "fee":   //费用报销
                                    UseModels.Add(CrmBizObjectType.Fee.ToDisplayName());
                                    break;
                                case "interunit":  //往来单位
                                    UseModels.Add(CrmBizObjectType.Interunit.ToDisplayName());
                                    break;
                                case "mytask":   //工作管理
                                    UseModels.Add(CrmBizObjectType.MyTask.ToDisplayName());
                                    break;
                                case "schedule": //日程安排
                                    UseModels.Add(CrmBizObjectType.Schedule.ToDisplayName());
                                    break;
                                case "allcanreport": //综合查询
                                    UseModels.Add(CrmBizObjectType.AllCanReport.ToDisplayName());
                                    break;
                                case "activity": //活动管理
                                    UseModels.Add(CrmBizObjectType.Activity.ToDisplayName());
                                    break;
                                case "bbs": //社区
                                    UseModels.Add(CrmBizObjectType.Bbs.ToDisplayName());
                                    break;
                                default:
                                    break;
                            }

                        }
                    }
                }
            }
            // A null or empty list gives an empty string, never null. For example, two matched
            // names become "A,B" with no spaces.
            UseModel = UseModels != null && UseModels.Count > 0 ? string.Join(",", UseModels) : string.Empty;
            CreatorTypeID = reader.ReadString("CreatorTypeID");
            CreatorName = reader.ReadString("CreatorName");
            CreateDate = reader.ReadDateTime("CreateDate");
            EditorTypeID = reader.ReadString("EditorTypeID");
            EditorName = reader.ReadString("EditorName");
            ModifyDate = reader.ReadDateTime("ModifyDate");
        }
    }

    /// <summary>
    /// 改为格式字段模型
    /// </summary>
    public class FormField
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 格式ID
        /// </summary>
        public int FormID { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 控件类型
        /// </summary>
        public FormFieldShowType ShowType { get; set; }

        /// <summary>
        /// 控件类型名称
        /// </summary>
        public string ShowTypeName
        {
            // Like FormTypeName, this is computed from ShowType on each read.
            get
            {
                return ShowType.GetNamedEnumItemDisplayName();
            }
        }

        /// <summary>
        /// 默认值数组
        /// </summary>
        public string DefaultValueArray { get; set; }
        /// <summary>
        /// 是否详细字段 默认为1
        /// 0-简洁
        /// 1-详细
        /// </summary>
        public int isDetail { get; set; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 保留小数位数
        /// </summary>
        public int Digital { get; set; }
        /// <summary>
        /// 样式
        /// </summary>
        public string StyleClass { get; set; }

        /// <summary>
        /// 自动选取标志
        /// </summary>
        public int GetValueFlag { get; set; }

        /// <summary>
        /// 单选或多选点击执行的JS方法名
        /// </summary>
        public string ClickFunction { get; set; }

        /// <summary>
        /// 可用
        /// </summary>
        public string ValueChangeFunction { get; set; }

        /// <summary>
        /// 字段类型
        /// 0-客户字段
        /// 1-联系人字段
        /// 20-订单字段
        /// 21-订单产品字段
        /// 3-合同、销售机会
        /// (客户字段和联系人字段是对应项目合并过后的字段)
        /// </summary>
        public FormFieldType FieldType { get; set; }

        /// <summary>
        /// 该字段是否允许为空
        /// </summary>
        public bool IsAllowNull { get; set; }

        /// <summary>
        /// OldID, OldShowType and OldFieldName are set by the DataRow constructor to the loaded ID,
        /// ShowType and FieldName. They keep those values even if the current properties are
        /// changed later.
        /// </summary>
        public int OldID { get; set; }

        public FormFieldShowType OldShowType { get; set; }

        public string OldFieldName { get; set; }


        /// <summary>
        /// 是否显示在域
        /// </summary>
        public bool IsShow { get; set; }

        /// <summary>
        /// 是否显示在新建页面
        /// </summary>
        public bool IsShowInAdd { get; set; }

        /// <summary>
        /// 是否属于保密字段
        /// </summary>
        public bool IsSecrecy { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public int CoTempletID { get; set; }

        /// <summary>
        /// 前缀ID
        /// 1 基本联系人字段
        /// 2 客户字段
        /// 3 联系人字段
        /// 4 联系人地址字段
        /// 5 系统联系人字段
        /// 6 地址
        /// 9 发票信息表
        /// 11 商务机会字段
        /// 12 机会干系人
        /// 39 业务订单字段
        /// 40 订单产品字段
        /// 43 合同分配字段 
        /// </summary>
        public int? TablePrefix { get; set; }


        //格式字段表最大长度
        public int? MaxLength { get; set; }

        /// <summary>
        /// 格式字段表字段是否默认则页面无法修改和删除 0-可以修改 1-不能修改
        /// </summary>
        public int IsDefault { get; set; }  

        public string TableName { get; set; }

        /// <summary>
        /// Leaves every property at its type default. IsShow, IsShowInAdd and IsAllowNull start as
        /// false here, while the DataRow constructor defaults them to true.
        /// </summary>
        public FormField()
        {
        }

        public FormField(DataRow dr)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
            // ID, FormID, ShowType, isDetail, digital, getValueFlag and FieldType are required. A
            // null in any of them throws InvalidOperationException through .Value.
            this.ID = reader.ReadInt("ID").Value;
            this.FormID = reader.ReadInt("FormID").Value;
            this.FieldName = reader.ReadString("name");
            // Enum.ToObject accepts any integer, so a number with no named FormFieldShowType
            // member is kept as is instead of being rejected.
            this.ShowType = (FormFieldShowType)Enum.ToObject(typeof(FormFieldShowType), reader.ReadInt("ShowType").Value);
            this.DefaultValueArray = reader.ReadString("DefaultValueArray");
            this.isDetail = reader.ReadInt("isDetail").Value;
            this.DisplayName = reader.ReadString("DisplayName");
            this.Digital = reader.ReadInt("digital").Value;
            this.StyleClass = reader.ReadString("StyleClass");
            this.GetValueFlag = reader.ReadInt("getValueFlag").Value;
            this.ClickFunction = reader.ReadString("clickFunction");
            this.ValueChangeFunction = reader.ReadString("ValueChangeFunction");
            this.FieldType = (FormFieldType)reader.ReadInt("FieldType").Value;
            // These copies must come after ID, ShowType and FieldName are assigned, or they would
            // capture default values.
            this.OldID = this.ID;
            this.OldShowType = this.ShowType;
            this.OldFieldName = this.FieldName;
            int? num = reader.ReadInt("IsShow");
            // Any nonzero number means true, and a null column means true. For example, 0 gives
            // false, while 1 or 2 gives true.
            this.IsShow = num.HasValue ? Convert.ToBoolean(num.Value) : true;
            num = reader.ReadInt("isShowInAdd");
            this.IsShowInAdd = num.HasValue ? Convert.ToBoolean(num.Value) : true;
            num = reader.ReadInt("IsSecrecy");
            // Unlike the other flags, a null IsSecrecy column gives false.
            this.IsSecrecy = num.HasValue ? Convert.ToBoolean(num.Value) : false;
            num = reader.ReadInt("isAllowNull");
            this.IsAllowNull = num.HasValue ? Convert.ToBoolean(num.Value) : true;

            num = reader.ReadInt("CoTempletID");
            // A null template ID falls back to 1, the same fallback FormInfo uses.
            this.CoTempletID = num.HasValue ? num.Value : 1;
            // TablePrefix and MaxLength stay null when their columns are null. No fallback is
            // applied.
            this.TablePrefix = reader.ReadInt("TablePrefix");
            this.MaxLength = reader.ReadInt("MaxLength");
            num = reader.ReadInt("IsDefault");
            // A null IsDefault column gives 0, which means the field can be modified.
            this.IsDefault = num.HasValue ? num.Value : 0;
            this.TableName = reader.ReadString("TableName");
        }
    }
    /// <summary>
    /// 通过字段密级字典 和联动配置  =》 转换成前端页面所需要的字典数据
    /// </summary>
    public class FieldCoProperties
    {
        /// <summary>
        /// 字段的控件类型
        /// </summary>
        public FormFieldShowType DataType { get; set; }

        /// <summary>
        /// 字段密级字典
        /// </summary>
        public List<KeyValuePair<string, string>> CoProperties { get; set; }
    }
}
