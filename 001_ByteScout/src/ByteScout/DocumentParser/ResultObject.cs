/*
 * Models the serializable parts of a parse result: an abstract base holding a type tag and a name,
 * and field and table subclasses whose protected constructors set that tag, plus a cell type that
 * pairs a value with a page. The tag is what ParsingResult filters on, and every public
 * constructor chains to the protected one that sets it.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ByteScout.DocumentParser
{
    public abstract class ResultObject
    {
        /// <summary>
        /// Serialized as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(-1)]
        public TemplateObjectType ObjectType { get; set; }

        // name of objeсt
        public string Name { get; set; }

    }

    // content of one Result field
    public class ResultField : ResultObject
    {
        public object Value { get; set; }

        // index of page where we have such field
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;

        // coord where field have been remembered
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public float[] Rectangle { get; set; }


        /// <summary>
        /// Sets the field tag that ParsingResult.Fields selects on; PageIndex starts at -1, which
        /// matches its DefaultValue and is therefore omitted from JSON.
        /// </summary>
        protected ResultField()
            : base()
        {
            ObjectType = TemplateObjectType.field;
        }

        /// <summary>
        /// Uses page -1 and no rectangle, so both PageIndex and Rectangle are left out of the JSON.
        /// </summary>
        public ResultField(string name, object value)
            : this(name, value, -1, null)
        {
        }

        public ResultField(string name, object value, int pageIndex, float[] rectangle)
            : this()
        {
            Name = name;
            Value = value;
            PageIndex = pageIndex;
            // Skipping null leaves Rectangle unset, and its null handling then omits it from the
            // output.
            if (rectangle != null)
                Rectangle = rectangle;
        }

    }

    // content of Result table
    public class ResultTable : ResultObject
    {
        /// <summary>
        /// Each row is an OrderedDictionary, so columns keep their insertion order; Rows stays null
        /// until a caller assigns it.
        /// </summary>
        public List<OrderedDictionary> Rows { get; set; }
        
        /// <summary>
        /// Sets the table tag that ParsingResult.Tables selects on.
        /// </summary>
        protected ResultTable()
            : base()
        {
            ObjectType = TemplateObjectType.table;
        }

        public ResultTable(string name)
            : this()
        {
            Name = name;
        }
    }

    // just one Cell
    public class ResultTableCell
    {
        public object Value { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(-1)]
        public int PageIndex { get; set; } = -1;


        /// <summary>
        /// Leaves Value null and PageIndex at -1, giving a deserializer a constructor with no
        /// arguments.
        /// </summary>
        public ResultTableCell()
        {

        }

        public ResultTableCell(object value, int pageIndex)
        {
            Value = value;
            PageIndex = pageIndex;
        }
    }
}
