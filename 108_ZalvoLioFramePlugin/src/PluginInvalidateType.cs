namespace ZalvoLio.Frame.Plugin
{
    /// <summary>
    /// Passed must stay first, because its zero value is the default for unset fields.
    /// </summary>
    public enum PluginInvalidateType
    {
        //验证通过
        Passed,
        //未找到相应的授权记录
        NoFound,
        //非法激活码
        InvaliadteLicense,
        //过期
        Expired,
        //未注册
        NoRegister,
        //等待审批
        RegisterAuditing,
        //不限授权 (what a module without licence limits answers; not a pass for a check that
        //wants None/Passed)
        NoLimit,
    }
}
