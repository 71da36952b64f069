using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Options of a template that override the parser's OCR settings and filter the text.
    /// </summary>
    public class TemplateOptions
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrLanguage { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrMode { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int OcrResolution { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrImageFilters { get; set; }

        /// <summary>
        /// OcrWhiteList is read first; OcrAllowList is its other name.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrWhiteList { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrAllowList { get; set; }

        /// <summary>
        /// OcrBlackList is read first; OcrDenyList is its other name.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrBlackList { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrDenyList { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateGlobalTextFilterProperty> GlobalTextFilters { get; set; }
    }
}
