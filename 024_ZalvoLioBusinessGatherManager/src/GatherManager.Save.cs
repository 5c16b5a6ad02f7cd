using ZalvoLio.Model;

namespace ZalvoLio.Business.GatherManager
{
    public partial class GatherManager
    {
        /// <summary>
        /// 保存一笔回款（新增），写入后 model.ID 为新回款的 ID
        /// </summary>
        public void GatherSave(GatherInfo model)
        {
            dal.Insert(model);
        }
    }
}
