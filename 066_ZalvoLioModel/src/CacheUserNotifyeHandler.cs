namespace ZalvoLio.Model
{
    /// <summary>
    /// 缓存的用户信息变更通知
    /// </summary>
    /// <param name="sender">事件来源</param>
    /// <param name="e">通知事件参数</param>
    public delegate void CacheUserNotifyeHandler(object sender, CacheUserNotifyEventArgs e);
}
