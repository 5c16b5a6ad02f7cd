using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.Business
{
    /// <summary>
    /// Describes one record change passed between source and subscribers: record type, key,
    /// operation and extra data.
    /// </summary>
    public class BusinessObjectInfo
    {
        public string curOper { get; set; }
        public string ObjectType { get; set; }
        public string ObjectKey { get; set; }
        public PersistOperation PersistOperation { get; set; }          //持久的操作
        public string AttachInfo { get; set; }                          // 附加参数

        public string GetMD5()
        {
            // The identifier hashes ObjectType and ObjectKey joined with no separator, so "AB"+"C"
            // and "A"+"BC" give the same value; curOper, PersistOperation and AttachInfo do not
            // affect it.
            return FunCommon.GetMd5Hash(ObjectType + ObjectKey);
        }
    }

    /// <summary>
    /// The kind of change being persisted; subscribers receive it through
    /// BusinessObjectInfo.PersistOperation.
    /// </summary>
    public enum PersistOperation
    {
        Add, Delete, Update,
        // BusinessFlow's flags for writing (create) and removing (remove) its persisted rows
        create, remove
    }


    /// <summary>
    /// 订阅者（为了做目标对象有效性检查）
    /// </summary>
    public interface IBusinessSubscriber
    {
        /// <summary>
        /// 订阅者对象类型,系统根据ObjectType,来调用 CheckDestObject方法
        /// </summary>
        string ObjectType { get; }

        /// <summary>
        /// 是否需要监听Source的 执行前和执行后动作,
        /// </summary>
        bool MonitorDestBusiness { get; }

        /// <summary>
        /// 订阅者处理完成
        /// </summary>
        /// <param name="isHandled">源对象根据这里的结果，来判断，订阅者是否处理过</param>
        BusinessObjectInfo BusinessEndCall(BusinessObjectInfo source,out bool isHandled);

        /// <summary>
        /// 在订阅者执行前，进行验证，如果验证不通过，则返回notValid的错误提示信息
        /// </summary>
        /// <param name="dest">目标对象</param>
        /// <param name="source">发起检查方</param>
        /// <param name="noContinueCheck">不继续执行后续订阅者检查</param>
        bool CheckDestBusiness(BusinessObjectInfo dest, BusinessObjectInfo source,out bool noContinueCheck);
    }
}
