namespace ZalvoLio.Model
{
    /// <summary>
    /// 把一个值包成对象返回（JSON 结果为 {"Value":...}）
    /// </summary>
    /// <typeparam name="T">值类型</typeparam>
    public class Box<T>
    {
        public Box(T value)
        {
            this.Value = value;
        }

        /// <summary>
        /// 值
        /// </summary>
        public T Value { get; set; }
    }
}
