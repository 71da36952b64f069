using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// One object of a template: a field (FieldProperties) or a table (TableProperties).
    /// </summary>
    public class TemplateObject
    {
        public string Name { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public TemplateObjectType ObjectType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateFieldProperties FieldProperties { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperties TableProperties { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
