namespace ZalvoLio.Frame.WeixinQYH.IMMessage
{
}
