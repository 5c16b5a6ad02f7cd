namespace ZalvoLio.Model
{
    /// <summary>
    /// 提醒方式（ObjectRemindMessageInfo.UseRemindType 存其数值）
    /// </summary>
    public enum UseRemindType
    {
        Sms,
    }
}
