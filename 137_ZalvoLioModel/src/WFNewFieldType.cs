/*
 * Three new-field kinds; MathField is unnumbered and so equals 2.
 */
namespace ZalvoLio.Model
{
    public enum WFNewFieldType
    {
        MatchField = 0,
        PicField = 1,
        MathField,
    }
}
