/*
 * Carries the criteria for querying assessment scores: a time window, the scorer type ids, a
 * common personal group type id and a department type id.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
   [Serializable]
    public class TaskAssessScoreFilter
    {
        #region 属性

       /// <summary>
       /// Both ends of the window are nullable, so either one can be left open.
       /// </summary>
       public DateTime?  StartTime { get; set; }
       public DateTime? EndTime { get; set; }
       public string AssessPersonalTypeIds { get; set; }
       public string CommonPersonalGroupTypeId { get; set; }
       public string DeptTypeId { get; set; }
      
        #endregion
        public TaskAssessScoreFilter() { }
    
    }
}
