/*
 * Built either empty or from a row; the row constructor reads the field name, the display name and
 * the add-form flag.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 模板的扩展显示字段设置（合同、服务等按模板取出的扩展字段：字段名、显示名、新增时是否显示），
    /// 与 ServiceExtendFiledsInfo 读同样的列
    /// </summary>
    [Serializable]
    public class TemplateCustormFiledsSettingInfo
    {
        /// <summary>字段名称</summary>
        public string Name { get; set; }

        /// <summary>显示名称</summary>
        public string DisplayName { get; set; }

        /// <summary>是否新增时显示</summary>
        public bool IsShowInAdd { get; set; }

        public TemplateCustormFiledsSettingInfo()
        {
        }

        public TemplateCustormFiledsSettingInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("Name");
                this.DisplayName = reader.ReadString("DisplayName");
                // IsShowInAdd is a plain bool, so a null from ReadBool becomes false; the column
                // is read as isShowInAdd, with a lower-case first letter.
                this.IsShowInAdd = reader.ReadBool("isShowInAdd") ?? false;
            }
        }
    }
}
