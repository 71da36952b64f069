using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Row filter of a table: a row is kept ("keep") or removed (any other Action) when the
    /// expression matches the cell of Column, or any cell when Column is empty.
    /// </summary>
    public class TemplateTableFilterProperty
    {
        public string Expression { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Regex { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Action { get; set; }
    }
}
