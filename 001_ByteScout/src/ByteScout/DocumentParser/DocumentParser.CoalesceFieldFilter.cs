namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        /// <summary>
        /// Finds the result object that a field's CoalesceWith names.
        /// </summary>
        internal sealed class CoalesceFieldFilter
        {
            internal TemplateFieldProperties Field;

            /// <summary>
            /// Plain string equality: case counts, and a null CoalesceWith matches only a null
            /// Name.
            /// </summary>
            internal bool MatchesCoalesce(ResultObject resultObject)
            {
                return resultObject.Name == Field.CoalesceWith;
            }

            internal bool MatchesFieldCoalesce(ResultObject resultObject)
            {
                return resultObject.Name == Field.CoalesceWith;
            }
        }
    }
}
