using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// A table of a template. It is read from the text between the Start and End expressions row
    /// by row (Row), from the area that Start, End, Left and Right bound, or from a table that the
    /// page structure detects (AutoDetection).
    /// </summary>
    public class TemplateTableProperties
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Multipage { get; set; }

        public TemplateTableBoundProperty Start { get; set; }

        public TemplateTableBoundProperty End { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty Introduction { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemStart { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemEnd { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableRowProperty Row { get; set; }

        /// <summary>
        /// NaN marks an unset bound. Because NaN never equals NaN, code that reads these values
        /// must use float.IsNaN rather than ==.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Left { get; set; } = float.NaN;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Right { get; set; } = float.NaN;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateTableColumnProperty> Columns { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateTableFilterProperty> Filters { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableAutoDetectionProperty AutoDetection { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RowMergingRule { get; set; }
    }
}
