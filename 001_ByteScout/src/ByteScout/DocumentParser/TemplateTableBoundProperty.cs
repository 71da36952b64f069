using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Start or end of a table: an expression, or a page (-1 for none, -2 for the last) and a Y.
    /// </summary>
    public class TemplateTableBoundProperty : TemplateTableProperty
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Y { get; set; } = float.NaN;
    }
}
