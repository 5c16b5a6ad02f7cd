/*
 * Holds one counterpart unit linked to a work-errand item through ErrandItemId, with its type id,
 * name and row position. The DataRow constructor fills each property through an ISqlDbFieldReader,
 * and a null row leaves everything null.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.WorkAttendance
{
    public class WorkErrandItemCoInterunitInfo
    {
        public int? ID { set; get; }
        public int? ErrandItemId { set; get; }

        public string InterunitTypeId { set; get; }
        public string InterunitName { set; get; }

        public int? RowIndex { get; set; }

        public WorkErrandItemCoInterunitInfo() { }

        public WorkErrandItemCoInterunitInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // The key column is read under the lower-case name "id".
                ID = reader.ReadInt("id");
                ErrandItemId = reader.ReadInt("ErrandItemId");

                InterunitTypeId = reader.ReadString("InterunitTypeId");
                InterunitName = reader.ReadString("InterunitName");

                RowIndex = reader.ReadInt("RowIndex");
            }
        }
    }
}
