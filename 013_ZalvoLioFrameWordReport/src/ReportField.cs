/*
 * Holds a report field's file name and display name, each kept prefixed by the character that
 * WordReportHelper.FiledStyleSpecCharMap assigns to the field's style, which is fixed at
 * construction.
 */
using System;

namespace ZalvoLio.Frame.WordReport
{
    public class ReportField
    {
        private string m_filename;
        private string m_displayname;
        private ReportFieldStyle m_flag;
        public string FileName
        {
            get { return m_filename; }
            set
            {
                // Adds the style character only when it is missing, so an already prefixed name is
                // stored unchanged instead of being prefixed twice; value must be non-null.
                if (!value.StartsWith(WordReportHelper.FiledStyleSpecCharMap[m_flag].ToString()))
                {
                    m_filename = WordReportHelper.FiledStyleSpecCharMap[m_flag] + value;
                }
                else
                {
                    m_filename = value;
                }
            }
        }

        public string DisplayName
        {
            get { return m_displayname; }
            set {

                if (!value.StartsWith(WordReportHelper.FiledStyleSpecCharMap[m_flag].ToString()))
                {
                    m_displayname = WordReportHelper.FiledStyleSpecCharMap[m_flag]+value;
                }
                else
                {
                    m_displayname = value;
                }
            }
        }

        public ReportFiledDataType FileType { get; set; }

        public ReportFieldStyle Flag
        {
            get { return m_flag; }
        }

        /// <summary>
        /// The name setters look this flag up in the map, so it must be one of the map's keys.
        /// </summary>
        public ReportField(ReportFieldStyle flag)
        {
            m_flag = flag;
        }
    }
}
