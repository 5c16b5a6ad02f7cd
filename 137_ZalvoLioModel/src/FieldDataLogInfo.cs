/*
 * Records one logged value of a form field: the business object and form it belongs to, the detail
 * row and tab, the field name and value, and who changed it and when. The row constructor reads
 * every column through the shared field reader. It turns the stored object-type text into a
 * FormDataType and stops the whole construction when that text does not parse.
 */
using System;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 字段数据日志实体
    /// </summary>
    public class FieldDataLogInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 日志所属对象类型
        /// </summary>
        public FormDataType CoObject { get; set; }

        /// <summary>
        /// 日志关联对象ID
        /// </summary>
        /// <remarks>
        /// 因关联对象数据类型多为整型，因此都转为字符串来处理
        /// </remarks>
        public string CoObjectTypeID { get; set; }

        /// <summary>
        /// 表单ID
        /// </summary>
        public int FormID { get; set; }

        /// <summary>
        /// 明细数据ID
        /// </summary>
        /// <remarks>
        /// 明细数据ID为商机明细ID时表示此字段数据来自于主表
        /// </remarks>
        public int DetailID { get; set; }

        /// <summary>
        /// 明细数据所属明细行号（前端显示Tab页序号）
        /// </summary>
        public int DetailTabIndex { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 字段数据值
        /// </summary>
        public string FiledValue { get; set; }

        /// <summary>
        /// 数据修改时间
        /// </summary>
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// 数据修改人
        /// </summary>
        public string Modifier { get; set; }

        /// <summary>
        /// 数据修改人姓名
        /// </summary>
        public string ModifierName { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public FieldDataLogInfo() { }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">表单模版动态字段数据记录</param>
        public FieldDataLogInfo(DataRow row)
        {
            // Every integer and date column is unwrapped with .Value, so a null ID, FormID,
            // DetailID, DetailTabIndex or ModifyDate throws InvalidOperationException.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.ID = reader.ReadInt("ID").Value;
            FormDataType coObject;
            // CoObject is stored as text and matched case-insensitively against FormDataType, so
            // "abc" and "ABC" map to the same member, and Enum.TryParse also accepts a numeric
            // string. Text that does not parse throws BusinessException with the
            // enum-item-not-found message before any later property is set.
            if (!Enum.TryParse(reader.ReadString("CoObject"), true, out coObject))
            {
                throw new BusinessException(UILang.CrmCommon.ENUMITEM_NOTFOUND, null);
            }
            this.CoObject = coObject;
            // CoObjectTypeID stays text even when the related object's key is an integer, so
            // callers must compare it as a string.
            this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
            this.FormID = reader.ReadInt("FormID").Value;
            this.DetailID = reader.ReadInt("DetailID").Value;
            this.DetailTabIndex = reader.ReadInt("DetailTabIndex").Value;
            this.FieldName = reader.ReadString("FieldName");
            this.FiledValue = reader.ReadString("FiledValue");
            this.ModifyDate = reader.ReadDateTime("ModifyDate").Value;
            this.Modifier = reader.ReadString("Modifier");
            this.ModifierName = reader.ReadString("ModifierName");
        }
    }
}
