/*
 * Holds one boolean switch per barcode symbology and per OMR or form element, plus grouped
 * properties that set or test whole sets of them at once. The 1D, 2D and OMR group properties each
 * read as the AND of their members and write one value to all of them. The IsAny checks OR over a
 * wider set that also covers ten flags no group setter touches. The Set methods pick one group and
 * clear the others through those group setters. ToString and SerializeForProfile turn the true
 * flags into a name list or JSON entries, and FromString builds a selector from a comma- or
 * space-separated list of property names by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Selector of barcodes, OMR, form fields. Basically, just a bunch of bit flags.
    /// </summary>
    internal class BarcodeTypeSelector : SelectorBase
    {
        /// <summary>
        /// Every flag starts false, so a newly constructed selector selects nothing. Nine of the 1D
        /// flags (CircularI2of5, Code39Extended, Code39Mod43, Code39Mod43Extended, EAN2, EAN5,
        /// PatchCode, MSI, Pharmacode) and DPMDataMatrix sit outside the group properties below, so
        /// they change only when set one by one, by FromString or by Reset.
        /// </summary>
        public bool EAN8 { get; set; }
        public bool GTIN8 { get; set; }
        public bool EAN13 { get; set; }
        public bool GTIN13 { get; set; }
        public bool UPCE { get; set; }
        public bool UPCA { get; set; }
        public bool GTIN12 { get; set; }
        public bool Interleaved2of5 { get; set; }
        public bool CircularI2of5 { get; set; }
        public bool ITF14 { get; set; }
        public bool GTIN14 { get; set; }
        public bool Code39 { get; set; }
        public bool Code39Extended { get; set; }
        public bool Code39Mod43 { get; set; }
        public bool Code39Mod43Extended { get; set; }
        public bool PZN { get; set; }
        public bool UPU { get; set; }
        public bool Code128 { get; set; }
        public bool EAN2 { get; set; }
        public bool EAN5 { get; set; }
        public bool GS1 { get; set; }
        public bool Codabar { get; set; }
        public bool Trioptic { get; set; }
        public bool PatchCode { get; set; }
        public bool GS1DataBarOmnidirectional { get; set; }
        public bool GS1DataBarExpanded { get; set; }
        public bool GS1DataBarLimited { get; set; }
        public bool GS1DataBarStacked { get; set; }
        public bool GS1DataBarExpandedStacked { get; set; }
        public bool PDF417 { get; set; }
        public bool DataMatrix { get; set; }
        public bool DPMDataMatrix { get; set; }
        public bool QRCode { get; set; }
        public bool Aztec { get; set; }
        public bool MaxiCode { get; set; }
        public bool MICR { get; set; }
        public bool IntelligentMail { get; set; }
        public bool RoyalMail { get; set; }
        public bool RoyalMailKIX { get; set; }
        public bool AustralianPostCode { get; set; }
        public bool CodablockF { get; set; }
        public bool Code16K { get; set; }
        public bool PostNet { get; set; }
        public bool MicroPDF { get; set; }
        public bool Code93 { get; set; }
        public bool MSI { get; set; }
        public bool Pharmacode { get; set; }
        public bool Segment { get; set; }
        public bool Circle { get; set; }
        public bool Oval { get; set; }
        public bool Checkbox { get; set; }
        public bool Rectangle { get; set; }
        public bool HorizontalLine { get; set; }
        public bool VerticalLine { get; set; }
        public bool UnderlinedField { get; set; }
        public bool BorderedTable { get; set; }

        /// <summary>
        /// Clears the 2D and OMR groups and then sets the 28 grouped 1D flags, so the grouped
        /// result is 1D only; flags outside the groups, such as DPMDataMatrix or MSI, keep whatever
        /// value they had.
        /// </summary>
        public void SetAll1D()
        {
            All2D = AllOMRElements = false;
            All1D = true;
        }

        /// <summary>
        /// Covers 28 of the 1D flags, and the getter is true only when all 28 are set; clearing a
        /// single one, e.g. UPCE, makes it read false even though IsAny1DSelected still reports
        /// true.
        /// </summary>
        public bool All1D
        {
            get { return EAN8 && GTIN8 && EAN13 && GTIN13 && UPCE && UPCA && GTIN12 && Interleaved2of5 && ITF14 && GTIN14 && Code39 && PZN && UPU && Code128 && GS1 && Codabar && Trioptic && GS1DataBarOmnidirectional && GS1DataBarExpanded && GS1DataBarLimited && GS1DataBarStacked && GS1DataBarExpandedStacked && IntelligentMail && RoyalMail && RoyalMailKIX && AustralianPostCode && PostNet && Code93; }
            // Assigning false clears only these 28 flags, which is why Reset clears the remaining
            // 1D flags on its own.
            set
            {
                EAN8 = GTIN8 = EAN13 = GTIN13 = UPCE = UPCA = GTIN12 = Interleaved2of5 = ITF14 = GTIN14 = Code39 = PZN = UPU = Code128 = GS1 = Codabar = Trioptic = GS1DataBarOmnidirectional = GS1DataBarExpanded = GS1DataBarLimited = GS1DataBarStacked = GS1DataBarExpandedStacked = IntelligentMail = RoyalMail = RoyalMailKIX = AustralianPostCode = PostNet = Code93 = value;
            }
        }

        /// <summary>
        /// Leaves only the nine grouped 2D flags on; DPMDataMatrix is not in the group and keeps
        /// its previous value.
        /// </summary>
        public void SetAll2D()
        {
            All1D = AllOMRElements = false;
            All2D = true;
        }

        /// <summary>
        /// Nine flags; DPMDataMatrix is tested by IsAny2DSelected but is neither read nor written
        /// here.
        /// </summary>
        public bool All2D
        {
            get { return PDF417 && DataMatrix && QRCode && Aztec && MaxiCode && MICR && CodablockF && Code16K && MicroPDF; }
            set
            {
                PDF417 = DataMatrix = QRCode = Aztec = MaxiCode = MICR = CodablockF = Code16K = MicroPDF = value;
            }
        }

        /// <summary>
        /// Turns on all nine OMR and form element flags after clearing the grouped 1D and 2D flags.
        /// </summary>
        public void SetAllOMRElements()
        {
            All1D = All2D = false;
            AllOMRElements = true;
        }

        /// <summary>
        /// All nine OMR flags make up the group, so the getter is true only when every one of them
        /// is set.
        /// </summary>
        public bool AllOMRElements
        {
            get { return Segment && Circle && Oval && Checkbox && Rectangle && HorizontalLine && VerticalLine && UnderlinedField && BorderedTable; }
            set
            {
                Segment = Circle = Oval = Checkbox = Rectangle = HorizontalLine = VerticalLine = UnderlinedField = BorderedTable = value;
            }
        }

        /// <summary>
        /// Same effect as assigning All = true: the 28 grouped 1D and nine grouped 2D flags are set
        /// and the OMR group is cleared.
        /// </summary>
        public void SetAll()
        {
            All1D = All2D = true;
            AllOMRElements = false;
        }

        /// <summary>
        /// The getter ignores the OMR group, so All can read true while OMR flags are also set;
        /// after SetAll1D it reads false because All2D is then false.
        /// </summary>
        public bool All
        {
            get { return All1D && All2D; }
            // Assigning either true or false clears the OMR group, so All = false leaves nothing
            // from the three groups selected, and All = true never selects OMR elements.
            set
            {
                All1D = All2D = value;
                AllOMRElements = false;
            }
        }

        /// <summary>
        /// Unlike the All1D getter, this ORs over all 37 1D flags, including the nine outside the
        /// group, so a selector with only MSI set still counts as having a 1D type selected.
        /// </summary>
        public bool IsAny1DSelected()
        {
            if (EAN8 || GTIN8 || EAN13 || GTIN13 || UPCE || UPCA || GTIN12 || Interleaved2of5 || CircularI2of5 || ITF14 || GTIN14 || Code39 || Code39Extended || Code39Mod43 || Code39Mod43Extended || PZN || UPU || Code128 || EAN2 || EAN5 || GS1 || Codabar || Trioptic || PatchCode
                || GS1DataBarOmnidirectional || GS1DataBarExpanded || GS1DataBarLimited || GS1DataBarStacked || GS1DataBarExpandedStacked || IntelligentMail || RoyalMail || RoyalMailKIX || AustralianPostCode || PostNet || Code93 || MSI || Pharmacode)
                return true;
            return false;
        }

        /// <summary>
        /// ORs the nine grouped 2D flags plus DPMDataMatrix, so it can be true while All2D reads
        /// false.
        /// </summary>
        public bool IsAny2DSelected()
        {
            if (PDF417 || DataMatrix || DPMDataMatrix || QRCode || Aztec || MaxiCode || MICR || CodablockF || Code16K || MicroPDF)
                return true;
            return false;
        }

        /// <summary>
        /// True as soon as any one of the nine OMR flags is set.
        /// </summary>
        public bool IsAnyOMRElementsSelected()
        {
            if (Segment || Circle || Oval || Checkbox || Rectangle || HorizontalLine || VerticalLine || UnderlinedField || BorderedTable)
                return true;
            return false;
        }

        /// <summary>
        /// Returns false only when none of the 56 flags is set, which is the state right after
        /// construction or after Reset.
        /// </summary>
        public bool IsAnySelected()
        {
            if (IsAny1DSelected() || IsAny2DSelected())
                return true;
            if (IsAnyOMRElementsSelected())
                return true;
            return false;
        }


        /// <summary>
        /// The three group setters and the explicit line together cover all 56 flags, so afterwards
        /// IsAnySelected returns false and ToString returns NONE.
        /// </summary>
        public void Reset()
        {
            // The group setters do not reach the nine extra 1D flags or DPMDataMatrix, so these
            // are cleared explicitly here.
            All1D = All2D = AllOMRElements = false;
            Code39Mod43 = Code39Mod43Extended = Code39Extended = Pharmacode = CircularI2of5 = PatchCode = MSI = EAN2 = EAN5 = DPMDataMatrix = false;
        }

        /// <summary>
        /// Builds a comma-separated list of selected type names in a fixed order; for example,
        /// EAN13 and QRCode set gives "EAN13, QRCode".
        /// </summary>
        public override string ToString()
        {
            const string NONE = "NONE";
            var all = new List<string>();
            if (EAN8) all.Add("EAN8"); if (GTIN8) all.Add("GTIN8");
            if (EAN13) all.Add("EAN13"); if (GTIN13) all.Add("GTIN13");
            if (UPCE) all.Add("UPCE"); if (UPCA) all.Add("UPCA"); if (GTIN12) all.Add("GTIN12");
            if (Interleaved2of5) all.Add("Interleaved2of5");
            if (CircularI2of5) all.Add("CircularI2of5");
            if (ITF14) all.Add("ITF14");
            if (GTIN14) all.Add("GTIN14");
            if (Code39) all.Add("Code39");
            if (Code39Extended) all.Add("Code39Extended");
            if (Code39Mod43) all.Add("Code39Mod43");
            if (Code39Mod43Extended) all.Add("Code39Mod43Extended");
            if (PZN) all.Add("PZN");
            if (UPU) all.Add("UPU");
            if (Code128) all.Add("Code128");
            if (EAN2) all.Add("EAN2");
            if (EAN5) all.Add("EAN5");
            if (GS1) all.Add("GS1");
            if (Codabar) all.Add("Codabar");
            if (Trioptic) all.Add("Trioptic");
            if (PatchCode) all.Add("PatchCode");
            if (GS1DataBarOmnidirectional) all.Add("GS1DataBarOmnidirectional");
            if (GS1DataBarExpanded) all.Add("GS1DataBarExpanded");
            if (GS1DataBarLimited) all.Add("GS1DataBarLimited");
            if (GS1DataBarStacked) all.Add("GS1DataBarStacked");
            if (GS1DataBarExpandedStacked) all.Add("GS1DataBarExpandedStacked");
            if (PDF417) all.Add("PDF417");
            if (DataMatrix) all.Add("DataMatrix");
            if (DPMDataMatrix) all.Add("DPMDataMatrix");
            if (QRCode) all.Add("QRCode");
            if (Aztec) all.Add("Aztec");
            if (MaxiCode) all.Add("MaxiCode");
            if (MICR) all.Add("MICR");
            if (IntelligentMail) all.Add("IntelligentMail");
            if (RoyalMail) all.Add("RoyalMail");
            if (RoyalMailKIX) all.Add("RoyalMailKIX");
            if (AustralianPostCode) all.Add("AustralianPostCode");
            if (CodablockF) all.Add("CodablockF");
            if (Code16K) all.Add("Code16K");
            if (PostNet) all.Add("PostNet");
            if (MicroPDF) all.Add("MicroPDF");
            if (Code93) all.Add("Code93");
            if (MSI) all.Add("MSI");
            if (Pharmacode) all.Add("Pharmacode");
            if (Segment) all.Add("Segment");
            if (Circle) all.Add("Circle");
            if (Oval) all.Add("Oval");
            if (Checkbox) all.Add("Checkbox");
            if (Rectangle) all.Add("Rectangle");
            if (HorizontalLine) all.Add("HorizontalLine");
            if (VerticalLine) all.Add("VerticalLine");
            if (BorderedTable) all.Add("BorderedTable");

            // An empty selection yields the single word NONE rather than an empty string.
            if (all.Count == 0)
                all.Add(NONE);
            return string.Join(", ", all.ToArray());
        }

        /// <summary>
        /// Profile serialization.
        /// </summary>
        /// <param name="jsonObject">A JSON object to serialize to.</param>
        internal void SerializeForProfile(ref JsonObject jsonObject)
        {
            // Only flags that are true become entries, each written as the property name with the
            // value true. False flags and the group properties such as All1D add nothing, so a
            // fully cleared selector makes no Add calls here.
            if (EAN8) jsonObject.Add("EAN8", true);
            if (GTIN8) jsonObject.Add("GTIN8", true);
            if (EAN13) jsonObject.Add("EAN13", true);
            if (GTIN13) jsonObject.Add("GTIN13", true);
            if (UPCE) jsonObject.Add("UPCE", true);
            if (UPCA) jsonObject.Add("UPCA", true);
            if (GTIN12) jsonObject.Add("GTIN12", true);
            if (Interleaved2of5) jsonObject.Add("Interleaved2of5", true);
            if (CircularI2of5) jsonObject.Add("CircularI2of5", true);
            if (ITF14) jsonObject.Add("ITF14", true);
            if (GTIN14) jsonObject.Add("GTIN14", true);
            if (Code39) jsonObject.Add("Code39", true);
            if (Code39Extended) jsonObject.Add("Code39Extended", true);
            if (Code39Mod43) jsonObject.Add("Code39Mod43", true);
            if (Code39Mod43Extended) jsonObject.Add("Code39Mod43Extended", true);
            if (PZN) jsonObject.Add("PZN", true);
            if (UPU) jsonObject.Add("UPU", true);
            if (Code128) jsonObject.Add("Code128", true);
            if (EAN2) jsonObject.Add("EAN2", true);
            if (EAN5) jsonObject.Add("EAN5", true);
            if (GS1) jsonObject.Add("GS1", true);
            if (Codabar) jsonObject.Add("Codabar", true);
            if (Trioptic) jsonObject.Add("Trioptic", true);
            if (PatchCode) jsonObject.Add("PatchCode", true);
            if (GS1DataBarOmnidirectional) jsonObject.Add("GS1DataBarOmnidirectional", true);
            if (GS1DataBarExpanded) jsonObject.Add("GS1DataBarExpanded", true);
            if (GS1DataBarLimited) jsonObject.Add("GS1DataBarLimited", true);
            if (GS1DataBarStacked) jsonObject.Add("GS1DataBarStacked", true);
            if (GS1DataBarExpandedStacked) jsonObject.Add("GS1DataBarExpandedStacked", true);
            if (PDF417) jsonObject.Add("PDF417", true);
            if (DataMatrix) jsonObject.Add("DataMatrix", true);
            if (DPMDataMatrix) jsonObject.Add("DPMDataMatrix", true);
            if (QRCode) jsonObject.Add("QRCode", true);
            if (Aztec) jsonObject.Add("Aztec", true);
            if (MaxiCode) jsonObject.Add("MaxiCode", true);
            if (MICR) jsonObject.Add("MICR", true);
            if (IntelligentMail) jsonObject.Add("IntelligentMail", true);
            if (RoyalMail) jsonObject.Add("RoyalMail", true);
            if (RoyalMailKIX) jsonObject.Add("RoyalMailKIX", true);
            if (AustralianPostCode) jsonObject.Add("AustralianPostCode", true);
            if (CodablockF) jsonObject.Add("CodablockF", true);
            if (Code16K) jsonObject.Add("Code16K", true);
            if (PostNet) jsonObject.Add("PostNet", true);
            if (MicroPDF) jsonObject.Add("MicroPDF", true);
            if (Code93) jsonObject.Add("Code93", true);
            if (MSI) jsonObject.Add("MSI", true);
            if (Pharmacode) jsonObject.Add("Pharmacode", true);
            if (Segment) jsonObject.Add("Segment", true);
            if (Circle) jsonObject.Add("Circle", true);
            if (Oval) jsonObject.Add("Oval", true);
            if (Checkbox) jsonObject.Add("Checkbox", true);
            if (Rectangle) jsonObject.Add("Rectangle", true);
            if (HorizontalLine) jsonObject.Add("HorizontalLine", true);
            if (VerticalLine) jsonObject.Add("VerticalLine", true);
            if (UnderlinedField) jsonObject.Add("UnderlinedField", true);
            if (BorderedTable) jsonObject.Add("BorderedTable", true);
        }

        /// <summary>
        /// Parsing from string. This method is useful to parse a string that comes from a configuration file.
        /// </summary>
        /// <example>BarcodeTypeSelector.FromString("qrcode,code128")</example>
        /// <example>BarcodeTypeSelector.FromString("all1d,all2d")</example>
        public static BarcodeTypeSelector FromString(string s)
        {
            // Null or empty input returns this new selector with every flag false.
            var result = new BarcodeTypeSelector();
            if (string.IsNullOrEmpty(s))
                return result;
            // Commas and spaces both separate names and empty pieces are dropped, so "qrcode,
            // code128" and "qrcode,,code128" give the same two tokens.
            var bars = s.Split(new [] {',', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
            // The list includes the group properties All1D, All2D, AllOMRElements and All, so a
            // token like "all1d" runs that setter and turns on the whole 28-flag group.
            var properties = result.GetType().GetProperties();
            // Each token is handled on its own; repeating one sets the same property to true again
            // with no further effect.
            foreach (var bar in bars)
            {                
                foreach (var property in properties)
                {
                    // Matching ignores case, so "QRCODE" and "qrcode" both hit QRCode; a token
                    // that matches no property is skipped silently.
                    if (string.Equals(property.Name, bar, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Tokens only ever assign true and are applied left to right, so order
                        // matters with group setters: "segment,all" ends with Segment false
                        // because the All setter clears the OMR group, while "all,segment" keeps
                        // it.
                        property.SetValue(result, true, null);
                        break;
                    }
                }
            }
            return result;
        }
        
    }
}
