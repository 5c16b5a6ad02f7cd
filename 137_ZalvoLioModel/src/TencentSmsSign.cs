/*
 * Plain holder of an integer id, a sign string and an integer state.
 */
namespace ZalvoLio.Model
{
    public class TencentSmsSign
    {
        public int TengXunSmsSignId { get; set; }

        public string TengXunSmsSign { get; set; }

        public int TengXunSmsSignState { get; set; }
    }
}
