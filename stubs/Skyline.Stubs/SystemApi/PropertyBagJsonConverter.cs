// Stand-in for the system API's JSON form of property bags (NationalInstruments.SystemApi).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemApi
{
    /// <summary>
    /// Writes a <see cref="PropertyBag"/> as a JSON object from each tag's written form to its
    /// value, and reads such an object back; a null value is left out.
    /// </summary>
    public class PropertyBagJsonConverter : JsonConverter
    {
        /// <summary>
        /// Whether the type is a <see cref="PropertyBag"/>.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(PropertyBag).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Reads a bag from a JSON object.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"A property bag must be a JSON object, not {reader.TokenType}.");
            }

            // Texts are read as they are written, so a string property that looks like a date keeps
            // its text; date properties are parsed by the bag.
            var dateParseHandling = reader.DateParseHandling;
            reader.DateParseHandling = DateParseHandling.None;
            JObject bagObject;
            try
            {
                bagObject = JObject.Load(reader);
            }
            finally
            {
                reader.DateParseHandling = dateParseHandling;
            }

            var bag = existingValue as PropertyBag ?? new PropertyBag();
            foreach (var property in bagObject.Properties())
            {
                if (property.Value.Type == JTokenType.Null)
                {
                    continue;
                }

                if (!(property.Value is JValue value))
                {
                    throw new JsonSerializationException($"The property bag value of '{property.Name}' must be a single value.");
                }

                try
                {
                    bag.SetProperty(AttributeTag.Parse(property.Name), value.Value, true);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException)
                {
                    throw new JsonSerializationException(e.Message, e);
                }
            }

            return bag;
        }

        /// <summary>
        /// Writes the bag as a JSON object.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var bag = (PropertyBag)value;
            writer.WriteStartObject();
            foreach (var tag in bag.AttributeTags)
            {
                writer.WritePropertyName(tag.ToString());
                serializer.Serialize(writer, bag.GetProperty(tag));
            }

            writer.WriteEndObject();
        }
    }
}
