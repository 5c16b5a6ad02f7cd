using System;

using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
namespace ZalvoLio.OA
{
    /// <summary>
    /// Kinds of car expense: everyday use, annual inspection and maintenance. Values start at 0.
    /// </summary>
    public enum CarFeeType
    {
        UseFee = 0,
        YearDetectionFee = 1,
        MaintainFee = 2,
    }
    /// <summary>
    /// The execution states start at 1. Unknow is 100 and sits apart from the ordered range, so
    /// ranges such as 1 to 7 exclude it.
    /// </summary>
    public enum CarMaintainBillExecuteStateType
    {
        NotStart = 1,
        Runing = 2,
        Completed = 3,
        NoExecute = 4,
        Cancel=5,
        CanNotExcute =6,
        NoReturnBack = 7,
        Unknow=100,


    }
    public enum CarMaintainType
    {
        YearDetection = 0,
        Maintain = 1,
    }
    public enum CarStateType
    {
        /// <summary>
        /// 可用
        /// </summary>
        CanUse = 1,
        /// <summary>
        /// 使用中
        /// </summary>
        Using = 2,
        /// <summary>
        /// 预约中
        /// </summary>
        Reserve = 3,
        /// <summary>
        /// 年检中
        /// </summary>
        YearDetection = 4,
        Uselessness = 5,
        /// <summary>
        /// 保养中
        /// </summary>
        Maintain = 6
    }
    /// <summary>
    /// This uses the same numbering as the maintenance bill states, but 3 here means the car was
    /// returned rather than completed.
    /// </summary>
    public enum CarUseApplyBillExecuteStateType
    {
        NotStart = 1,
        Runing = 2,
        ReturnBack = 3,
        NoExecute = 4,
        Cancel = 5,
        CanNotExcute = 6,
        NoReturnBack = 7,
        Unknow = 100,

    }
 
    /// <summary>
    /// In this enum, Cancel is 4. In the car bill states, Cancel is 5.
    /// </summary>
    public enum MeetExecuteStateType
    {
        NotStart = 1,
        Runing = 2,
        Finish = 3,
        Cancel = 4,
        Unknow = 100,
    }
    /// <summary>
    /// These codes match the int cast written by Add, Update and UpdateState, so changing them
    /// changes the stored state values.
    /// </summary>
    public enum MeetRoomStateType
    {
        CanUse = 1,
        Using = 2,
        Reserve = 3,
        NotUse = 4,
    }
    public enum OfficeProductBillType
    {
        Register = 1,
        Applicant = 2,
    }
    /// <summary>
    /// This selects which records a list shows: created by me, to sign, to check, or all.
    /// </summary>
    public enum ListDataRange { MyCreate = 1, Sign = 2, Check = 3, All = 4 }

    /// <summary>
    /// define a resource state interface.
    /// </summary>
    public interface IResourceState
    {
        /// <summary>
        /// Determines whether the specified time is available.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="time1">The time1.</param>
        /// <param name="time2">The time2.</param>
        /// <param name="detailErrorMsg"> </param>
        /// <returns>
        /// 	<c>true</c> if the specified time is available; otherwise, <c>false</c>.
        /// </returns>
        bool IsAvailable(int id, DateTime time1, DateTime time2, out string detailErrorMsg);
    }

}
