using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ByteScout.DocumentParser
{
    public class TemplateFieldProperties
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public TemplateFieldType FieldType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Expression { get; set; }

        /// <summary>
        /// True when Expression is a regular expression; otherwise its %...% parts are escaped.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Regex { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DataType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OutputDateFormat { get; set; }

        /// <summary>
        /// -1 is the "not set" value and -2 the last page. -1 is left out of JSON output and
        /// restored by the initializer on load.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] Rectangle { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RowMergingRule { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CoalesceWith { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateFieldRepeatProperty Repeat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StructureCoordinates StructureCoordinates { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ValueDirection { get; set; }

        /// <summary>
        /// Ordinal numbers default to 1 and are omitted from JSON when they equal 1.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(1)]
        public int KeywordOrdinalNumber { get; set; } = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(1)]
        public int ValueOrdinalNumber { get; set; } = 1;

        /// <summary>
        /// OCR configuration used for this field's area instead of the document-wide one.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OcrSegmentationModeOverride { get; set; }
    }
}
