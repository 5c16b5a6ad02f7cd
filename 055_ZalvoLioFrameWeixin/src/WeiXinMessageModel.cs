namespace ZalvoLio.Frame.Weixin
{
    #region MessageEnum

    /// <summary>
    /// 响应信息类型
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResponseMsgType
    {
        /// <summary>
        /// 空请求类型
        /// </summary>
        None,
        /// <summary>
        /// Text请求信息
        /// </summary>
        text,
        /// <summary>
        /// Image请求信息
        /// </summary>
        image,
        /// <summary>
        /// Voice请求信息
        /// </summary>
        voice,
        /// <summary>
        /// Video请求信息
        /// </summary>
        video,
        /// <summary>
        /// News请求信息
        /// </summary>
        news,
        /// <summary>
        /// Music请求信息
        /// </summary>
        music
    }

    /// <summary>
    /// 性别
    /// </summary>
    public enum Sex
    {
        /// <summary>
        /// Numeric values map by position: 0 None, 1 Male, 2 FeMale.
        /// </summary>
        None,
        Male,

        FeMale
    }

    #endregion MessageEnum
}
