/*
 * Holds template settings (detection keywords, named fields, tables and options) as plain classes
 * that Json.NET and YamlDotNet fill from text. LoadFromString looks at the first characters of the
 * text to choose JSON or YAML, and a single object or a sequence, then deserializes into Template
 * and its nested objects and returns them as an array. Only the multi-document YAML path gives
 * each template an id. TemplateList keeps templates and sorts them by ascending TemplatePriority,
 * skipping the sort when nothing has been added since the last one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace ByteScout.DocumentParser.V1
{
    /// <summary>
    /// YAML keys are the camel-case forms of these property names, such as templatePriority, while
    /// JSON goes through Json.NET's DefaultContractResolver, which keeps the declared names.
    /// </summary>
    class Template
    {
        // use when new template fields are added
        internal const string TEMPLATE_VERSION = "1";

        /// <summary>
        /// Ignored by both formats, so it is never read from the text; LoadFromString fills it only
        /// for templates read from a multi-document YAML stream.
        /// </summary>
        [YamlIgnore]
        [JsonIgnore]
        public string TemplateId { get; set; }

        /// <summary>
        /// An int left unset is 0, so a template without a priority sorts after negative priorities
        /// and before positive ones.
        /// </summary>
        [DefaultValue(0)]
        public int TemplatePriority { get; set; }

        public string SourceId { get; set; }

        /// <summary>
        /// The initializer keeps "1" whenever the text has no templateVersion entry.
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
        /// Returns every template found in the text. A null string throws at the first StartsWith
        /// call. The prefixes are tested on the raw text without trimming, so JSON preceded by
        /// whitespace takes the YAML document branch.
        /// </summary>
        public static Template[] LoadFromString(string templateString, string templateId)
        {
            bool isYaml;
            bool isArray = true;
            // Checked in this order: "[" means a JSON array, "{" a JSON object, "- " a YAML
            // sequence, and anything else a YAML stream of one or more documents.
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
                // Expect consumes the stream-start event so that Accept can see each document
                // start directly; each Deserialize call consumes one whole document, and the loop
                // ends when the next event is no longer a document start.
                parser.Expect<StreamStart>();
                var templateList = new List<Template>();
                int templatesCount = 0;
                while (parser.Accept<DocumentStart>())
                {
                    var template = yamlSerializer.Deserialize<Template>(parser);
                    // The pre-increment makes the first count 1, so with templateId "inv" three
                    // documents are named "inv", "inv2" and "inv3".
                    template.TemplateId = ++templatesCount == 1 ? templateId : templateId + templatesCount.ToString();
                    templateList.Add(template);
                }

                return templateList.ToArray();
            }

            if (isArray)
            {
                // In this branch and in the YAML sequence branch TemplateId stays null, because
                // both formats ignore it and nothing assigns it afterwards.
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

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Static { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string OutputDateFormat { get; set; }

        /// <summary>
        /// The attribute only annotates the value; without an initializer, a template that omits
        /// pageIndex gets 0, not -1.
        /// </summary>
        [DefaultValue(-1)]
        public int PageIndex { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] Rect { get; set; }
    }

    class TemplateTable
    {
        public string Name { get; set; }

        public TemplateTableProperty Start { get; set; }

        public TemplateTableProperty End { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty ItemStart { get; set; }

        public TemplateTableProperty Row { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateTableProperty ItemEnd { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Types { get; set; }

    }

    class TemplateTableProperty
    {
        /// <summary>
        /// The parameterless constructor is the one the deserializers use; the string overload
        /// builds a property directly in code.
        /// </summary>
        public TemplateTableProperty() { }
        public TemplateTableProperty(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
    }

    class TemplateOptions
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool RemoveWhitespaces { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool Multipage { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(null)]
        public string OcrLanguage { get; set; }
    }

    /// <summary>
    /// Only the hiding Add and AddRange below clear the sorted flag. Calls made through a
    /// List&lt;Template&gt; reference, Insert, the indexer, or changing a template's priority leave
    /// the flag set, so the next Sort skips the work.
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
                // Ascending by priority, so priorities 5, 0 and 2 end up in the order 0, 2, 5.
                // List.Sort is not stable, so templates with equal priority may change their
                // relative order.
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

            // Set on both paths, so repeated calls do nothing until Add or AddRange clears the
            // flag again.
            _sorted = true;
        }
    }
}
