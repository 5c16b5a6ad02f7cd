/*
 * Account-name reply: inherits errcode and errmsg, adding the list of names.
 */
using System.Collections.Generic;

namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class CRMGetSupprotAccountResult : ErrResult
    {
        public List<string> supprotnames { get; set; }
    }
}
