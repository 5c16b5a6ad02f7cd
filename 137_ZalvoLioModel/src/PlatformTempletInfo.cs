/*
 * Describes one platform menu template: its name, background colour or image, font colour and
 * preview thumbnail, loaded from a database record by the row constructor.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 平台菜单模板实体
    /// </summary>
    public class PlatformTempletInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// 背景图片
        /// </summary>
        public string BackgroundImage { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public string FontColor { get; set; }

        /// <summary>
        /// 图片样式预览地址
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PlatformTempletInfo()
        {
        }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        /// <param name="row">平台菜单模板记录</param>
        public PlatformTempletInfo(DataRow row)
        {
            // A null row yields an empty template with ID 0 and null strings.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ID is the only required column: a null value throws InvalidOperationException
                // through .Value, while the string columns are copied as read.
                this.ID = reader.ReadInt("ID").Value;
                this.Name = reader.ReadString("Name");
                this.BackgroundColor = reader.ReadString("BackgroundColor");
                this.BackgroundImage = reader.ReadString("BackgroundImage");
                this.FontColor = reader.ReadString("FontColor");
                this.Thumbnail = reader.ReadString("Thumbnail");
            }
        }
    }
}
