/// <summary>
/// Collects predictor settings from a PDF dictionary. Predictor and Colors default to 1 when the
/// dictionary is null or the value is -1. Columns defaults to 1 when /Columns is absent.
/// </summary>
struct PredictorParams
{
private int predictor;
private int colors;
private int bitsPerComponent;
private int columns;
public PredictorParams(PdfDictionary parameters) {
predictor=ReadPredictor(parameters);
colors=ReadColors(parameters);
bitsPerComponent=ReadBitsPerComponent(parameters);
columns=ReadColumns(parameters);
}
public int Predictor
{get=>predictor; }
public int Colors
{get=>colors; }
public int BitsPerComponent
{get=>bitsPerComponent; }
public int Columns
{get=>columns; }
private static int ReadPredictor(PdfDictionary parameters) {
if(parameters!=null&&parameters.Predictor!=-
1)
return parameters.Predictor;
return 1;
}
private static int ReadColors(PdfDictionary parameters) {
if(parameters!=null&&parameters.Colors!=-
1)
return parameters.Colors;
return 1;
}
private static int ReadBitsPerComponent(PdfDictionary parameters) {
// The 8-bit default applies only when there is no dictionary at all. Otherwise the dictionary's
// value is used as-is.
if(parameters==null)
return 8;
return parameters.BitsPerComponent;
}
private static int ReadColumns(PdfDictionary parameters) {
if(parameters!=null&&parameters["/Columns"]!=
null)
return
PdfUtil.ParseInt(parameters["/Columns"]);
return 1;
}
}
