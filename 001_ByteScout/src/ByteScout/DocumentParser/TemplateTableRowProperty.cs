using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Row pattern of a table: Expression with up to five SubExpressions. Each SubExpression is
    /// left out of the JSON when null, Regex when false.
    /// </summary>
    public class TemplateTableRowProperty
    {
        public string Expression { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Regex { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SubExpression1 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SubExpression2 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SubExpression3 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SubExpression4 { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SubExpression5 { get; set; }
    }
}
