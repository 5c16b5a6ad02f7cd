/*
 * Maps one row to a user's type ID and name, for the user lists on the settings and usage models.
 */
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    public class UserInfo
    {
        public string TypeID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsManager is never read from the row and stays false unless it is set later.
        /// </summary>
        public bool IsManager { get; set; }

        public UserInfo()
        {}

        public UserInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
            }
        }
    }
}
