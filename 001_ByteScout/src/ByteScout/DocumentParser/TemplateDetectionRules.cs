using System.Collections.Generic;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Keywords that must all occur in the document text for the template to be applied.
    /// </summary>
    public class TemplateDetectionRules
    {
        public List<string> Keywords { get; set; } = new List<string>();
    }
}
