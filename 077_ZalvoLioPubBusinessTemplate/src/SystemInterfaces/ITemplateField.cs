namespace ZalvoLio.SystemInterfaces
{
    /// <summary>
    /// 字段操作接口: what the plug-in context (PluginWebContext.TemplateFieldService) hands to a
    /// plug-in; TemplateFieldManager implements it. No caller uses a member through the interface
    /// yet.
    /// </summary>
    public interface ITemplateField
    {
    }
}
