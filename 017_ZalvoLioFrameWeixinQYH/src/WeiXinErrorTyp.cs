namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 表示访问令牌失效的错误码（见 WeiXinErrCodeMessageMap）
    /// </summary>
    public enum WeiXinErrorTyp
    {
        /// <summary>
        /// 40001 获取access_token时AppSecret错误，或者access_token无效
        /// </summary>
        invalidpricate = 40001,
        /// <summary>
        /// 40014 不合法的access_token
        /// </summary>
        invalidtoken = 40014
    }
}
