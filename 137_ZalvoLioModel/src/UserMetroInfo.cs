/*
 * Holds one user's customised tile: owner, colours, display style and size, count flag, sort
 * order, linked query scheme, name, remark, link, open mode and the module it points to. The row
 * constructor reads these columns through the shared field reader. Nullable columns map to
 * nullable properties, while the required ones are unwrapped with .Value. The tile's menu type is
 * taken from the module ID rather than from a column of its own.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户Metro实体
    /// </summary>
    public class UserMetroInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 磁贴颜色
        /// </summary>
        public string UserColor { get; set; }

        /// <summary>
        /// 用户定义显示样式
        /// </summary>
        public MetroShowType UserShowType { get; set; }

        /// <summary>
        /// 显示数量
        /// </summary>
        public bool? ShowCount { get; set; }

        /// <summary>
        /// 模块ID
        /// </summary>
        public int ModuleID { get; set; }

        /// <summary>
        /// metro磁贴类型
        /// </summary>
        public SystemMenuType MenuType { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// 查询方案ID
        /// </summary>
        public int? SearchProjectID { get; set; }

        /// <summary>
        /// 查询方案名称
        /// </summary>
        public string SearchProjectName { get; set; }

        /// <summary>
        /// metro磁贴别名
        /// </summary>
        public string MetroName { get; set; }

        /// <summary>
        /// metro磁贴备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// metro磁贴菜单URL连接
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// metro磁贴菜单打开方式
        /// </summary>
        public OpenType? OpenType { get; set; }

        /// <summary>
        /// metro磁贴所属菜单顶级ID
        /// </summary>
        public SystemMenuType? TopLevel { get; set; }

        /// <summary>
        /// metro磁贴大小（小，中大，扩大）
        /// </summary>
        public MetroSizeType Size { get; set; }

        /// <summary>
        /// 磁贴字体颜色
        /// </summary>
        public string FontColor { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public UserMetroInfo() { }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">
        /// metro磁贴记录
        /// </param>
        public UserMetroInfo(DataRow row)
        {
            // A null row leaves every property at its default.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // A null TopLevelID stays null through the nullable enum cast.
                this.TopLevel = (SystemMenuType?)reader.ReadInt("TopLevelID");
                // ID, UserShowType, ModuleID, SortOrder and Size are unwrapped with .Value, so a
                // null in any of them throws InvalidOperationException and stops construction.
                this.ID = reader.ReadInt("ID").Value;
                this.MetroName = reader.ReadString("MetroName");
                this.Remark = reader.ReadString("Remark");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.UserColor = reader.ReadString("UserColor");
                this.UserShowType = (MetroShowType)reader.ReadInt("UserShowType").Value;
                // ShowCount, SearchProjectID and OpenType may be null and are stored as null.
                this.ShowCount = reader.ReadBool("ShowCount");
                this.ModuleID = reader.ReadInt("ModuleID").Value;
                this.SortOrder = reader.ReadInt("SortOrder").Value;
                this.SearchProjectID = reader.ReadInt("SearchProjectID");
                this.SearchProjectName = reader.ReadString("SearchProjectName");
                this.Link = reader.ReadString("Link");
                this.OpenType = (OpenType?)reader.ReadInt("OpenType");
                // The size integer is cast to MetroSizeType with no range check, so an undeclared
                // number is kept as is.
                this.Size = (MetroSizeType)reader.ReadInt("Size").Value;
                this.FontColor = reader.ReadString("FontColor");
                // MenuType reads ModuleID a second time and casts it, so MenuType and ModuleID
                // always hold the same number. For example, ModuleID 7 gives (SystemMenuType)7.
                this.MenuType = (SystemMenuType)reader.ReadInt("ModuleID").Value;
            }
        }
    }
}
