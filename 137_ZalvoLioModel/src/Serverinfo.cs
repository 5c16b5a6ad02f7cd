/*
 * Serializable pair of an error code and its message.
 */
using System;

namespace ZalvoLio.Model
{
    [global::System.Serializable]
    public class Serverinfo
    {
        public int ErrCode;
        public string ErrMsg;
    }
}
