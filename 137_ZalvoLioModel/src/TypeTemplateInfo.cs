/*
 * Describes one template definition, with its approval and signing modes, form link and workflow
 * settings, built by setters or from a DataRow. The row constructor reads columns through an
 * ISqlDbFieldReader. It maps the two mode columns from fixed English strings to enums, and the
 * flag columns from integers to booleans. CheckMethod and SignMethod are computed on each read
 * from the current enum values, so they follow any later change to OrderOfSign or
 * WayOfSendMessage.
 */
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using System;
using System.Collections.Generic;
using System.Data;
namespace ZalvoLio.Model
{
    [Serializable]
    /// <summary>
    /// 模板定义数据模型
    /// </summary>
    public class TypeTemplateInfo
    {
        /// <summary>
        /// 模板定义编号
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// 模板定义内容长度
        /// </summary>
        public int? ContentLen { get; set; }
        /// <summary>
        /// 是否说明模板
        /// </summary>
        public bool UseDes { get; set; }
        /// <summary>
        /// 是否表单模板
        /// </summary>
        public bool UseForm { get; set; }
        /// <summary>
        /// 业务类型，活动（0）、费用（1）、合同 （2）
        /// </summary>
        public TypeTemplate OpType { get; set; }
        /// <summary>
        /// 审批方式
        /// </summary>
        public CheckMethodType OrderOfSign { get; set; }

        /// <summary>
        /// 审批方式名称（字符串）
        /// </summary>
        public string CheckMethod
        {
            get
            {
                // Display text comes from EnumNameConvert for whatever OrderOfSign holds,
                // including its default when the row gave no recognised value.
                return EnumNameConvert.GetNamedEnumItemDisplayName(OrderOfSign);
            }
        }

        /// <summary>
        /// 签署方式
        /// </summary>
        public SignMethodType WayOfSendMessage { get; set; }

        /// <summary>
        /// 签署方式
        /// </summary>
        public string SignMethod
        {
            get
            {
                return EnumNameConvert.GetNamedEnumItemDisplayName(WayOfSendMessage);
            }
        }
        /// <summary>
        /// 模板定义内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 表单模板编号
        /// </summary>
        public int? FormID { get; set; }
        /// <summary>
        /// 模板类型编号
        /// </summary>
        public string TemplateType { get; set; }
        /// <summary>
        /// 创建人TypeID
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 表单名称
        /// </summary>
        public string FormName { get; set; }
        /// <summary>
        /// 编辑类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 编辑类型（-1未启用 0启用 1存根）
        /// </summary>
        public int EditType { get; set; }

        /// <summary>
        /// 审批人输入时的匹配姓名
        /// </summary>
        public string CheckerName { get; set; }

        /// <summary>
        /// 审批人
        /// </summary>
        public List<EmployeeInfo> Checker
        {
            // Checker, CheckerName, Signer and SignerName are not read from a row, so the row
            // constructor leaves them null.
            get;
            set;
        }
        /// <summary>
        /// 签署人输入时的匹配姓名
        /// </summary>
        public string SignerName
        {
            get;
            set;
        }
        /// <summary>
        /// 签署人
        /// </summary>
        public List<EmployeeInfo> Signer { get; set; }

        /// <summary>
        /// 工作流模板ID
        /// </summary>
        public int? FlowID { get; set; }

        /// <summary>
        /// 是否启用流程开关
        /// </summary>
        public bool? EnabledFlow { get; set; }


        public TypeTemplateInfo()
        {
        }

        /// <summary>
        /// OpType is not read here either and keeps the enum's default value.
        /// </summary>
        public TypeTemplateInfo(DataRow row)
        {
            // A null row leaves every property at its default.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.ID = sqlReader.ReadInt("ID");
                this.ModifiedDate = sqlReader.ReadDateTime("ModifiedDate");
                this.ContentLen = sqlReader.ReadInt("ContentLen");
                // Comparing an int? with 1 gives true only for exactly 1; null, 0 or 2 all give
                // false.
                this.UseDes = sqlReader.ReadInt("useDes") == 1;
                this.UseForm = sqlReader.ReadInt("useForm") == 1;
                // Matching is exact and case-sensitive: a null or any other text hits no case and
                // leaves OrderOfSign at the enum's default.
                switch (sqlReader.ReadString("OrderOfSign"))
                {
                    case "Sequence":
                        this.OrderOfSign = CheckMethodType.Sequence;
                        break;
                    case "Simultaneity":
                        this.OrderOfSign = CheckMethodType.Simultaneity;
                        break;
                }

                // Only the exact strings "After signed" and "Before sign" are recognised; anything
                // else leaves WayOfSendMessage at its default.
                switch (sqlReader.ReadString("WayOfSendMessage"))
                {
                    case "After signed":
                        this.WayOfSendMessage = SignMethodType.AfterSigned;
                        break;
                    case "Before sign":
                        this.WayOfSendMessage = SignMethodType.BeforeSign;
                        break;
                }

                this.Content = sqlReader.ReadString("Content");
                // FormID and FlowID stay null when the reader returns no value.
                this.FormID = sqlReader.ReadInt("FormID");
                this.TemplateType = sqlReader.ReadString("TemplateType");
                this.CreatorTypeID = sqlReader.ReadString("CreatorTypeID");
                this.CreateDate = sqlReader.ReadDateTime("CreateDate");
                this.FormName = sqlReader.ReadString("FormName");
                // TypeName is filled from the Name column.
                this.TypeName = sqlReader.ReadString("Name");
                int? notNullEditType = sqlReader.ReadInt("EditType");

                // A null EditType becomes 0, which the property's comment lists as enabled.
                if (notNullEditType.HasValue)
                {
                    EditType = notNullEditType.Value;
                }
                else
                {
                    EditType = 0;
                }
                this.FlowID = sqlReader.ReadInt("FlowID");
                // EnabledFlow stays nullable, so a null from ReadBool is kept.
                this.EnabledFlow = sqlReader.ReadBool("EnabledFlow");

            }
        }
    }
}
