/*
 * Holds one converted preview file of an uploaded attachment. It is filled either by setters or
 * from a DataRow through ISqlDbFieldReader, which maps the id, UploadFileID, FilePath and FileType
 * columns onto nullable properties.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 附件转换预览表
    /// </summary>
    public class AnnexPreviewInfo
    {
        /// <summary>
        /// ID标识，自增量
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 上传文件的ID，用作插入时判断是否已经存在
        /// </summary>
        public int? UploadFileID { get; set; }

        /// <summary>
        /// 转换后文件的绝对访问路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 转换后文件的类型
        /// </summary>
        public AnnexPreviewFileType FileType { get; set; }
        
        public AnnexPreviewInfo()
        { }

        public AnnexPreviewInfo(DataRow row)
        {
            ISqlDbFieldReader _reader = DbFieldReaderFactory.CreateReader(row);
            this.ID = _reader.ReadInt("id");
            this.UploadFileID = _reader.ReadInt("UploadFileID");
            this.FilePath = _reader.ReadString("FilePath");
            // A null FileType leaves the property at its default, the enum value 0. Any non-null
            // int is cast without checking that it names a member.
            int? fileType = _reader.ReadInt("FileType");
            if (fileType != null)
            {
                this.FileType = (AnnexPreviewFileType)fileType.Value;
            }
        }
    }
}
