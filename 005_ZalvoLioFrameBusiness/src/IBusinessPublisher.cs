namespace ZalvoLio.Frame.Business
{
    /// <summary>
    /// 中继器(观察对象)
    /// </summary>
    public interface IBusinessPublisher
    {
        /// <summary>
        /// 加入观察者
        /// </summary>
        /// <param name="Subscriber"></param>
        void Add(IBusinessSubscriber Subscriber);
        /// <summary>
        /// 移除观察者
        /// </summary>
        /// <param name="Subscriber"></param>
        void Remove(IBusinessSubscriber Subscriber);
        /// <summary>
        /// 将对象抛入流水线
        /// </summary>
        /// <param name="info"></param>
        void PushMessage(BusinessObjectInfo info);
    }
}
