using System;

namespace ByteScout.DocumentParser
{
    public partial class Template
    {
        /// <summary>
        /// Writes the template in JSON, YAML or XML through the serializers of <see cref="Helpers"/>.
        /// </summary>
        public static string SaveToString(Template template, OutputFormat format)
        {
            switch (format)
            {
                case OutputFormat.JSON:
                    return Helpers.SerializeToJSON(template);
                case OutputFormat.YAML:
                    return Helpers.SerializeToYAML(template);
                case OutputFormat.XML:
                    return Helpers.SerializeToXML(template);
                default:
                    throw new ArgumentException("Templates can be saved in JSON, YAML or XML format only", "format");
            }
        }
    }
}
