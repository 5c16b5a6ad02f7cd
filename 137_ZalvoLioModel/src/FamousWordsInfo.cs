/*
 * Holds one quotation row: its identifier, a Tick ordering value and the text, copied through a
 * field reader when built from a DataRow.
 */
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    public class FamousWordsInfo
    {
        #region Constructor

        public FamousWordsInfo()
        {
 
        }

        /// <summary>
        /// A null row leaves ID, Tick and Content null, the same as the parameterless constructor.
        /// </summary>
        public FamousWordsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                
                this.ID = reader.ReadInt("ID");
                this.Tick = reader.ReadInt("Tick");
                this.Content = reader.ReadString("Content");
            }
        }

        #endregion

        #region ClassAttribute

        /// <summary>
        /// 名言编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public int? Tick { get; set; }

        /// <summary>
        /// 名言
        /// </summary>
        public string Content { get; set; }

        #endregion
    }
}
