/*
 * Holds a saved query scheme: its ID, style, target business object type, name, expression, owner
 * and template, plus a list of condition objects. The default constructor sets empty strings and
 * fixed defaults. The row constructor copies the stored columns and skips the ID and the type when
 * they are null. Neither constructor creates ConditionList, so it stays null until a caller sets
 * it.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    ///查询方案实体
    /// </summary>
    public class QueryProjectInfo
    {

        /// <summary>
        /// 查询方案ID
        /// </summary>
        public int ProjectID { get; set; }

        /// <summary>
        /// 查询方案样式
        /// </summary>
        public string Style { get; set; }

        /// <summary>
        /// 寻访类型
        /// </summary>
        public CrmBizObjectType ProjectType { get; set; }

        /// <summary>
        /// 查询方案名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 查询表达式
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        ///创建人
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// 查询方案组合条件列表
        /// </summary>
        public List<AdvancedQueryConditionInfo> ConditionList { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public int? Template { get; set; }

        /// <summary>
        /// 构造函数（初始化属性）
        /// </summary>
        public QueryProjectInfo()
        {
            // Defaults are ID 0, empty strings, object type Interunit and template 1.
            this.ProjectID = 0;
            this.Style = string.Empty;
            this.ProjectType = CrmBizObjectType.Interunit;
            this.ProjectName = string.Empty;
            this.Expression = string.Empty;
            this.Owner = string.Empty;
            this.Template = 1;
        }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        public QueryProjectInfo(DataRow row)
        {
            // This constructor does not chain to the default one. A null ID therefore leaves
            // ProjectID at 0, and a null ProjectType leaves the enum at its zero value rather than
            // Interunit.
            int? _intConverter;
            var dbReader = new SqlDbFieldReader(row);
            _intConverter = dbReader.ReadInt("ID");
            if (_intConverter != null)
                this.ProjectID = _intConverter.Value;
            this.Style = dbReader.ReadString("Style");
            _intConverter = dbReader.ReadInt("ProjectType");
            if (_intConverter != null)
                this.ProjectType = (CrmBizObjectType)_intConverter.Value;
            this.ProjectName = dbReader.ReadString("ProjectName");
            this.Expression = dbReader.ReadString("Expression");
            this.Owner = dbReader.ReadString("Owner");
            // Template may be null here, whereas the default constructor sets it to 1.
            this.Template = dbReader.ReadInt("Template");//模板ID
        }
    }
}
