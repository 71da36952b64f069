using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Takes the table with index TableIndex among those the page structure detects on the page
    /// PageIndex (-1 every page, -2 the last page).
    /// </summary>
    public class TemplateTableAutoDetectionProperty
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int TableIndex { get; set; } = -1;
    }
}
