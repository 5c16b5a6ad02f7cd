/*
 * Meeting room states and meeting execution states, each starting at 1, with Unknow at 100.
 */
namespace ZalvoLio.Business.OA
{
    public enum MeetRoomStateType
    {
        CanUse = 1 , //可用
        Using = 2 , //使用中 
        Reserve = 3 , //预留
        NotUse = 4 , //禁用
    }


    public enum MeetExecuteStateType {
        NotStart = 1 ,
        Runing = 2 ,
        Finish = 3 ,
        Cancel = 4 ,
        Unknow = 100 ,
    }
}
