/*
 * Lets callers build PDF-related objects through method calls instead of constructors. Each Create
 * method hands its arguments unchanged to one constructor or static builder and returns the new
 * object, except two that first turn loosely typed object arrays into floats or points. The class
 * also exposes a long series of read-only integer properties, each returning a fixed literal, and
 * four getters that read fields of System.Drawing PointF and SizeF values. The only state is the
 * document given to the constructor; no factory method reads it, so the methods can be called in
 * any order.
 */
using System;
using System.IO;
using System.Drawing;

internal class PdfObjectFactory {
	/// <summary>
	/// Set once in the constructor and readonly afterwards, so Context always returns the same
	/// document for the life of this factory.
	/// </summary>
	private readonly PdfDocument2 context;

	/// <summary>
	/// Returns the stored document reference itself; callers get the same instance the factory was
	/// built with, not a copy.
	/// </summary>
	internal PdfDocument2 Context {
		get {
			return context;
		}
	}

	/// <summary>
	/// Every Constant property returns a literal and reads no state. They come in runs that restart
	/// at 0 or 1, so the same number appears under many names, and changing one leaves all its
	/// duplicates as they were.
	/// </summary>
	public int ConstantZeroA {
		get {
			return 0;
		}
	}

	public int ConstantOneA {
		get {
			return 1;
		}
	}

	public int ConstantTwoA {
		get {
			return 2;
		}
	}

	public int ConstantThreeA {
		get {
			return 3;
		}
	}

	public int ConstantFourA {
		get {
			return 4;
		}
	}

	public int ConstantFiveA {
		get {
			return 5;
		}
	}

	public int ConstantSixA {
		get {
			return 6;
		}
	}

	public int ConstantSevenA {
		get {
			return 7;
		}
	}

	public int ConstantEightA {
		get {
			return 8;
		}
	}

	public int ConstantNineA {
		get {
			return 9;
		}
	}

	public int ConstantTenA {
		get {
			return 10;
		}
	}

	public int ConstantElevenA {
		get {
			return 11;
		}
	}

	public int ConstantTwelveA {
		get {
			return 12;
		}
	}

	public int ConstantThirteenA {
		get {
			return 13;
		}
	}

	/// <summary>
	/// This run starts at 1, not 0, and repeats the values 1 to 13 that the A run already gives.
	/// </summary>
	public int ConstantOneB {
		get {
			return 1;
		}
	}

	public int ConstantTwoB {
		get {
			return 2;
		}
	}

	public int ConstantThreeB {
		get {
			return 3;
		}
	}

	public int ConstantFourB {
		get {
			return 4;
		}
	}

	public int ConstantFiveB {
		get {
			return 5;
		}
	}

	public int ConstantSixB {
		get {
			return 6;
		}
	}

	public int ConstantSevenB {
		get {
			return 7;
		}
	}

	public int ConstantEightB {
		get {
			return 8;
		}
	}

	public int ConstantNineB {
		get {
			return 9;
		}
	}

	public int ConstantTenB {
		get {
			return 10;
		}
	}

	public int ConstantElevenB {
		get {
			return 11;
		}
	}

	public int ConstantTwelveB {
		get {
			return 12;
		}
	}

	public int ConstantThirteenB {
		get {
			return 13;
		}
	}

	/// <summary>
	/// These carry the A run on past 13, from 14 to 19, after the whole B run has been declared.
	/// </summary>
	public int ConstantFourteenA {
		get {
			return 14;
		}
	}

	public int ConstantFifteenA {
		get {
			return 15;
		}
	}

	public int ConstantSixteenA {
		get {
			return 16;
		}
	}

	public int ConstantSeventeenA {
		get {
			return 17;
		}
	}

	public int ConstantEighteenA {
		get {
			return 18;
		}
	}

	public int ConstantNineteenA {
		get {
			return 19;
		}
	}

	/// <summary>
	/// From here on most runs are short pairs or small counts starting at 0. The letter suffix only
	/// tells duplicates apart; it does not reliably mark which run a property belongs to.
	/// </summary>
	public int ConstantZeroC {
		get {
			return 0;
		}
	}

	public int ConstantOneC {
		get {
			return 1;
		}
	}

	public int ConstantZeroD {
		get {
			return 0;
		}
	}

	public int ConstantOneD {
		get {
			return 1;
		}
	}

	/// <summary>
	/// ConstantTwoC and ConstantThreeC continue the run begun by ConstantZeroD and ConstantOneD,
	/// even though their suffix differs.
	/// </summary>
	public int ConstantTwoC {
		get {
			return 2;
		}
	}

	public int ConstantThreeC {
		get {
			return 3;
		}
	}

	public int ConstantZeroE {
		get {
			return 0;
		}
	}

	public int ConstantOneE {
		get {
			return 1;
		}
	}

	public int ConstantZeroF {
		get {
			return 0;
		}
	}

	public int ConstantOneF {
		get {
			return 1;
		}
	}

	public int ConstantTwoD {
		get {
			return 2;
		}
	}

	public int ConstantThreeD {
		get {
			return 3;
		}
	}

	public int ConstantZeroG {
		get {
			return 0;
		}
	}

	public int ConstantOneG {
		get {
			return 1;
		}
	}

	public int ConstantTwoE {
		get {
			return 2;
		}
	}

	public int ConstantThreeE {
		get {
			return 3;
		}
	}

	public int ConstantFourC {
		get {
			return 4;
		}
	}

	public int ConstantFiveC {
		get {
			return 5;
		}
	}

	public int ConstantZeroH {
		get {
			return 0;
		}
	}

	public int ConstantOneH {
		get {
			return 1;
		}
	}

	public int ConstantTwoF {
		get {
			return 2;
		}
	}

	public int ConstantThreeF {
		get {
			return 3;
		}
	}

	public int ConstantFourD {
		get {
			return 4;
		}
	}

	public int ConstantZeroI {
		get {
			return 0;
		}
	}

	public int ConstantOneI {
		get {
			return 1;
		}
	}

	public int ConstantZeroJ {
		get {
			return 0;
		}
	}

	public int ConstantOneJ {
		get {
			return 1;
		}
	}

	/// <summary>
	/// ConstantZeroJ and ConstantOneJ begin a run that continues with the G through C suffixed
	/// properties up to 9.
	/// </summary>
	public int ConstantTwoG {
		get {
			return 2;
		}
	}

	public int ConstantThreeG {
		get {
			return 3;
		}
	}

	public int ConstantFourE {
		get {
			return 4;
		}
	}

	public int ConstantFiveD {
		get {
			return 5;
		}
	}

	public int ConstantSixC {
		get {
			return 6;
		}
	}

	public int ConstantSevenC {
		get {
			return 7;
		}
	}

	public int ConstantEightC {
		get {
			return 8;
		}
	}

	public int ConstantNineC {
		get {
			return 9;
		}
	}

	/// <summary>
	/// A longer run, 0 through 14, with suffixes K down to B.
	/// </summary>
	public int ConstantZeroK {
		get {
			return 0;
		}
	}

	public int ConstantOneK {
		get {
			return 1;
		}
	}

	public int ConstantTwoH {
		get {
			return 2;
		}
	}

	public int ConstantThreeH {
		get {
			return 3;
		}
	}

	public int ConstantFourF {
		get {
			return 4;
		}
	}

	public int ConstantFiveE {
		get {
			return 5;
		}
	}

	public int ConstantSixD {
		get {
			return 6;
		}
	}

	public int ConstantSevenD {
		get {
			return 7;
		}
	}

	public int ConstantEightD {
		get {
			return 8;
		}
	}

	public int ConstantNineD {
		get {
			return 9;
		}
	}

	public int ConstantTenC {
		get {
			return 10;
		}
	}

	public int ConstantElevenC {
		get {
			return 11;
		}
	}

	public int ConstantTwelveC {
		get {
			return 12;
		}
	}

	public int ConstantThirteenC {
		get {
			return 13;
		}
	}

	public int ConstantFourteenB {
		get {
			return 14;
		}
	}

	/// <summary>
	/// The longest run after the first: 0 through 15.
	/// </summary>
	public int ConstantZeroL {
		get {
			return 0;
		}
	}

	public int ConstantOneL {
		get {
			return 1;
		}
	}

	public int ConstantTwoI {
		get {
			return 2;
		}
	}

	public int ConstantThreeI {
		get {
			return 3;
		}
	}

	public int ConstantFourG {
		get {
			return 4;
		}
	}

	public int ConstantFiveF {
		get {
			return 5;
		}
	}

	public int ConstantSixE {
		get {
			return 6;
		}
	}

	public int ConstantSevenE {
		get {
			return 7;
		}
	}

	public int ConstantEightE {
		get {
			return 8;
		}
	}

	public int ConstantNineE {
		get {
			return 9;
		}
	}

	public int ConstantTenD {
		get {
			return 10;
		}
	}

	public int ConstantElevenD {
		get {
			return 11;
		}
	}

	public int ConstantTwelveD {
		get {
			return 12;
		}
	}

	public int ConstantThirteenD {
		get {
			return 13;
		}
	}

	public int ConstantFourteenC {
		get {
			return 14;
		}
	}

	public int ConstantFifteenB {
		get {
			return 15;
		}
	}

	public int ConstantZeroM {
		get {
			return 0;
		}
	}

	public int ConstantOneM {
		get {
			return 1;
		}
	}

	public int ConstantTwoJ {
		get {
			return 2;
		}
	}

	public int ConstantThreeJ {
		get {
			return 3;
		}
	}

	public int ConstantFourH {
		get {
			return 4;
		}
	}

	public int ConstantZeroN {
		get {
			return 0;
		}
	}

	public int ConstantOneN {
		get {
			return 1;
		}
	}

	public int ConstantTwoK {
		get {
			return 2;
		}
	}

	public int ConstantZeroO {
		get {
			return 0;
		}
	}

	public int ConstantOneO {
		get {
			return 1;
		}
	}

	public int ConstantTwoL {
		get {
			return 2;
		}
	}

	public int ConstantThreeK {
		get {
			return 3;
		}
	}

	public int ConstantZeroP {
		get {
			return 0;
		}
	}

	public int ConstantOneP {
		get {
			return 1;
		}
	}

	public int ConstantTwoM {
		get {
			return 2;
		}
	}

	public int ConstantZeroQ {
		get {
			return 0;
		}
	}

	public int ConstantOneQ {
		get {
			return 1;
		}
	}

	public int ConstantTwoN {
		get {
			return 2;
		}
	}

	public int ConstantThreeL {
		get {
			return 3;
		}
	}

	public int ConstantFourI {
		get {
			return 4;
		}
	}

	public int ConstantFiveG {
		get {
			return 5;
		}
	}

	public int ConstantZeroR {
		get {
			return 0;
		}
	}

	public int ConstantOneR {
		get {
			return 1;
		}
	}

	public int ConstantTwoO {
		get {
			return 2;
		}
	}

	public int ConstantThreeM {
		get {
			return 3;
		}
	}

	public int ConstantFourJ {
		get {
			return 4;
		}
	}

	public int ConstantZeroS {
		get {
			return 0;
		}
	}

	public int ConstantOneS {
		get {
			return 1;
		}
	}

	public int ConstantZeroT {
		get {
			return 0;
		}
	}

	public int ConstantOneT {
		get {
			return 1;
		}
	}

	/// <summary>
	/// Like the B run, this run has no 0 member and starts at 1.
	/// </summary>
	public int ConstantOneU {
		get {
			return 1;
		}
	}

	public int ConstantTwoP {
		get {
			return 2;
		}
	}

	public int ConstantThreeN {
		get {
			return 3;
		}
	}

	public int ConstantZeroV {
		get {
			return 0;
		}
	}

	public int ConstantOneV {
		get {
			return 1;
		}
	}

	public int ConstantZeroW {
		get {
			return 0;
		}
	}

	public int ConstantOneW {
		get {
			return 1;
		}
	}

	public int ConstantTwoQ {
		get {
			return 2;
		}
	}

	public int ConstantZeroX {
		get {
			return 0;
		}
	}

	public int ConstantOneX {
		get {
			return 1;
		}
	}

	public int ConstantTwoR {
		get {
			return 2;
		}
	}

	public int ConstantThreeO {
		get {
			return 3;
		}
	}

	public int ConstantZeroY {
		get {
			return 0;
		}
	}

	public int ConstantOneY {
		get {
			return 1;
		}
	}

	public int ConstantZeroZ {
		get {
			return 0;
		}
	}

	public int ConstantOneZ {
		get {
			return 1;
		}
	}

	public int ConstantTwoS {
		get {
			return 2;
		}
	}

	public int ConstantZeroAa {
		get {
			return 0;
		}
	}

	public int ConstantOneAa {
		get {
			return 1;
		}
	}

	public int ConstantTwoT {
		get {
			return 2;
		}
	}

	/// <summary>
	/// Run of 0 through 7.
	/// </summary>
	public int ConstantZeroAb {
		get {
			return 0;
		}
	}

	public int ConstantOneAb {
		get {
			return 1;
		}
	}

	public int ConstantTwoU {
		get {
			return 2;
		}
	}

	public int ConstantThreeP {
		get {
			return 3;
		}
	}

	public int ConstantFourK {
		get {
			return 4;
		}
	}

	public int ConstantFiveH {
		get {
			return 5;
		}
	}

	public int ConstantSixF {
		get {
			return 6;
		}
	}

	public int ConstantSevenF {
		get {
			return 7;
		}
	}

	public int ConstantZeroAc {
		get {
			return 0;
		}
	}

	public int ConstantOneAc {
		get {
			return 1;
		}
	}

	public int ConstantZeroAd {
		get {
			return 0;
		}
	}

	public int ConstantOneAd {
		get {
			return 1;
		}
	}

	public int ConstantTwoV {
		get {
			return 2;
		}
	}

	public int ConstantThreeQ {
		get {
			return 3;
		}
	}

	public int ConstantZeroAe {
		get {
			return 0;
		}
	}

	public int ConstantOneAe {
		get {
			return 1;
		}
	}

	public int ConstantTwoW {
		get {
			return 2;
		}
	}

	public int ConstantThreeR {
		get {
			return 3;
		}
	}

	public int ConstantFourL {
		get {
			return 4;
		}
	}

	public int ConstantFiveI {
		get {
			return 5;
		}
	}

	/// <summary>
	/// Another run with no 0 member, going 1 through 4.
	/// </summary>
	public int ConstantOneAf {
		get {
			return 1;
		}
	}

	public int ConstantTwoX {
		get {
			return 2;
		}
	}

	public int ConstantThreeS {
		get {
			return 3;
		}
	}

	public int ConstantFourM {
		get {
			return 4;
		}
	}

	public int ConstantZeroAg {
		get {
			return 0;
		}
	}

	public int ConstantOneAg {
		get {
			return 1;
		}
	}

	/// <summary>
	/// This run goes 0 to 6, then continues at ConstantEightF with 8 through 14; no property in it
	/// returns 7.
	/// </summary>
	public int ConstantZeroAh {
		get {
			return 0;
		}
	}

	public int ConstantOneAh {
		get {
			return 1;
		}
	}

	public int ConstantTwoY {
		get {
			return 2;
		}
	}

	public int ConstantThreeT {
		get {
			return 3;
		}
	}

	public int ConstantFourN {
		get {
			return 4;
		}
	}

	public int ConstantFiveJ {
		get {
			return 5;
		}
	}

	public int ConstantSixG {
		get {
			return 6;
		}
	}

	public int ConstantEightF {
		get {
			return 8;
		}
	}

	public int ConstantNineF {
		get {
			return 9;
		}
	}

	public int ConstantTenE {
		get {
			return 10;
		}
	}

	public int ConstantElevenE {
		get {
			return 11;
		}
	}

	public int ConstantTwelveE {
		get {
			return 12;
		}
	}

	public int ConstantThirteenE {
		get {
			return 13;
		}
	}

	public int ConstantFourteenD {
		get {
			return 14;
		}
	}

	/// <summary>
	/// Last run, 0 through 8, ending the constant block before the constructor.
	/// </summary>
	public int ConstantZeroAi {
		get {
			return 0;
		}
	}

	public int ConstantOneAi {
		get {
			return 1;
		}
	}

	public int ConstantTwoZ {
		get {
			return 2;
		}
	}

	public int ConstantThreeU {
		get {
			return 3;
		}
	}

	public int ConstantFourO {
		get {
			return 4;
		}
	}

	public int ConstantFiveK {
		get {
			return 5;
		}
	}

	public int ConstantSixH {
		get {
			return 6;
		}
	}

	public int ConstantSevenG {
		get {
			return 7;
		}
	}

	public int ConstantEightG {
		get {
			return 8;
		}
	}

	/// <summary>
	/// The constructor is internal, so only code in the same assembly can create a factory. The
	/// document is stored as given, with no null check.
	/// </summary>
	internal PdfObjectFactory(PdfDocument2 document) {
		context = document;
	}

	/// <summary>
	/// CreatePoint and its two siblings all return Annotation, built from a page size, a page size
	/// with a scale mode, or raw coordinates.
	/// </summary>
	public Annotation CreatePoint(PageSize pageSize) {
		return new Annotation(pageSize);
	}

	public Annotation CreatePointWithOffset(PageSize pageSize, ScaleMode scaleMode) {
		return new Annotation(pageSize, scaleMode);
	}

	public Annotation CreatePointXY(float x, float y) {
		return new Annotation(x, y);
	}

	/// <summary>
	/// The font methods pass name, size and any style flags to PdfFont2 in the same order they
	/// arrive.
	/// </summary>
	public PdfFont2 CreateFontByName(string name, float size) {
		return new PdfFont2(name, size);
	}

	public PdfFont2 CreateFontWithStyle(string name, float size, bool bold, bool italic, bool underline, bool strikeout) {
		return new PdfFont2(name, size, bold, italic, underline, strikeout);
	}

	/// <summary>
	/// Casting an int to an enum does not check that the value is a defined member, so any int
	/// reaches the PdfFont2 constructor unchanged.
	/// </summary>
	public PdfFont2 CreateFontByStandardId(int standardFont, float size) {
		return new PdfFont2((Bytescout.PDF.StandardFonts)standardFont, size);
	}

	public PdfFont2 CreateFontByStandardIdStyled(int standardFont, float size, bool underline, bool strikeout) {
		return new PdfFont2((Bytescout.PDF.StandardFonts)standardFont, size, underline, strikeout);
	}

	/// <summary>
	/// Unlike the methods above, these two call static builders on PdfFont2 rather than a
	/// constructor.
	/// </summary>
	public PdfFont2 CreateFontFromBuilderB(string name, float size) {
		return PdfFont2.CreateFromNameDefault(name, size);
	}

	public PdfFont2 CreateFontFromBuilderA(string name, float size, bool bold, bool italic) {
		return PdfFont2.CreateFromName(name, size, bold, italic);
	}

	public PathShape2 CreateTextPlacement(ColorModel color, float width) {
		return new PathShape2(color, width);
	}

	public SolidFillShape CreateTextRun(ColorModel color) {
		return new SolidFillShape(color);
	}

	/// <summary>
	/// Byte parameters limit each channel to 0 through 255 at compile time; out-of-range ints must
	/// be cast by the caller before they get here.
	/// </summary>
	public RgbColor CreateRgbColor(byte red, byte green, byte blue) {
		return new RgbColor(red, green, blue);
	}

	public ArgbColor CreateRgbaColor(byte alpha, byte red, byte green, byte blue) {
		return new ArgbColor(alpha, red, green, blue);
	}

	/// <summary>
	/// Pairs a profile object with a color model; both are passed by reference as given.
	/// </summary>
	public ColorWithProfile CreateGradientStop(CurveFile profile, ColorModel color) {
		return new ColorWithProfile(profile, color);
	}

	public GrayColor CreateGrayColor(byte gray) {
		return new GrayColor(gray);
	}

	/// <summary>
	/// The five methods A through E share the same (x, y, width, height, name) signature and differ
	/// only in the type they construct.
	/// </summary>
	public TextElement3 CreateRectangleAnnotationA(float x, float y, float width, float height, string name) {
		return new TextElement3(x, y, width, height, name);
	}

	public TextField CreateRectangleAnnotationB(float x, float y, float width, float height, string name) {
		return new TextField(x, y, width, height, name);
	}

	public ChoiceFieldElement CreateRectangleAnnotationC(float x, float y, float width, float height, string name) {
		return new ChoiceFieldElement(x, y, width, height, name);
	}

	public ComboField CreateRectangleAnnotationD(float x, float y, float width, float height, string name) {
		return new ComboField(x, y, width, height, name);
	}

	public ListBoxField CreateRectangleAnnotationE(float x, float y, float width, float height, string name) {
		return new ListBoxField(x, y, width, height, name);
	}

	/// <summary>
	/// Same shape as the rectangle group, with an extra label string passed last.
	/// </summary>
	public RadioButton CreateRectangleAnnotationWithLabel(float x, float y, float width, float height, string name, string label) {
		return new RadioButton(x, y, width, height, name, label);
	}

	public ReferenceNode CreateActionFromTarget(LabelPlacement target) {
		return new ReferenceNode(target);
	}

	public EncodedTextNode CreateNamedAction(string name) {
		return new EncodedTextNode(name);
	}

	public FlaggedTextNode CreateNamedDestination(string name) {
		return new FlaggedTextNode(name);
	}

	public ToggleNode CreateBooleanAction(bool value) {
		return new ToggleNode(value);
	}

	/// <summary>
	/// new System.Uri(string) throws ArgumentNullException for null and UriFormatException for text
	/// it cannot parse as an absolute URI, so bad input fails here, before WebResource is
	/// constructed.
	/// </summary>
	public WebResource CreateUriAction(string uri) {
		return new WebResource(new System.Uri(uri));
	}

	public Toggle3 CreateEmptyAction() {
		return new Toggle3();
	}

	/// <summary>
	/// Parses the string the same way as CreateUriAction, with the same exceptions, but wraps the
	/// result in Cookie.
	/// </summary>
	public Cookie CreateUriActionB(string uri) {
		return new Cookie(new System.Uri(uri));
	}

	public SceneNode CreateFieldBox(DocumentFile file, float x, float y, float width, float height) {
		return new SceneNode(file, x, y, width, height);
	}

	public ImageShape CreateNamedField(string name, float x, float y, float width, float height) {
		return new ImageShape(name, x, y, width, height);
	}

	public PolygonShape CreateRectangleShape(float x, float y, float width, float height) {
		return new PolygonShape(x, y, width, height);
	}

	public TextShape CreateEllipseShape(float x, float y, float width, float height) {
		return new TextShape(x, y, width, height);
	}

	/// <summary>
	/// Arguments are forwarded as two endpoint coordinates: x1, y1 first, then x2, y2.
	/// </summary>
	public LineAnnotation CreateLineShape(float x1, float y1, float x2, float y2) {
		return new LineAnnotation(x1, y1, x2, y2);
	}

	/// <summary>
	/// Takes a PointPath such as the one CreatePointList returns.
	/// </summary>
	public PolylineAnnotation CreatePathShape(PointPath path) {
		return new PolylineAnnotation(path);
	}

	public RectangleAnnotation CreateImageMarker(StreamParser source, float x, float y, float width, float height) {
		return new RectangleAnnotation(source, x, y, width, height);
	}

	public LineShape CreateSizeSpec(float width, float height) {
		return new LineShape(width, height);
	}

	public Source CreateTextBlock(ResourceProperties data, float x, float y, float width, float height) {
		return new Source(data, x, y, width, height);
	}

	public ShapeBox CreateBorderRect(float x, float y, float width, float height) {
		return new ShapeBox(x, y, width, height);
	}

	/// <summary>
	/// Forwards anchor and zoom and always passes true as the third constructor argument; callers
	/// cannot choose that value here.
	/// </summary>
	public LabelPlacement CreateAnchoredAction(Annotation anchor, float zoom) {
		return new LabelPlacement(anchor, zoom, true);
	}

	public DocumentFile CreateNamedObject(string name) {
		return new DocumentFile(name);
	}

	/// <summary>
	/// Converts an untyped array into a float dash pattern. A null array throws
	/// NullReferenceException at values.Length, and an empty one gives an empty pattern.
	/// </summary>
	public DashPattern CreateFloatArrayObject(object[] values, float phase) {
		// The float array is exactly as long as the input, so its indexes match values one for
		// one.
		float[] pattern = new float[values.Length];
		for (int index = 0; index < values.Length; index++) {
			// Convert.ToSingle turns a null element into 0 and parses strings using the current
			// culture, so "2,5" and "2.5" can read differently. Elements that cannot be converted
			// throw, and no pattern is built. Example: {1, 2.5, "3"} gives {1f, 2.5f, 3f}.
			pattern[index] = System.Convert.ToSingle(values[index]);
		}
		return new DashPattern(pattern, phase);
	}

	/// <summary>
	/// Builds a PointPath from an array of coordinate pairs. Points are added in input order, and
	/// an empty input gives an empty path.
	/// </summary>
	public PointPath CreatePointList(object[] points) {
		PointPath path = new PointPath();
		for (int index = 0; index < points.Length; index++) {
			// The as-cast yields null for any element that is not an object array, including null
			// elements, instead of throwing.
			object[] pair = points[index] as object[];
			// Only two-element pairs become points; everything else is skipped silently. Example:
			// {{1, 2}, {3}, "x", {4, 5}} adds (1, 2) and (4, 5), and the other two elements are
			// dropped. A pair whose members fail Convert.ToSingle still throws.
			if (pair != null && pair.Length == 2) {
				path.AddPoint(new System.Drawing.PointF(System.Convert.ToSingle(pair[0]), System.Convert.ToSingle(pair[1])));
			}
		}
		return path;
	}

	public StreamParser CreateImageSource(string path) {
		return new StreamParser(path);
	}

	public ResourceProperties CreateImageSourceB(string text) {
		return new ResourceProperties(text);
	}

	public PathBuilder CreateEmptyObject() {
		return new PathBuilder();
	}

	public CurveFile CreateNamedStream(string path) {
		return new CurveFile(path);
	}

	public PageTemplate CreateScalePair(float width, float height) {
		return new PageTemplate(width, height);
	}

	public PathShape CreateOffsetPair(float x, float y) {
		return new PathShape(x, y);
	}

	public RectangleShape CreateVectorPair(float x, float y) {
		return new RectangleShape(x, y);
	}

	/// <summary>
	/// The three PdfImage methods take a file name, a byte array or a System.Drawing image.
	/// </summary>
	public PdfImage CreateImageFromPath(string fileName) {
		return new PdfImage(fileName);
	}

	public PdfImage CreateImageFromBytes(byte[] data) {
		// MemoryStream(byte[]) uses the given array as its buffer without copying it, so changing
		// the array after this call changes what the stream holds. The factory keeps no reference
		// to the stream and does not dispose it.
		return new PdfImage(new System.IO.MemoryStream(data));
	}

	public PdfImage CreateImageFromBitmap(System.Drawing.Image image) {
		return new PdfImage(image);
	}

	public Layer2 CreateDocumentNode(string name) {
		return new Layer2(name);
	}

	public ElementList CreateEmptyDocumentNode() {
		return new ElementList();
	}

	public ObjectElement CreateNodeFromDocument(Layer2 layer) {
		return new ObjectElement(layer);
	}

	public Outline2 CreateTaggedNode(string title) {
		return new Outline2(title);
	}

	/// <summary>
	/// The title overloads differ only in what goes with the title: nothing, a LabelPlacement, or
	/// an ActionBase.
	/// </summary>
	public Outline2 CreateTaggedNodeWithContext(string title, LabelPlacement destination) {
		return new Outline2(title, destination);
	}

	public Outline2 CreateTaggedNodeWithFormat(string title, ActionBase action) {
		return new Outline2(title, action);
	}

	/// <summary>
	/// Builds a ShapeElement from a LabelPlacement and a box; CreateBoxFromFormat below does the
	/// same with an ActionBase.
	/// </summary>
	public ShapeElement CreateBoxFromContext(LabelPlacement destination, float x, float y, float width, float height) {
		return new ShapeElement(destination, x, y, width, height);
	}

	public ShapeElement CreateBoxFromFormat(ActionBase action, float x, float y, float width, float height) {
		return new ShapeElement(action, x, y, width, height);
	}

	public StyleSettings CreateEmptyLayer() {
		return new StyleSettings();
	}

	/// <summary>
	/// The start index and style are passed straight through without range checks.
	/// </summary>
	public PageLabel CreateIndexedEntry(int startIndex, BorderStyle style) {
		return new PageLabel(startIndex, style);
	}

	public Table CreateEmptyRecord() {
		return new Table();
	}

	public Column CreateKeyValuePair(string name, string value) {
		return new Column(name, value);
	}

	public TextElement5 CreateNamedValue(string text) {
		return new TextElement5(text);
	}

	/// <summary>
	/// PointF and SizeF are structs passed by value, so these four getters read a copy and cannot
	/// change the caller's value.
	/// </summary>
	public float GetPointX(System.Drawing.PointF point) {
		return point.X;
	}

	public float GetPointY(System.Drawing.PointF point) {
		return point.Y;
	}

	public float GetSizeWidth(System.Drawing.SizeF size) {
		return size.Width;
	}

	public float GetSizeHeight(System.Drawing.SizeF size) {
		return size.Height;
	}
}
