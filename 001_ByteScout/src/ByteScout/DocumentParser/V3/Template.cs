/*
 * Holds template settings as classes for Json.NET and YamlDotNet: detection keywords, an ordered
 * set of macros, named fields with a string-named type, page position, ordinal numbers, rectangle
 * and grid coordinates, plus tables with bounds, introduction, rows and columns, and OCR options.
 * LoadFromString strips byte-order-mark characters, picks JSON or YAML and single or sequence form
 * from the leading characters, and deserializes. It throws "Old template." when a checked
 * template's TemplateVersion differs from "3". Only the multi-document YAML path assigns ids.
 * TemplateList sorts templates by ascending TemplatePriority, skipping the work when nothing was
 * added since the last sort.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using System.ComponentModel;

namespace ByteScout.DocumentParser.V3
{
    /// <summary>
    /// YAML keys are the camel-case forms of these names, such as templateMacros; JSON is read
    /// through DefaultContractResolver with the declared names.
    /// </summary>
    class Template
    {
        // use when new template fields are added
        internal const string TEMPLATE_VERSION = "3";

        /// <summary>
        /// Ignored by both formats; set only by the YAML document loop in LoadFromString.
        /// </summary>
        [YamlIgnore]
        [JsonIgnore]
        public string TemplateId { get; set; }

        public int TemplatePriority { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// The initializer means a text with no templateVersion entry gets "3" and passes every
        /// version check in LoadFromString; an explicit "2" or "4" fails.
        /// </summary>
        public string TemplateVersion { get; set; } = TEMPLATE_VERSION;

        public TemplateDetectionRules DetectionRules { get; set; } = new TemplateDetectionRules();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Culture { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentStart { get; set; }

        /// <summary>
        /// OrderedDictionary keeps entries in the order they were added, unlike the Dictionary used
        /// for Fields.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public OrderedDictionary TemplateMacros { get; set; }

        public Dictionary<string, TemplateField> Fields { get; set; } = new Dictionary<string, TemplateField>();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateTable> Tables { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateOptions Options { get; set; }

        /// <summary>
        /// Returns the templates in the text, or throws "Old template." on a version mismatch found
        /// by the checks below; a null string throws at Replace. Every U+FEFF is removed, wherever
        /// it occurs, before the prefix tests run. Leading whitespace is not trimmed, so it sends
        /// JSON text to the YAML document branch.
        /// </summary>
        public static Template[] LoadFromString(string templateString, string templateId)
        {
            // remove UTF8 BOM
            templateString = templateString.Replace("\uFEFF", "");
            bool isYaml;
            bool isArray = true;
            // Prefixes in order: "[" for a JSON array, "{" for a JSON object, "- " for a YAML
            // sequence, anything else for a YAML stream of documents.
            if (templateString.StartsWith("["))
            {
                isYaml = false;
            }
            else if (templateString.StartsWith("{"))
            {
                isYaml = false;
                isArray = false;
            }
            else if (templateString.StartsWith("- "))
            {
                isYaml = true;
                isArray = true;
            }
            else
            {
                isYaml = true;
                isArray = false;
            }
            if (isYaml)
            {
                if (isArray)
                {
                    var yamlTemplates = new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build().Deserialize<Template[]>(templateString);

                    // Only the first element is compared. Later elements with another version are
                    // returned as they are, and a null or empty result is returned without any
                    // check.
                    if (yamlTemplates != null && yamlTemplates.Length > 0)
                    {
                        if (yamlTemplates[0].TemplateVersion != TEMPLATE_VERSION)
                        {
                            throw new Exception("Old template.");
                        }
                    }

                    return yamlTemplates;
                }

                var sr = new System.IO.StringReader(templateString);
                var yamlSerializer = new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build();
                var parser = new Parser(sr);
                // Consuming the stream start lets Accept look for each document start; each
                // Deserialize call reads one document, and the loop ends at the end of the stream.
                parser.Expect<StreamStart>();
                var templateList = new List<Template>();
                int templatesCount = 0;
                while (parser.Accept<DocumentStart>())
                {
                    var template = yamlSerializer.Deserialize<Template>(parser);
                    // Each document is checked before it gets an id, so a mismatch in the third
                    // document throws and the two already read are discarded.
                    if (template.TemplateVersion != TEMPLATE_VERSION)
                    {
                        throw new Exception("Old template.");
                    }

                    // The pre-increment gives the first document count 1, so templateId "inv"
                    // yields "inv", "inv2", "inv3".
                    template.TemplateId = ++templatesCount == 1 ? templateId : templateId + templatesCount.ToString();
                    templateList.Add(template);
                }

                return templateList.ToArray();
            }

            if (isArray)
            {
                var jsonTemplates = JsonConvert.DeserializeObject<Template[]>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
                // As with the YAML sequence, only the first element's version is compared, and
                // every TemplateId in the result stays null.
                if (jsonTemplates != null && jsonTemplates.Length > 0)
                {
                    if (jsonTemplates[0].TemplateVersion != TEMPLATE_VERSION.ToString())
                    {
                        throw new Exception("Old template.");
                    }
                }

                return jsonTemplates;
            }

            var jsonTemplate = JsonConvert.DeserializeObject<Template>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
            // A single JSON object is compared directly; its TemplateId is left null.
            if (jsonTemplate.TemplateVersion != TEMPLATE_VERSION)
            {
                throw new Exception("Old template.");
            }

            return new[] { jsonTemplate };
        }
    }

    class TemplateDetectionRules
    {
        public List<string> Keywords { get; set; } = new List<string>();
    }

    class TemplateField
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Expression { get; set; }

        /// <summary>
        /// StringEnumConverter makes JSON carry this enum as a member name instead of a number. It
        /// has no null or default handling, so it is always written.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TemplateFieldType Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DataType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OutputDateFormat { get; set; }

        /// <summary>
        /// 1 is both the initializer and the ignored default: an absent entry reads as 1, and 1 is
        /// left out of written JSON. ValueOrdinalNumber below works the same way.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(1)]
        public int KeywordOrdinalNumber { get; set; } = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(1)]
        public int ValueOrdinalNumber { get; set; } = 1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] Rectangle { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RowMergingRule { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CoalesceWith { get; set; }

        /// <summary>
        /// Null unless the template gives grid coordinates; when present, both X and Y are plain
        /// ints that default to 0.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StructureCoordinates StructureCoordinates { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ValueDirection { get; set; }
    }

    class StructureCoordinates
    {
        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// Formats as, for example, "X=3, Y=7" for X 3 and Y 7.
        /// </summary>
        public override string ToString()
        {
            return string.Format("X={0}, Y={1}", X, Y);
        }
    }

    class TemplateTable
    {
        public string Name { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Multipage { get; set; }

        public TemplateTableBoundProperty Start { get; set; }

        public TemplateTableBoundProperty End { get; set; }

        /// <summary>
        /// Null when the template does not give an introduction expression; it is left out of
        /// written JSON in that case.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty Introduction { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemStart { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemEnd { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableRowProperty Row { get; set; }

        /// <summary>
        /// NaN means the edge was not given. Check it with float.IsNaN, because NaN never equals
        /// itself.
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
        public string RowMergingRule { get; set; }
    }

    class TemplateTableProperty
    {
        public string Expression { get; set; }
    }

    class TemplateTableRowProperty
    {
        public string Expression { get; set; }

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

    /// <summary>
    /// Adds a page index and a Y coordinate to the inherited Expression, both unset (-1 and NaN)
    /// unless given; -1 and NaN are left out of written JSON.
    /// </summary>
    class TemplateTableBoundProperty : TemplateTableProperty
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Y { get; set; } = float.NaN;
    }

    class TemplateTableColumnProperty
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// NaN marks a missing X; compare it with float.IsNaN.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float X { get; set; } = float.NaN;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OutputDateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CoalesceWith { get; set; } 
    }

    class TemplateOptions
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrLanguage { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrMode { get; set; }
    }

    /// <summary>
    /// The sorted flag is cleared only by the hiding Add and AddRange. Insert, indexer writes,
    /// calls through a List&lt;Template&gt; reference, or a changed TemplatePriority do not clear
    /// it, so the next Sort may skip needed work.
    /// </summary>
    class TemplateList : List<Template>
    {
        bool _sorted { get; set; }
        public new void Add(Template template)
        {
            base.Add(template);
            _sorted = false;
        }

        public new void AddRange(IEnumerable<Template> templates)
        {
            base.AddRange(templates);
            _sorted = false;
        }

        public new void Sort()
        {
            if (_sorted)
            {
                // if already sorted
            }
            else
            {
                // Lowest priority first: 10, 0, 5 become 0, 5, 10. Equal priorities return 0, and
                // List.Sort is not stable, so their relative order can change.
                base.Sort((t1, t2) =>
                {
                    if (t1.TemplatePriority == t2.TemplatePriority)
                    {
                        return 0;
                    }
                    else
                    {
                        if (t1.TemplatePriority < t2.TemplatePriority)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                });
            }

            // Set after either path, so further Sort calls return at once until Add or AddRange
            // clears the flag.
            _sorted = true;
        }
    }
}
