using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
}
