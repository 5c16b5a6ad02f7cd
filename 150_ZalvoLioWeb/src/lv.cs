namespace ZalvoLio.Web
{
    /// <summary>
    /// 两个值的组合（如导入条数与错误信息），以 JSON 返回给页面：l 为第一个值，v 为第二个值。
    /// </summary>
    public class lv<L, V>
    {
        public lv(L l, V v)
        {
            this.l = l;
            this.v = v;
        }

        public L l { get; set; }

        public V v { get; set; }
    }
}
