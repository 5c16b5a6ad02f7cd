/*
 * Declares shared enumerations for list filtering, car fees, car and bill states, plus one
 * interface that tells whether a resource with a given id is free between two times.
 */
using System;



namespace ZalvoLio.Business.OA
{
    public enum ListDataRange
    {
        MyCreate = 1,
        Sign = 2,
        Check = 3,
        All = 4
    }

    public enum CarFeeType
    {
        UseFee = 0,
        YearDetectionFee = 1,
        MaintainFee = 2,
    }

    public enum CarUseApplyBillExecuteStateType
    {
        NotStart = 1,
        Runing = 2,
        ReturnBack = 3,
        NoExecute = 4,
        Cancel = 5,
        CanNotExcute = 6,
        NoReturnBack = 7,
        /// <summary>
        /// Unknow stands apart at 100, after the sequential states 1 to 7.
        /// </summary>
        Unknow = 100,
    }

    public enum CarMaintainBillExecuteStateType
    {
        NotStart = 1,
        Runing = 2,
        Completed = 3,
        NoExecute = 4,
        Cancel = 5,
        CanNotExcute = 6,
        NoReturnBack = 7,
        Unknow = 100,
    }
  
    public interface IResourceState
    {
        /// <summary>
        /// Every implementation must assign detailErrorMsg before returning, since C# requires it
        /// for out parameters.
        /// </summary>
        bool IsAvailable(int id, DateTime time1, DateTime time2,out string detailErrorMsg );
    }
     
    public enum CarStateType
    {
        CanUse = 1, //可用
        Using = 2, //使用中 
        Reserve = 3, //预留
        YearDetection = 4, //年检
        Uselessness = 5, //报废
        Maintain=6,//维修中
        // 以下名称供车辆维修单使用：正常即可用，停用即报废
        Normal = CanUse,
        OutOfUse = Uselessness,
    }
}
