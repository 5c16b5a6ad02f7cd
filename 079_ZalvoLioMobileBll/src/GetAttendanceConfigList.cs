using ZalvoLio.Common;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model.Query;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
}
