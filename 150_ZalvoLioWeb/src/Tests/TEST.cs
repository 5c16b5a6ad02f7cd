/*
 * Declares a two-member enum in the tests namespace.
 */
namespace ZalvoLio.Web.Tests
{
    public enum TEST
    {
        XXX,
        YYY
    }
}
