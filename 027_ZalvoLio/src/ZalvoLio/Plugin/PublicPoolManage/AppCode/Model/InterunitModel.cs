/*
 * Wraps a data row as an interunit record that adds owner, view-rights, last-return and
 * last-allocation columns on top of the fields InterunitInfo reads. The base constructor runs
 * first with the same row, then the extra columns are read through a field reader.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    public class InterunitModel : InterunitInfo
    {
        public string Owner { get; set; }
        public int? ViewObjectRights { get; set; }
        public string LastBackEmployee { get; set; }
        public DateTime? LastBackTime { get; set; }
        public DateTime? LastAllocationTime { get; set; }

        public InterunitModel()
            : base()
        {
            
        }

        public InterunitModel(DataRow row)
            : base(row)
        {
            // The row goes to the base constructor before this check, so the check only covers the
            // added columns.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.Owner = reader.ReadString("Owner");
                this.ViewObjectRights = reader.ReadInt("ViewObjectRights");
                this.LastBackEmployee = reader.ReadString("LastBackEmployee");
                this.LastBackTime = reader.ReadDateTime("LastBackTime");
                this.LastAllocationTime = reader.ReadDateTime("LastAllocationTime");
            }
        }
    }
}
