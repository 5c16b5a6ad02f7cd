namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public enum CRMModifyClientAction
    {
        add=0,
        del=1,
        update=2,
        list=3
    }
}
