/*
 * Button choices; All (3) equals AddCo (1) OR AddData (2) bitwise.
 */
using System.Web.Mvc;


namespace ZalvoLio.Common.UIControls
{
    public enum CoButton
    {
        None = 0,
        AddCo =1,
        AddData =2,
        All=3,
    }    
}
