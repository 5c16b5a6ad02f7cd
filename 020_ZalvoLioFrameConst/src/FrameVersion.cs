/*
 * Holds product identity strings as const, so their values are copied into each referencing
 * assembly at build time.
 */
using System;

namespace ZalvoLio.Frame.Const
{
    public class FrameVersion
    {
        public const string Version = "2.0.0.0";
        public const string Company = "示例软件有限公司";
        public const string Name = "ZalvoLio Frame";
        public const string HttpID = "ZalvoLio.NET";
        public const string CopyRight = "版权所有 (C)2012~2013";
    }
}
