// Stand-in for DoddleReport (reports over a data source), which no registry serves. Written from
// the project's callers: only the members they call. A report is the rows of its source under one
// header per field; the writers (DoddleReport.OpenXml) turn it into a file.
using System.Collections.Generic;
using System.Data;

namespace DoddleReport
{
    /// <summary>Where a report's rows come from: the field names and the rows of values.</summary>
    public interface IReportSource
    {
        /// <summary>The field (column) names, in order.</summary>
        IList<string> GetFields();

        /// <summary>The rows, each holding one value per field, in field order.</summary>
        IEnumerable<object[]> GetItems();
    }

    /// <summary>A report: the data of its source, ready for a report writer.</summary>
    public class Report
    {
        public Report(IReportSource source)
        {
            Source = source;
        }

        public IReportSource Source { get; private set; }
    }
}

namespace DoddleReport.ReportSources
{
    /// <summary>A report source over a DataTable: its columns are the fields, its rows the items.</summary>
    public class DataTableReportSource : IReportSource
    {
        private readonly DataTable table;

        public DataTableReportSource(DataTable table)
        {
            this.table = table;
        }

        public IList<string> GetFields()
        {
            List<string> fields = new List<string>();
            foreach (DataColumn column in table.Columns)
            {
                fields.Add(column.ColumnName);
            }
            return fields;
        }

        public IEnumerable<object[]> GetItems()
        {
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    yield return row.ItemArray;
                }
            }
        }
    }
}
