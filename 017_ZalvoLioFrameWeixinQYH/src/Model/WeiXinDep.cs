namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 部门
    /// </summary>
    public class WeiXinDep
    {
        public int id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// 父部门id，根部门为1
        /// </summary>
        public int parentid { get; set; }

        /// <summary>
        /// 在父部门中的次序值，值大的排序靠前
        /// </summary>
        public int order { get; set; }
    }
}
