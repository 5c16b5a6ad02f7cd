using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// An uploaded file attached to a business object (CoObject, CoObjectTypeID): where it is stored,
    /// its name and size, who uploaded it and the state of its preview.
    /// </summary>
    [Serializable]
    public class AnnexInfo
    {
        public byte[] BinaryData { get; set; }

        public CrmBizObjectType CoObject { get; set; }

        public string CoObjectStep { get; set; }

        public string CoObjectTypeID { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public string ExtName { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public int? FileSize { get; set; }

        public int? Id { get; set; }

        public List<AnnexPreviewInfo> PreviewFileList { get; set; }

        public AnnexPreviewStatus PreviewStatus { get; set; }

        public string TempPath { get; set; }

        public DateTime? UploadTime { get; set; }

        public AnnexInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public AnnexInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.CoObjectStep = reader.ReadString("CoObjectStep");
                this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.ExtName = reader.ReadString("ExtName");
                this.FileName = reader.ReadString("FileName");
                this.FilePath = reader.ReadString("FilePath");
                this.FileSize = reader.ReadInt("FileSize");
                this.Id = reader.ReadInt("Id");
                this.UploadTime = reader.ReadDateTime("UploadTime");
                // The object type is stored in its CrmBizObjectTypeDBMap text form.
                string coObject = reader.ReadString("CoObject");
                if (!string.IsNullOrWhiteSpace(coObject))
                {
                    this.CoObject = CrmBizObjectTypeDBMap.FromDBString(coObject);
                }
                this.PreviewStatus = (AnnexPreviewStatus)(reader.ReadInt("PreviewStatus") ?? 0);
            }
        }

        /// <summary>
        /// The same value as Id; some callers use this spelling.
        /// </summary>
        public int? ID
        {
            get { return this.Id; }
            set { this.Id = value; }
        }
    }
}
