using System.Collections.Generic;

namespace ByteScout.DocumentParser
{
    /// <summary>
    /// The parser's templates. Keeps track of whether the list is already in priority order, so
    /// that repeated Sort calls are cheap. The flag is only reset through these hiding Add and
    /// AddRange methods.
    /// </summary>
    internal class ParserCore : List<Template>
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
            if (!_sorted)
            {
                // Ascending TemplatePriority, so lower numbers come first. List.Sort is unstable,
                // so templates with equal priority may change their relative order.
                base.Sort((t1, t2) => t1.TemplatePriority.CompareTo(t2.TemplatePriority));
            }

            _sorted = true;
        }
    }
}
