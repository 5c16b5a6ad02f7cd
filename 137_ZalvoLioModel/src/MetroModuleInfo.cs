/*
 * Describes one menu tile: its type, name, display style, colour, link, open mode and place in the
 * menu tree. The row constructor reads these from a database record and derives the tile type from
 * the record ID. It then prefixes the name for a fixed set of entries under the TDMB parent.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Metro磁贴实体
    /// </summary>
    public class MetroModuleInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 磁贴Metro类型
        /// </summary>
        public SystemMenuType MetroType { get; set; }

        /// <summary>
        /// 系统菜单名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 磁贴显示样式
        /// </summary>
        public int ShowType { get; set; }

        /// <summary>
        /// 系统菜单背景颜色
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// 菜单链接：模块的跳转页面地址
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// 元素打开方式：selfOpen:当前框架打开；newOpen:新标签打开
        /// </summary>
        public OpenType? OpenType { get; set; }

        /// <summary>
        /// 系统菜单项顶级ID⇒所属菜单项的顶级菜单ID
        /// </summary>
        public SystemMenuType? TopLevel { get; set; }

        /// <summary>
        /// 系统菜单项父ID⇒所属菜单项的父菜单ID
        /// </summary>
        public SystemMenuType? Parent { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MetroModuleInfo()
        {
        }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">
        /// metro磁贴记录
        /// </param>
        public MetroModuleInfo(DataRow row)
        {
            // A null row leaves all properties at their defaults.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID").Value;
                // The tile type is the ID itself cast to SystemMenuType, so ID 12 yields
                // (SystemMenuType)12. The SystemMenuType values therefore have to line up with the
                // stored IDs.
                this.MetroType = (SystemMenuType)this.ID;
                this.Name = reader.ReadString("Name");
                this.ShowType = reader.ReadInt("ShowType").Value;
                this.Color = reader.ReadString("Color");
                this.Link = reader.ReadString("Link");
                // OpenType, TopLevelID and ParentID may be null, and the nullable enum casts keep
                // null as null instead of throwing.
                this.OpenType = (OpenType?)reader.ReadInt("OpenType");
                this.TopLevel = (SystemMenuType?)reader.ReadInt("TopLevelID");
                this.Parent = (SystemMenuType?)reader.ReadInt("ParentID");
                // Only records with IDs 28 to 32 whose Parent is TDMB get a fixed prefix placed
                // before their Name. For example, ID 30 under TDMB turns Name N into prefix + N,
                // while ID 30 under any other parent keeps N, and so does ID 27 under TDMB.
                if (Parent != null && Parent == SystemMenuType.TDMB)
                {
                    if (ID == 28 || ID == 29 || ID == 30 || ID == 31 || ID == 32)
                    {
                        this.Name = string.Format("{0}{1}", "团队", Name);
                    }
                }
            }
        }
    }
}
