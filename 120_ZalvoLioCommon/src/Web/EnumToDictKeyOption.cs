/*
 * Chooses whether ToJsonNameDict keys its object by enum name or by numeric value.
 */
namespace ZalvoLio.Common.Web
{
    public enum EnumToDictKeyOption
    {
        EnumName = 0,
        EnumValue = 1
    }
}
