using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// The parsing template: detection rules, macros, options and the list of objects (fields and
    /// tables) to extract. The older shapes are kept in the V1, V2 and V3 namespaces.
    /// </summary>
    public partial class Template
    {
        // use when new template fields are added
        internal const string TEMPLATE_VERSION = "4";

        public string TemplateName { get; set; }

        public int TemplatePriority { get; set; }

        public string TemplateVersion { get; set; } = TEMPLATE_VERSION;

        public TemplateDetectionRules DetectionRules { get; set; } = new TemplateDetectionRules();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Culture { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DocumentStart { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public OrderedDictionary TemplateMacros { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TemplateOptions Options { get; set; }

        public List<TemplateObject> Objects { get; set; } = new List<TemplateObject>();

        /// <summary>
        /// Picks the format from the first character or two, as the V3 loader does: "[" is a JSON
        /// array, "{" a JSON object, "<" XML as SaveToString writes it (read back as a JSON object),
        /// "- " a YAML sequence, anything else a YAML document stream.
        /// Every template must carry the current TemplateVersion, or an exception is thrown.
        /// </summary>
        public static Template[] LoadFromString(string templateString)
        {
            // remove UTF8 BOM
            templateString = templateString.Replace("\uFEFF", "");
            bool isYaml;
            bool isArray = true;
            if (templateString.StartsWith("["))
            {
                isYaml = false;
            }
            else if (templateString.StartsWith("{"))
            {
                isYaml = false;
                isArray = false;
            }
            else if (templateString.StartsWith("<"))
            {
                var xml = new XmlDocument();
                xml.LoadXml(templateString);
                MarkArrays(xml.DocumentElement, typeof(Template));
                templateString = JsonConvert.SerializeXmlNode(xml.DocumentElement, Newtonsoft.Json.Formatting.None, true);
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

                    // Only the first element's version is checked, as in V3.
                    if (yamlTemplates != null && yamlTemplates.Length > 0)
                    {
                        if (yamlTemplates[0].TemplateVersion != TEMPLATE_VERSION)
                        {
                            throw new Exception("Old template.");
                        }
                    }

                    return yamlTemplates;
                }

                // A stream holds one template a document.
                var sr = new System.IO.StringReader(templateString);
                var yamlDeserializer = new DeserializerBuilder().WithNamingConvention(new CamelCaseNamingConvention()).Build();
                var parser = new Parser(sr);
                parser.Consume<StreamStart>();
                var templateList = new List<Template>();
                while (parser.Accept<DocumentStart>(out _))
                {
                    var template = yamlDeserializer.Deserialize<Template>(parser);
                    if (template.TemplateVersion != TEMPLATE_VERSION)
                    {
                        throw new Exception("Old template.");
                    }

                    templateList.Add(template);
                }

                return templateList.ToArray();
            }

            if (isArray)
            {
                var jsonTemplates = JsonConvert.DeserializeObject<Template[]>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
                if (jsonTemplates != null && jsonTemplates.Length > 0)
                {
                    if (jsonTemplates[0].TemplateVersion != TEMPLATE_VERSION)
                    {
                        throw new Exception("Old template.");
                    }
                }

                return jsonTemplates;
            }

            var jsonTemplate = JsonConvert.DeserializeObject<Template>(templateString, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver() });
            if (jsonTemplate.TemplateVersion != TEMPLATE_VERSION)
            {
                throw new Exception("Old template.");
            }

            return new[] { jsonTemplate };
        }

        // XML holds a one-item list as a single element: mark the elements of list and array
        // properties as JSON arrays, so that the XML-to-JSON conversion keeps them lists.
        private static void MarkArrays(XmlElement element, Type type)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                var property = type.GetProperty(node.Name);
                if (!(node is XmlElement child) || property == null)
                    continue;
                Type propertyType = property.PropertyType;
                Type itemType = propertyType.IsArray ? propertyType.GetElementType() : propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(List<>) ? propertyType.GetGenericArguments()[0] : null;
                if (itemType != null)
                    child.SetAttribute("Array", "http://james.newtonking.com/projects/json", "true");
                MarkArrays(child, itemType ?? propertyType);
            }
        }
    }
}
