/*
 * Car maintenance kinds, numbered from zero: YearDetection or Maintain.
 */
namespace ZalvoLio.Business.OA
{
    public enum CarMaintainType
    { 
        YearDetection=0,//年检
        Maintain=1,//维修
    }
}
