/*
 * Links a business object to a form value: the row constructor reads the object TypeID, the
 * description and the form, form value and row ids from a DataRow through an ISqlDbFieldReader,
 * and a null row leaves them all null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CoFormInfo）
    /// </summary>
    [Serializable]
    public class CoFormInfo
    {
        public CoFormInfo()
        {
        }

        public CoFormInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CoObjTypeId = reader.ReadString("CoObjTypeId");
                this.Description = reader.ReadString("Description");
                this.FormID = reader.ReadInt("FormID");
                this.FormValueID = reader.ReadInt("FormValueID");
                this.ID = reader.ReadInt("ID");
            }
        }

        public string CoObjTypeId { get; set; }

        /// <summary>
        /// Not read from the row; it keeps its zero value unless a caller sets it.
        /// </summary>
        public CrmBizObjectType CoObject { get; set; }

        public string Description { get; set; }

        public int? FormID { get; set; }

        public int? FormValueID { get; set; }

        public int? ID { get; set; }
    }
}
