namespace ZalvoLio.SystemInterfaces
{
    /// <summary>
    /// 表单业务接口: what the plug-in context (PluginWebContext.FormManagerService) hands to a
    /// plug-in; FormManage implements it. No caller uses a member through the interface yet.
    /// </summary>
    public interface IFormManager
    {
    }
}
