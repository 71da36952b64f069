using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Text that the extractors drop from the document text before the template is applied.
    /// </summary>
    public class TemplateGlobalTextFilterProperty
    {
        public string Expression { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Regex { get; set; }
    }
}
