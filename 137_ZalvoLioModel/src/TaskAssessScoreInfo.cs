/*
 * Holds one examinee's assessment result: their id and name, the day, week and month scores, and a
 * total. The values are set by the caller.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
   [Serializable]
    public class TaskAssessScoreInfo
    {
        #region 属性

        public string ExamineeID { get; set; }
        public string Examinee { get; set; }
        public double ScoreOfDay { get; set; }
        public double ScoreOfWeek { get; set; }
        public double ScoreOfMonth { get; set; }
        /// <summary>
        /// The total is a separate value that is not computed from the three period scores inside
        /// this class.
        /// </summary>
        public double TotalScore { get; set; }
        #endregion
        public TaskAssessScoreInfo() { }
    
    }
}
