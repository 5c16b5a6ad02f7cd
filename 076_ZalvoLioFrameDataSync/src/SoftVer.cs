namespace ZalvoLio.Frame.DataSync
{
    internal enum SoftVer
    {
        /// <summary>
        /// The only member, so it takes the implicit first value, zero, which also equals
        /// default(SoftVer).
        /// </summary>
        GJPCW1351001
    }
}
