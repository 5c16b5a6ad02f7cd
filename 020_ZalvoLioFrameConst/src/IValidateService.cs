using System.ServiceModel;

namespace ZalvoLio.Frame.Const
{
    /// <summary>
    /// Changing an operation's name or parameters changes the WCF contract that clients are bound
    /// to.
    /// </summary>
    [ServiceContract]
    public interface IValidateService
    {
        /// <summary>
        /// 产品自注册
        /// </summary>
        [OperationContract]
        string ProductRegist(string clientMAC,string authinfo);

        /// <summary>
        /// 验证当前服务器是否有注册CRM的加密锁
        /// </summary>
        /// <returns>加密锁授权信息</returns>
        [OperationContract]
        DogInfo ProdctValidate(string clientMAC,string authinfo);

        /// <summary>
        /// 序列号验证
        /// </summary>
        /// <returns>0 验证成功 1 验证码无效 2 该验证码已经被注册 3 验证码对应的客户在授权服务器上找不到 4 注册申请对应的序列码不存在</returns>
        [OperationContract]
        int SerialCommodityValidate(string dogInfo);

        /// <summary>
        /// 检查硬件加密狗
        /// </summary>
        /// <returns>0 为存在加密狗,1为无法找授权到对应产品的加密狗</returns>
        [OperationContract]
        int HardDogRegister(string DogNo);

        /// <summary>
        /// 插件授权注册
        /// </summary>
        [OperationContract]
        int PlugRegist(string plugId,string authCode,string clientMAC,bool overriedOldRegist);

        /// <summary>
        /// 插件授权验证
        /// </summary>
        [OperationContract]
        int PlugValidate(string plugId, string clientMAC, string AuthCode);
    }
}
