/*
 * Carries optional search criteria for leave records on top of the paging filter base. The
 * criteria cover flow, leave type, check and sign state and action, a start and end time, the
 * leave user, and three type-ID strings.
 */
using ZalvoLio.Model;
using System;

namespace ZalvoLio.Plugin.WorkAttendance
{
   public class WorkLeaveFileter:FilterBaseWithPager
    {
       public FlowType? FlowType { get; set; }
       public int? LeaveType { get; set; }
       public CheckStateType? CheckState { get; set; }
       public SignStateType? SignState { get; set; }
       public DateTime? WorkLeaveStartTime { get; set; }
       public DateTime? WorkLeaveEndTime { get; set; }
       public string WorkLeaveUser { get; set; }
       public CheckActionType? CheckActionType { get; set; }
       public SignActionType? SignActionType { get; set; }

       public string CheckorTypeID { get; set; }
       public string ReceiveTypeID { get; set; }
       public string CreateTypeID { get; set; }
    }
}
