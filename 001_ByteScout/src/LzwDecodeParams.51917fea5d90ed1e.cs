/// <summary>
/// Holds the LZW EarlyChange value parsed from /EarlyChange. It defaults to 1 when the dictionary
/// or the entry is missing.
/// </summary>
struct LzwDecodeParams
{
private int earlyChange;
public LzwDecodeParams(PdfDictionary parameters) {
earlyChange=ReadEarlyChange(parameters);
}
public int EarlyChange
{get=>earlyChange; }
private static int ReadEarlyChange(PdfDictionary parameters) {
if(parameters!=null&&parameters["/EarlyChange"]!=null)
return
PdfUtil.ParseInt(parameters["/EarlyChange"]);
return 1;
}
}
