/// <summary>
/// Holds document summary values in memory: a code page, string fields, counts and four timestamps.
/// Each timestamp is kept as two ints, low half in Y and high half in X, and the DateTime
/// properties convert to and from UTC file time on each access. The codec reads and writes the
/// Point2i fields directly, treating a zero pair as an absent time. Two SummaryInformationBase
/// members are mapped onto LastSavedBy and EditTime.
/// </summary>
internal class SummaryInformation : SummaryInformationBase {
/// <summary>
/// Zero means unset; serialization replaces it with 1252 before writing.
/// </summary>
private short codePage;
private string title;
private string subject;
private string author;
private string keywords;
private string comments;
private string template;
private string lastSavedBy;
private string revisionNumber;
private int pageCount;
private int wordCount;
private int characterCount;
private string applicationName;
private int security;
internal Point2i editTimeValue;
internal Point2i lastPrintedTimeValue;
internal Point2i createdTimeValue;
internal Point2i lastSavedTimeValue;
public short CodePage {
get {
return codePage;
}
set {
codePage = value;
}
}
public string Title {
get {
return title;
}
set {
title = value;
}
}
public string Subject {
get {
return subject;
}
set {
subject = value;
}
}
public string Author {
get {
return author;
}
set {
author = value;
}
}
public string Keywords {
get {
return keywords;
}
set {
keywords = value;
}
}
public string Comments {
get {
return comments;
}
set {
comments = value;
}
}
public string Template {
get {
return template;
}
set {
template = value;
}
}
public string LastSavedBy {
get {
return lastSavedBy;
}
set {
lastSavedBy = value;
}
}
public string RevisionNumber {
get {
return revisionNumber;
}
set {
revisionNumber = value;
}
}
public int PageCount {
get {
return pageCount;
}
set {
pageCount = value;
}
}
public int WordCount {
get {
return wordCount;
}
set {
wordCount = value;
}
}
public int CharacterCount {
get {
return characterCount;
}
set {
characterCount = value;
}
}
public string ApplicationName {
get {
return applicationName;
}
set {
applicationName = value;
}
}
public int Security {
get {
return security;
}
set {
security = value;
}
}
public System.DateTime EditTime {
get {
// The low half is cast to uint so a negative int is not sign-extended: file time 0x180000000 is
// stored as Y = int.MinValue and X = 1, and the getter adds 2147483648 to 1 << 32 to restore it.
return System.DateTime.FromFileTimeUtc(((long)editTimeValue.X << 32) + (uint)editTimeValue.Y);
}
set {
long fileTime = value.ToFileTimeUtc();
// Masking then truncating keeps the low 32 bits as a possibly negative int, and the shift keeps
// the high 32 bits.
editTimeValue.Y = (int)(fileTime & 4294967295L);
editTimeValue.X = (int)(fileTime >> 32);
}
}
public System.DateTime LastPrintedTime {
get {
return System.DateTime.FromFileTimeUtc(((long)lastPrintedTimeValue.X << 32) + (uint)lastPrintedTimeValue.Y);
}
set {
long fileTime = value.ToFileTimeUtc();
lastPrintedTimeValue.Y = (int)(fileTime & 4294967295L);
lastPrintedTimeValue.X = (int)(fileTime >> 32);
}
}
public System.DateTime CreatedTime {
get {
return System.DateTime.FromFileTimeUtc(((long)createdTimeValue.X << 32) + (uint)createdTimeValue.Y);
}
set {
long fileTime = value.ToFileTimeUtc();
createdTimeValue.Y = (int)(fileTime & 4294967295L);
createdTimeValue.X = (int)(fileTime >> 32);
}
}
public System.DateTime LastSavedTime {
get {
return System.DateTime.FromFileTimeUtc(((long)lastSavedTimeValue.X << 32) + (uint)lastSavedTimeValue.Y);
}
set {
long fileTime = value.ToFileTimeUtc();
lastSavedTimeValue.Y = (int)(fileTime & 4294967295L);
lastSavedTimeValue.X = (int)(fileTime >> 32);
}
}
public SummaryInformation() {
}
/// <summary>
/// Explicit interface member backed by the same field as LastSavedBy.
/// </summary>
string SummaryInformationBase.LastAuthor {
get {
return LastSavedBy;
}
set {
LastSavedBy = value;
}
}
System.DateTime SummaryInformationBase.TotalEditingTime {
get {
return EditTime;
}
set {
EditTime = value;
}
}
}
