/*
 * Holds the outcome of applying one template to a document: the template's name and version,
 * optional timing data, and a list of result objects. Fields and Tables are filtered views of that
 * list, keyed on each object's type tag.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ByteScout.DocumentParser
{
	public class ParsingResult
	{


		#region Properties

		public string TemplateName { get; set; }

		public string TemplateVersion { get; set; }


		/// <summary>
		/// Left out of the JSON output when null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string Timestamp { get; set; }

		/// <summary>
		/// Left out of the JSON output when zero, the default for a double.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public double Elapsed { get; set; }


		public List<ResultObject> Objects { get;  internal set; }


		#endregion



		/// <summary>
		/// Not serialized, since the same data is already in Objects; each get builds a new array,
		/// and returns null rather than an empty array when Objects is null.
		/// </summary>
		[JsonIgnore]
		public ResultField[] Fields
		{
			get
			{
				if (Objects == null)
					return null;

				// Cast assumes every object tagged field is a ResultField; an object with that tag
				// but another runtime type throws InvalidCastException.
				return Objects.Where(o => o.ObjectType == TemplateObjectType.field).Cast<ResultField>().ToArray();
			}
		}

		[JsonIgnore]
		public ResultTable[] Tables
		{
			get
			{
				if (Objects == null)
					return null;

				return Objects.Where(o => o.ObjectType == TemplateObjectType.table).Cast<ResultTable>().ToArray();

			}
		}
	}
}
