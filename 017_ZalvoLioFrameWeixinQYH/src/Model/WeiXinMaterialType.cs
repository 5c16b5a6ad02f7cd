/*
 * Material kinds, written to JSON as member names like "mpnews" through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    [JsonConverter(typeof(StringEnumConverter))]
	public enum WeiXinMaterialType
	{
		image,
		voice, 
		video,
		file,
		mpnews
	}
}
