/*
 * Defines three report field kinds: master, detail and system variable, numbered explicitly.
 */
namespace ZalvoLio.Frame.WordReport
{
    public enum ReportFieldStyle
    {
        Master = 0,
        Detail = 1,
        SystemVar = 2,
    }
}
