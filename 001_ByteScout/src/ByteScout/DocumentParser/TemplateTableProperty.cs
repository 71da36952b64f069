using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Expression and Regex pair shared by the table's start and end bounds, introduction and
    /// sub-item markers.
    /// </summary>
    public class TemplateTableProperty
    {
        public string Expression { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Regex { get; set; }
    }
}
