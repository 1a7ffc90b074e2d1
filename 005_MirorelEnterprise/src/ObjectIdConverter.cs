/*
 * Json.NET converter that writes a value as its ToString text and reads it back through the target
 * type's static TryParse, found by reflection. CanConvert limits it to the type named
 * MongoDB.Bson.ObjectId.
 */
using System;
using Newtonsoft.Json;
using System.Reflection;

namespace Mirorel.Enterprise
{
    public class ObjectIdConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var s = reader.Value as string;
            if (!string.IsNullOrEmpty(s))
            {
                // TryParse(string, out value) puts the parsed value into parameters[1]. A null,
                // empty or unparsable token falls through to a default instance from
                // Activator.CreateInstance.
                MethodInfo tryParse = objectType.GetMethod("TryParse");
                object[] parameters = new object[] { s, null };
                if ((bool)tryParse.Invoke(null, parameters))
                {
                    return parameters[1];
                }
            }
            return Activator.CreateInstance(objectType);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.FullName == "MongoDB.Bson.ObjectId";
        }
    }
}
