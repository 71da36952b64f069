using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Repeats a rectangle field: Times areas, each StepY lower than the one before, on one page
    /// or (ForEveryPage) on every page of the document piece; FurtherPagesOffsetY moves the areas
    /// on the pages after the first.
    /// </summary>
    public class TemplateFieldRepeatProperty
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(1)]
        public int Times { get; set; } = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0f)]
        public float StepY { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool ForEveryPage { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0f)]
        public float FurtherPagesOffsetY { get; set; }
    }
}
