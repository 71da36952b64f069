/*
 * Writes one part's content as a single element with a fixed attribute, filled by three helpers
 * built from the same ChartModel: the part wrapper, then the styles, then the sheet formats.
 */
using System.Xml;

namespace Bytescout.Spreadsheet
{
    class SheetPartWriter
    {
        #region Constructors
        #region Public

        public SheetPartWriter(ChartModel model, int index)
        {
            partWrapper = new PartWrapper(model, index);
            stylesXml = new WorkbookStylesXml(model);
            sheetFormats = new SheetFormats(model);
        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// The order of the three calls fixes the order of their output inside the element, and
        /// only sheetFormats receives the name.
        /// </summary>
        public void WriteContent(XmlWriter writer, string name)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 58560));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63091), ResourceStrings.DecodeString("", 61655));
            partWrapper.WriteContent(writer);
            stylesXml.WriteXml(writer);
            sheetFormats.WriteXml(writer, name);
            writer.WriteEndElement();
        }

        #endregion
        #region

        PartWrapper partWrapper;
        WorkbookStylesXml stylesXml;
        SheetFormats sheetFormats;

        #endregion
    }
}
