/*
 * Declares an empty class whose only member is a public parameterless constructor.
 */
namespace ZalvoLio.Mobile.Bll
{
    public class TempObj
    {
        public TempObj() { }
    }

}
