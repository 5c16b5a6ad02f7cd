/*
 * Builds one layout entry from a DataRow through an ISqlDbFieldReader. Each numeric read has a
 * fallback, so a null column ends as a fixed value; only ModuleName can stay null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户详情页布局的一项：显示的模块（Value 存模块枚举值，Name 存其名称）、顺序和左右位置（CRM_UserConfig 的 InterListViewConfig 行）
    /// </summary>
    [Serializable]
    public class InterunitDetailLyaoutInfo
    {
        public InterunitDetailLyaoutInfo()
        {
        }

        public InterunitDetailLyaoutInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // A null Value gives module type 0; any other int is cast to
                // InterunitDetailObjectType as it stands.
                this.ModuleType = (InterunitDetailObjectType)(reader.ReadInt("Value") ?? 0);
                this.ModuleName = reader.ReadString("Name");
                // A null SortOrder gives 0.
                this.SortOrder = reader.ReadInt("SortOrder") ?? 0;
                // A null Layout gives LayoutType.Left: the fallback is cast to int for the ?? and
                // then back to LayoutType.
                this.Layout = (LayoutType)(reader.ReadInt("Layout") ?? (int)LayoutType.Left);
            }
        }

        /// <summary>模块</summary>
        public InterunitDetailObjectType ModuleType { get; set; }

        /// <summary>模块名称</summary>
        public string ModuleName { get; set; }

        public int SortOrder { get; set; }

        /// <summary>左/右</summary>
        public LayoutType Layout { get; set; }
    }
}
