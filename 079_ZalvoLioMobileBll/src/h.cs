/*
 * Holds two values of any two types together; the constructor fills both, and either property can
 * be reassigned later.
 */
namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 两个值的组合（如个人分组的编号与名称），以 JSON 返回给手机端：ID 为第一个值，GroupName 为第二个值（与网页的个人分组列表同名）。
    /// </summary>
    public class h<T1, T2>
    {
        /// <summary>
        /// Stores both arguments as given, with no null or value checks.
        /// </summary>
        public h(T1 id, T2 groupName)
        {
            this.ID = id;
            this.GroupName = groupName;
        }

        public T1 ID { get; set; }

        public T2 GroupName { get; set; }
    }
}
