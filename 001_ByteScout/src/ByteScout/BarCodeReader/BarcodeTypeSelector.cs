/*
 * Holds one on/off flag per barcode symbology and per optical-mark (OMR) shape, and groups them
 * into 1D, 2D and OMR sets. The group properties are computed from the flags rather than stored:
 * their getters AND the member flags, and their setters write one value to each member. The
 * SetAll* methods and Reset build on those setters. ToString and FromString turn the flags into
 * comma-separated names and back, and SerializeForProfile writes the true flags into a JSON
 * object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Every flag starts false, so a new instance selects nothing until a Set* method, a group
	/// setter or FromString turns flags on.
	/// </summary>
	internal class BarcodeTypeSelector : SelectorBase
	{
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
		/// Leaves only the grouped 1D flags on. Ungrouped 1D flags such as MSI or EAN2 keep
		/// whatever value they had, because the All1D setter does not touch them.
		/// </summary>
		public void SetAll1D()
		{
			All1D = true;
			All2D = false;
			AllOMRElements = false;
		}

		/// <summary>
		/// Covers 28 of the 1D flags. CircularI2of5, Code39Extended, Code39Mod43,
		/// Code39Mod43Extended, EAN2, EAN5, PatchCode, MSI and Pharmacode are outside this group,
		/// but IsAny1DSelected still counts them.
		/// </summary>
		public bool All1D
		{
			get
			{
				// True only when all 28 grouped flags are true. If MSI alone is false, All1D still
				// reads true; if EAN8 alone is false, it reads false.
				return EAN8 && GTIN8 && EAN13 && GTIN13 && UPCE && UPCA && GTIN12 && Interleaved2of5 && ITF14 && GTIN14 && Code39 && PZN && UPU && Code128 && GS1 && Codabar && Trioptic && GS1DataBarOmnidirectional && GS1DataBarExpanded && GS1DataBarLimited && GS1DataBarStacked && GS1DataBarExpandedStacked && IntelligentMail && RoyalMail && RoyalMailKIX && AustralianPostCode && PostNet && Code93;
			}
			// Assigning false clears only the grouped flags. Reset clears the other 1D flags on
			// its own lines.
			set
			{
				EAN8 = value;
				GTIN8 = value;
				EAN13 = value;
				GTIN13 = value;
				UPCE = value;
				UPCA = value;
				GTIN12 = value;
				Interleaved2of5 = value;
				ITF14 = value;
				GTIN14 = value;
				Code39 = value;
				PZN = value;
				UPU = value;
				Code128 = value;
				GS1 = value;
				Codabar = value;
				Trioptic = value;
				GS1DataBarOmnidirectional = value;
				GS1DataBarExpanded = value;
				GS1DataBarLimited = value;
				GS1DataBarStacked = value;
				GS1DataBarExpandedStacked = value;
				IntelligentMail = value;
				RoyalMail = value;
				RoyalMailKIX = value;
				AustralianPostCode = value;
				PostNet = value;
				Code93 = value;
			}
		}

		/// <summary>
		/// Ungrouped 1D flags and DPMDataMatrix keep their current values after this call.
		/// </summary>
		public void SetAll2D()
		{
			All1D = false;
			All2D = true;
			AllOMRElements = false;
		}

		/// <summary>
		/// DPMDataMatrix is outside this group, so All2D can read true while DPMDataMatrix is
		/// false, and setting All2D never changes it.
		/// </summary>
		public bool All2D
		{
			get
			{
				return PDF417 && DataMatrix && QRCode && Aztec && MaxiCode && MICR && CodablockF && Code16K && MicroPDF;
			}
			set
			{
				PDF417 = value;
				DataMatrix = value;
				QRCode = value;
				Aztec = value;
				MaxiCode = value;
				MICR = value;
				CodablockF = value;
				Code16K = value;
				MicroPDF = value;
			}
		}

		/// <summary>
		/// Ungrouped 1D flags and DPMDataMatrix keep their current values after this call.
		/// </summary>
		public void SetAllOMRElements()
		{
			All1D = false;
			All2D = false;
			AllOMRElements = true;
		}

		/// <summary>
		/// Unlike the 1D and 2D groups, this group covers all nine OMR flags.
		/// </summary>
		public bool AllOMRElements
		{
			get
			{
				return Segment && Circle && Oval && Checkbox && Rectangle && HorizontalLine && VerticalLine && UnderlinedField && BorderedTable;
			}
			set
			{
				Segment = value;
				Circle = value;
				Oval = value;
				Checkbox = value;
				Rectangle = value;
				HorizontalLine = value;
				VerticalLine = value;
				UnderlinedField = value;
				BorderedTable = value;
			}
		}

		/// <summary>
		/// Turns on both barcode groups and turns off the OMR shapes. The ungrouped 1D flags and
		/// DPMDataMatrix stay as they were.
		/// </summary>
		public void SetAll()
		{
			All1D = true;
			All2D = true;
			AllOMRElements = false;
		}

		/// <summary>
		/// Spans only the 1D and 2D groups.
		/// </summary>
		public bool All
		{
			get
			{
				// OMR flags have no effect here: All can read true whether AllOMRElements is true
				// or false.
				return All1D && All2D;
			}
			set
			{
				// Writing either true or false to All clears the OMR flags, so `All = true` gives
				// the same result as SetAll().
				All1D = value;
				All2D = value;
				AllOMRElements = false;
			}
		}

		/// <summary>
		/// Unlike the All1D getter, this check includes the nine ungrouped 1D flags. With only
		/// CircularI2of5 set, this returns true while All1D is false.
		/// </summary>
		public bool IsAny1DSelected()
		{
			return EAN8 || GTIN8 || EAN13 || GTIN13 || UPCE || UPCA || GTIN12 || Interleaved2of5 || CircularI2of5 || ITF14 || GTIN14 || Code39 || Code39Extended || Code39Mod43 || Code39Mod43Extended || PZN || UPU || Code128 || EAN2 || EAN5 || GS1 || Codabar || Trioptic || PatchCode || GS1DataBarOmnidirectional || GS1DataBarExpanded || GS1DataBarLimited || GS1DataBarStacked || GS1DataBarExpandedStacked || IntelligentMail || RoyalMail || RoyalMailKIX || AustralianPostCode || PostNet || Code93 || MSI || Pharmacode;
		}

		/// <summary>
		/// Includes DPMDataMatrix, which the All2D getter leaves out.
		/// </summary>
		public bool IsAny2DSelected()
		{
			return PDF417 || DataMatrix || DPMDataMatrix || QRCode || Aztec || MaxiCode || MICR || CodablockF || Code16K || MicroPDF;
		}

		public bool IsAnyOMRElementsSelected()
		{
			return Segment || Circle || Oval || Checkbox || Rectangle || HorizontalLine || VerticalLine || UnderlinedField || BorderedTable;
		}

		/// <summary>
		/// True if at least one flag is on in any of the three categories, counting ungrouped flags
		/// too.
		/// </summary>
		public bool IsAnySelected()
		{
			return IsAny1DSelected() || IsAny2DSelected() || IsAnyOMRElementsSelected();
		}

		/// <summary>
		/// The group setters alone would leave the ungrouped flags untouched, so those flags are
		/// cleared here one by one. After Reset, every flag in this class is false.
		/// </summary>
		public void Reset()
		{
			All1D = false;
			All2D = false;
			// These lines cover the nine 1D flags outside All1D, then DPMDataMatrix, which is
			// outside All2D.
			CircularI2of5 = false;
			Code39Extended = false;
			Code39Mod43 = false;
			Code39Mod43Extended = false;
			EAN2 = false;
			EAN5 = false;
			PatchCode = false;
			MSI = false;
			Pharmacode = false;
			DPMDataMatrix = false;
			AllOMRElements = false;
		}

		/// <summary>
		/// Builds a list of the names of the true flags in a fixed order and joins them with ", ".
		/// For example, EAN8 and QRCode give "EAN8, QRCode".
		/// </summary>
		public override string ToString()
		{
			// The names added here match the property names exactly, which lets FromString read
			// this output back.
			List<string> list = new List<string>();
			if (EAN8)
			{
				list.Add("EAN8");
			}
			if (GTIN8)
			{
				list.Add("GTIN8");
			}
			if (EAN13)
			{
				list.Add("EAN13");
			}
			if (GTIN13)
			{
				list.Add("GTIN13");
			}
			if (UPCE)
			{
				list.Add("UPCE");
			}
			if (UPCA)
			{
				list.Add("UPCA");
			}
			if (GTIN12)
			{
				list.Add("GTIN12");
			}
			if (Interleaved2of5)
			{
				list.Add("Interleaved2of5");
			}
			if (CircularI2of5)
			{
				list.Add("CircularI2of5");
			}
			if (ITF14)
			{
				list.Add("ITF14");
			}
			if (GTIN14)
			{
				list.Add("GTIN14");
			}
			if (Code39)
			{
				list.Add("Code39");
			}
			if (Code39Extended)
			{
				list.Add("Code39Extended");
			}
			if (Code39Mod43)
			{
				list.Add("Code39Mod43");
			}
			if (Code39Mod43Extended)
			{
				list.Add("Code39Mod43Extended");
			}
			if (PZN)
			{
				list.Add("PZN");
			}
			if (UPU)
			{
				list.Add("UPU");
			}
			if (Code128)
			{
				list.Add("Code128");
			}
			if (EAN2)
			{
				list.Add("EAN2");
			}
			if (EAN5)
			{
				list.Add("EAN5");
			}
			if (GS1)
			{
				list.Add("GS1");
			}
			if (Codabar)
			{
				list.Add("Codabar");
			}
			if (Trioptic)
			{
				list.Add("Trioptic");
			}
			if (PatchCode)
			{
				list.Add("PatchCode");
			}
			if (GS1DataBarOmnidirectional)
			{
				list.Add("GS1DataBarOmnidirectional");
			}
			if (GS1DataBarExpanded)
			{
				list.Add("GS1DataBarExpanded");
			}
			if (GS1DataBarLimited)
			{
				list.Add("GS1DataBarLimited");
			}
			if (GS1DataBarStacked)
			{
				list.Add("GS1DataBarStacked");
			}
			if (GS1DataBarExpandedStacked)
			{
				list.Add("GS1DataBarExpandedStacked");
			}
			if (PDF417)
			{
				list.Add("PDF417");
			}
			if (DataMatrix)
			{
				list.Add("DataMatrix");
			}
			if (DPMDataMatrix)
			{
				list.Add("DPMDataMatrix");
			}
			if (QRCode)
			{
				list.Add("QRCode");
			}
			if (Aztec)
			{
				list.Add("Aztec");
			}
			if (MaxiCode)
			{
				list.Add("MaxiCode");
			}
			if (MICR)
			{
				list.Add("MICR");
			}
			if (IntelligentMail)
			{
				list.Add("IntelligentMail");
			}
			if (RoyalMail)
			{
				list.Add("RoyalMail");
			}
			if (RoyalMailKIX)
			{
				list.Add("RoyalMailKIX");
			}
			if (AustralianPostCode)
			{
				list.Add("AustralianPostCode");
			}
			if (CodablockF)
			{
				list.Add("CodablockF");
			}
			if (Code16K)
			{
				list.Add("Code16K");
			}
			if (PostNet)
			{
				list.Add("PostNet");
			}
			if (MicroPDF)
			{
				list.Add("MicroPDF");
			}
			if (Code93)
			{
				list.Add("Code93");
			}
			if (MSI)
			{
				list.Add("MSI");
			}
			if (Pharmacode)
			{
				list.Add("Pharmacode");
			}
			if (Segment)
			{
				list.Add("Segment");
			}
			if (Circle)
			{
				list.Add("Circle");
			}
			if (Oval)
			{
				list.Add("Oval");
			}
			if (Checkbox)
			{
				list.Add("Checkbox");
			}
			if (Rectangle)
			{
				list.Add("Rectangle");
			}
			if (HorizontalLine)
			{
				list.Add("HorizontalLine");
			}
			if (VerticalLine)
			{
				list.Add("VerticalLine");
			}
			if (BorderedTable)
			{
				list.Add("BorderedTable");
			}
			// An empty selection is written as "None" rather than an empty string. FromString
			// finds no property declared in this class with that name, so "None" parses back to an
			// empty selector.
			if (list.Count == 0)
			{
				list.Add("None");
			}
			return string.Join(", ", list.ToArray());
		}

		/// <summary>
		/// Writes one property with the value true for each flag that is on, and writes nothing for
		/// false flags. A reader must therefore treat a missing key as false.
		/// </summary>
		internal void SerializeForProfile(ref Newtonsoft.Json.Linq.JObject jsonObject)
		{
			// JObject.Add throws if the property name is already present, so jsonObject must not
			// already contain any of these flag names.
			if (EAN8)
			{
				jsonObject.Add("EAN8", true);
			}
			if (GTIN8)
			{
				jsonObject.Add("GTIN8", true);
			}
			if (EAN13)
			{
				jsonObject.Add("EAN13", true);
			}
			if (GTIN13)
			{
				jsonObject.Add("GTIN13", true);
			}
			if (UPCE)
			{
				jsonObject.Add("UPCE", true);
			}
			if (UPCA)
			{
				jsonObject.Add("UPCA", true);
			}
			if (GTIN12)
			{
				jsonObject.Add("GTIN12", true);
			}
			if (Interleaved2of5)
			{
				jsonObject.Add("Interleaved2of5", true);
			}
			if (CircularI2of5)
			{
				jsonObject.Add("CircularI2of5", true);
			}
			if (ITF14)
			{
				jsonObject.Add("ITF14", true);
			}
			if (GTIN14)
			{
				jsonObject.Add("GTIN14", true);
			}
			if (Code39)
			{
				jsonObject.Add("Code39", true);
			}
			if (Code39Extended)
			{
				jsonObject.Add("Code39Extended", true);
			}
			if (Code39Mod43)
			{
				jsonObject.Add("Code39Mod43", true);
			}
			if (Code39Mod43Extended)
			{
				jsonObject.Add("Code39Mod43Extended", true);
			}
			if (PZN)
			{
				jsonObject.Add("PZN", true);
			}
			if (UPU)
			{
				jsonObject.Add("UPU", true);
			}
			if (Code128)
			{
				jsonObject.Add("Code128", true);
			}
			if (EAN2)
			{
				jsonObject.Add("EAN2", true);
			}
			if (EAN5)
			{
				jsonObject.Add("EAN5", true);
			}
			if (GS1)
			{
				jsonObject.Add("GS1", true);
			}
			if (Codabar)
			{
				jsonObject.Add("Codabar", true);
			}
			if (Trioptic)
			{
				jsonObject.Add("Trioptic", true);
			}
			if (PatchCode)
			{
				jsonObject.Add("PatchCode", true);
			}
			if (GS1DataBarOmnidirectional)
			{
				jsonObject.Add("GS1DataBarOmnidirectional", true);
			}
			if (GS1DataBarExpanded)
			{
				jsonObject.Add("GS1DataBarExpanded", true);
			}
			if (GS1DataBarLimited)
			{
				jsonObject.Add("GS1DataBarLimited", true);
			}
			if (GS1DataBarStacked)
			{
				jsonObject.Add("GS1DataBarStacked", true);
			}
			if (GS1DataBarExpandedStacked)
			{
				jsonObject.Add("GS1DataBarExpandedStacked", true);
			}
			if (PDF417)
			{
				jsonObject.Add("PDF417", true);
			}
			if (DataMatrix)
			{
				jsonObject.Add("DataMatrix", true);
			}
			if (DPMDataMatrix)
			{
				jsonObject.Add("DPMDataMatrix", true);
			}
			if (QRCode)
			{
				jsonObject.Add("QRCode", true);
			}
			if (Aztec)
			{
				jsonObject.Add("Aztec", true);
			}
			if (MaxiCode)
			{
				jsonObject.Add("MaxiCode", true);
			}
			if (MICR)
			{
				jsonObject.Add("MICR", true);
			}
			if (IntelligentMail)
			{
				jsonObject.Add("IntelligentMail", true);
			}
			if (RoyalMail)
			{
				jsonObject.Add("RoyalMail", true);
			}
			if (RoyalMailKIX)
			{
				jsonObject.Add("RoyalMailKIX", true);
			}
			if (AustralianPostCode)
			{
				jsonObject.Add("AustralianPostCode", true);
			}
			if (CodablockF)
			{
				jsonObject.Add("CodablockF", true);
			}
			if (Code16K)
			{
				jsonObject.Add("Code16K", true);
			}
			if (PostNet)
			{
				jsonObject.Add("PostNet", true);
			}
			if (MicroPDF)
			{
				jsonObject.Add("MicroPDF", true);
			}
			if (Code93)
			{
				jsonObject.Add("Code93", true);
			}
			if (MSI)
			{
				jsonObject.Add("MSI", true);
			}
			if (Pharmacode)
			{
				jsonObject.Add("Pharmacode", true);
			}
			if (Segment)
			{
				jsonObject.Add("Segment", true);
			}
			if (Circle)
			{
				jsonObject.Add("Circle", true);
			}
			if (Oval)
			{
				jsonObject.Add("Oval", true);
			}
			if (Checkbox)
			{
				jsonObject.Add("Checkbox", true);
			}
			if (Rectangle)
			{
				jsonObject.Add("Rectangle", true);
			}
			if (HorizontalLine)
			{
				jsonObject.Add("HorizontalLine", true);
			}
			if (VerticalLine)
			{
				jsonObject.Add("VerticalLine", true);
			}
			if (UnderlinedField)
			{
				jsonObject.Add("UnderlinedField", true);
			}
			if (BorderedTable)
			{
				jsonObject.Add("BorderedTable", true);
			}
		}

		/// <summary>
		/// Parses a list of names such as "qrcode, EAN8" into a selector. Matching ignores case,
		/// and names that match no property are skipped without an error.
		/// </summary>
		public static BarcodeTypeSelector FromString(string s)
		{
			BarcodeTypeSelector barcodeTypeSelector = new BarcodeTypeSelector();
			// A null or empty string returns a selector with every flag false.
			if (string.IsNullOrEmpty(s))
			{
				return barcodeTypeSelector;
			}
			// Splitting on both commas and spaces means "EAN8,QRCode", "EAN8 QRCode" and
			// ToString's "EAN8, QRCode" all give the same two tokens.
			string[] array = s.Split(new char[]
			{
				',',
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			// GetProperties returns only public properties, so group properties such as All1D,
			// All2D, AllOMRElements and All also match. The token "all2d" turns on the whole 2D
			// group through its setter.
			PropertyInfo[] properties = typeof(BarcodeTypeSelector).GetProperties();
			foreach (string name in array)
			{
				PropertyInfo[] array3 = properties;
				int j = 0;
				while (j < array3.Length)
				{
					PropertyInfo propertyInfo = array3[j];
					// The comparison ignores case, so "qrcode" sets QRCode. The loop stops at the
					// first match, so each token sets at most one property.
					if (string.Equals(propertyInfo.Name, name, StringComparison.InvariantCultureIgnoreCase))
					{
						// Tokens can only turn flags on, never off. Repeating a name has no
						// further effect, because it sets the same flag to true again.
						propertyInfo.SetValue(barcodeTypeSelector, true, null);
						break;
					}
					j++;
				}
			}
			// Trace for "ean8,QRCode": the tokens "ean8" and "QRCode" match EAN8 and QRCode, so
			// only those two flags are true.
			return barcodeTypeSelector;
		}
	}
}
