/*
 * Converts DateTime and DateTime? values for Json.NET. WriteJson formats with the DateFormat
 * property, which subclasses override. ReadJson turns null, date tokens or date text back into a
 * value. On both sides a DateTimeOffset loses its offset and keeps its clock time.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace ZalvoLio.Common.JSON
{
    /// <summary>
    /// 日期时间按中文习惯格式 "yyyy-MM-dd HH:mm:ss" 写入JSON.
    /// Reading accepts any date text the invariant culture parses (with or without the time) and
    /// JSON date tokens; null or an empty string gives null for a DateTime? property.
    /// </summary>
    public class JsonChinaDateTimeConverter : JsonConverter
    {
        /// <summary>
        /// 写入格式.
        /// </summary>
        protected virtual string DateFormat
        {
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // For example, 2024-03-05 14:20 at +08:00 is written as 2024-03-05 14:20:00, with the
            // offset dropped.
            DateTime date = value is DateTimeOffset ? ((DateTimeOffset)value).DateTime : (DateTime)value;
            // The invariant culture keeps the separators fixed whatever the thread culture is.
            writer.WriteValue(date.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Nullability decides whether null or blank input gives null or throws.
            bool nullable = objectType == typeof(DateTime?);
            if (reader.TokenType == JsonToken.Null)
            {
                if (!nullable)
                {
                    throw new JsonSerializationException(string.Format("Cannot convert null value to {0}.", objectType));
                }
                return null;
            }
            if (reader.TokenType == JsonToken.Date)
            {
                // Json.NET may already have parsed an ISO string into a date token, depending on
                // the serializer's DateParseHandling.
                return reader.Value is DateTimeOffset ? ((DateTimeOffset)reader.Value).DateTime : (DateTime)reader.Value;
            }
            if (reader.TokenType == JsonToken.String)
            {
                // Spaces are trimmed first, so "  " counts as empty.
                string text = ((string)reader.Value).Trim();
                if (text.Length == 0)
                {
                    if (!nullable)
                    {
                        throw new JsonSerializationException(string.Format("Cannot convert an empty string to {0}.", objectType));
                    }
                    return null;
                }
                DateTime date;
                // Both "2020-03-05" and "2020-03-05 14:20:00" parse here; a date alone gives
                // midnight.
                if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                throw new JsonSerializationException(string.Format("Cannot convert \"{0}\" to a date.", text));
            }
            // Numbers, booleans and objects end here.
            throw new JsonSerializationException(string.Format("Unexpected token {0} when reading a date.", reader.TokenType));
        }
    }
}
