// Stand-in for the system API's JSON form of attribute tags (NationalInstruments.SystemApi).
using System;
using Newtonsoft.Json;

namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// Writes an <see cref="AttributeTag"/> as its written form (a name, "Name+index" or a decimal
    /// identifier) and reads that form, or a bare number, back.
    /// </summary>
    public class AttributeTagJsonConverter : JsonConverter
    {
        /// <summary>
        /// Whether the type is <see cref="AttributeTag"/>.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AttributeTag);
        }

        /// <summary>
        /// Reads a tag from a string or an integer.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.String:
                case JsonToken.Integer:
                    try
                    {
                        return AttributeTag.Parse(Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    catch (FormatException e)
                    {
                        throw new JsonSerializationException(e.Message, e);
                    }
                default:
                    throw new JsonSerializationException($"An attribute tag must be a string or an integer, not {reader.TokenType}.");
            }
        }

        /// <summary>
        /// Writes the tag's written form.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(value.ToString());
        }
    }
}
