/*
 * Carries one homepage picture item: its topic link, picture path, creator, text fields and flags.
 * The DataRow constructor copies each column straight into a nullable or string property, so a
 * null column stays null and no defaults are applied.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 首页图片数据的结构
    /// </summary>
    public class PictureTopicInfo
    {
        public int? ID { get; set; }

        public int? TopicID { get; set; }

        /// <summary>
        /// 首页的主题类型id，暂时可以取 ，如 101表示 板块，且 FromBBS 为否
        /// </summary>
        public string TopicTypeID { get; set; }

        /// <summary>
        /// FromBBS, HavePicture and CancelRight are bool?, so callers must treat null as a third
        /// state besides true and false.
        /// </summary>
        public bool? FromBBS { get; set; }

        /// <summary>
        /// 在自己维护的图片中的排序号，CrmHomepageTopic 中的 SortOrder 来控制是否显示
        /// </summary>
        public int? SortOrder { get; set; }

        /// <summary>
        /// 有无图片
        /// </summary>
        public bool? HavePicture { get; set; }

        /// <summary>
        /// 图片的URL地址
        /// </summary>
        public string PicturePath { get; set; }

        public string CreatorTypeID { get; set; }

        /// <summary>
        /// CreateTime is read with ReadDateTime into a DateTime?, so an empty date stays null.
        /// </summary>
        public DateTime? CreateTime { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 跳转链接，一般填写详细内容的ID
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 原始图片地址
        /// </summary>
        public string OldPicture { get; set; }

        /// <summary>
        /// 是否要删除该图片
        /// </summary>
        public bool? CancelRight { get; set; }

        public PictureTopicInfo()
        {

        }

        public PictureTopicInfo(DataRow row)
        {
            // A null row leaves every property null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // Each column is read on its own, so a null value in one column affects only its
                // own property.
                ID = reader.ReadInt("ID");
                TopicID = reader.ReadInt("TopicID");
                FromBBS = reader.ReadBool("FromBBS");
                SortOrder = reader.ReadInt("SortOrder");
                HavePicture = reader.ReadBool("HavePicture");
                PicturePath = reader.ReadString("PicturePath");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreateTime = reader.ReadDateTime("CreateTime");
                Title = reader.ReadString("Title");
                Source = reader.ReadString("Source");
                CreatorName = reader.ReadString("CreatorName");
                Url = reader.ReadString("Url");
                TopicTypeID = reader.ReadString("TopicTypeID");
                Summary = reader.ReadString("Summary");
                // OldPicture is not read from the row and stays null after this constructor.
                CancelRight = reader.ReadBool("CancelRight");
            }
        }
    }
}
