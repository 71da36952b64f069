/*
 * Holds template settings as classes for Json.NET and YamlDotNet: detection keywords, named
 * fields, options, and tables. Each table is bounded by start and end expressions with optional
 * page and Y positions, and has row expressions, column X positions and a page-spanning flag.
 * LoadFromString strips byte-order-mark characters, picks JSON or YAML and single or sequence form
 * from the leading characters, and returns an array of Template objects; only the multi-document
 * YAML path assigns ids. TemplateList sorts templates by ascending TemplatePriority and skips the
 * sort until Add or AddRange is called again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace ByteScout.DocumentParser.V2
{
    /// <summary>
    /// YAML keys are camel-case forms of these names, such as detectionRules, while JSON is read
    /// through DefaultContractResolver with the declared names.
    /// </summary>
    class Template
    {
        // use when new template fields are added
        internal const string TEMPLATE_VERSION = "2";

        /// <summary>
        /// Neither format reads or writes this value; only the YAML document loop in LoadFromString
        /// assigns it.
        /// </summary>
        [YamlIgnore]
        [JsonIgnore]
        public string TemplateId { get; set; }

        public int TemplatePriority { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// Defaults to "2" when the text has no templateVersion entry; nothing in LoadFromString
        /// compares it.
        /// </summary>
        public string TemplateVersion { get; set; } = TEMPLATE_VERSION;

        public TemplateDetectionRules DetectionRules { get; set; } = new TemplateDetectionRules();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Culture { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentStart { get; set; }

        public Dictionary<string, TemplateField> Fields { get; set; } = new Dictionary<string, TemplateField>();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateTable> Tables { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateOptions Options { get; set; }

        /// <summary>
        /// Returns the templates found in the text, and a null string throws at the Replace call.
        /// Replace removes every U+FEFF character anywhere in the text, not only a leading one, so
        /// the prefix tests see the first real character. Other leading whitespace is not trimmed
        /// and sends JSON text down the YAML document branch.
        /// </summary>
        public static Template[] LoadFromString(string templateString, string templateId)
        {
            // remove UTF8 BOM
            templateString = templateString.Replace("\uFEFF", "");
            bool isYaml;
            bool isArray = true;
            // Tested in order: "[" is a JSON array, "{" a JSON object, "- " a YAML sequence, and
            // anything else a YAML stream of documents.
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
                    return new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build().Deserialize<Template[]>(templateString);
                }

                var sr = new System.IO.StringReader(templateString);
                var yamlSerializer = new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build();
                var parser = new Parser(sr);
                // Consuming the stream start first lets Accept check for each document start in
                // turn; each Deserialize call reads exactly one document, and the loop stops at
                // the end of the stream.
                parser.Expect<StreamStart>();
                var templateList = new List<Template>();
                int templatesCount = 0;
                while (parser.Accept<DocumentStart>())
                {
                    var template = yamlSerializer.Deserialize<Template>(parser);
                    // The first document keeps templateId unchanged, and later ones get the count
                    // appended: "inv", then "inv2", "inv3".
                    template.TemplateId = ++templatesCount == 1 ? templateId : templateId + templatesCount.ToString();
                    templateList.Add(template);
                }

                return templateList.ToArray();
            }

            if (isArray)
            {
                // Both JSON branches and the YAML sequence branch return templates whose
                // TemplateId is null.
                return JsonConvert.DeserializeObject<Template[]>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
            }

            return new[] { JsonConvert.DeserializeObject<Template>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() }) };
        }
    }

    class TemplateDetectionRules
    {
        public List<string> Keywords { get; set; } = new List<string>();
    }

    class TemplateField
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Expression { get; set; }

        /// <summary>
        /// There is no DefaultValue attribute here, so Json.NET compares against false and only
        /// true is written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Static { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OutputDateFormat { get; set; }

        /// <summary>
        /// -1 is both the initializer and the ignored default, so an absent entry reads as -1 and a
        /// value of -1 is left out of written JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] Rect { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RowMergingRule { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CoalesceWith { get; set; }
    }

    class TemplateTable
    {
        public string Name { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Multipage { get; set; }

        public TemplateTableBoundProperty Start { get; set; }

        public TemplateTableBoundProperty End { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemStart { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty SubItemEnd { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableRowProperty Row { get; set; }

        /// <summary>
        /// NaN marks an edge that was not given. Test it with float.IsNaN, because NaN == NaN is
        /// false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Left { get; set; } = float.NaN;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(float.NaN)]
        public float Right { get; set; } = float.NaN;

        /// <summary>
        /// Each column carries its own X position and data type settings; null when the template
        /// lists no columns.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TemplateTableColumnProperty> Columns { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RowMergingRule { get; set; }
    }

    class TemplateTableProperty
    {
        public string Expression { get; set; }
    }

    /// <summary>
    /// Holds one main expression and up to five sub-expressions; any sub-expression left null is
    /// dropped from written JSON, while Expression is written even when null.
    /// </summary>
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
    /// Adds a page index and a Y coordinate to the inherited Expression; both stay unset (-1 and
    /// NaN) unless the template supplies them.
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
        /// NaN means no X position was given; compare it with float.IsNaN, not ==.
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

    /// <summary>
    /// Both values are left out of written JSON while null.
    /// </summary>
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
    /// The sorted flag is cleared only by the hiding Add and AddRange. Insert, the indexer, calls
    /// through a List&lt;Template&gt; reference, or a changed TemplatePriority leave it set, so the
    /// next Sort call does nothing.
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
                // Orders by ascending priority, so 3, -1 and 0 become -1, 0, 3. Equal priorities
                // compare as 0, and since List.Sort is not stable, their relative order may
                // change.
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

            // Set whether or not sorting ran, so calling Sort again costs nothing until the list
            // is changed through Add or AddRange.
            _sorted = true;
        }
    }
}
