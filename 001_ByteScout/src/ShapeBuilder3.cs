/*
 * Scans the bitmap one row every ScanStep with a split searcher over fixed bar patterns, and
 * merges each row's matches into path candidates that grow across rows. After each row, the
 * candidates returned by Candidate3.TakeRecent go through ProcessCandidate, and so does every
 * candidate left at the end. ProcessCandidate traces the bar edge, checks its tilt and the empty
 * run before it, and then asks the quad factory for a symbol outline. Each quad found is added to
 * Quads and becomes a closed polygon result. Cancellation is checked before each row and after
 * each processed candidate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
internal class ShapeBuilder3 : ShapeProvider
{
protected BitmapAnalyzer analyzer;
private IDrawTarget searcher;
public override Token GetIterator()
{
return Token.Barcode;
}
protected override DecodeResult[] BuildShapes() {
// The analyzer must exist before any ProcessCandidate call, because both the tracer and the gap
// checks read it.
this.analyzer=new BitmapAnalyzer(this.BitMatrix);
this.searcher=new SplitSearcher(this.barPatterns,true,true,2,-1f,-1f);
LinkedList<Candidate3> candidates=new LinkedList<Candidate3> ();
for(int row=0;row<this.BitMatrix.Height;
row+=this.ScanStep){
if(this.IsCancelled())
{throw new CancelledException2();
}
BitRow line=this.BitMatrix.GetColumn(row);
this.searcher.Start(line);
Candidate2 match;
while((match=this.searcher.GetCanvas())!=null)
{
GridPoint first=new GridPoint(this.searcher.StartIndex,row);
GridPoint last=new GridPoint(this.searcher.EndIndex,row);
Candidate3 key=new Candidate3(match,first.X,last.X,row);
// A matching candidate is extended only when its Score differs from the current row index, so a
// second match in the same row does not extend it twice.
LinkedListNode<Candidate3> node=candidates.Find(key);
if(node!=null)
{if(node.Value.Score!=
row){
((PathCandidate)node.Value).Extend(first.X,last.X,
row);
}
}
else{
PathCandidate created=new PathCandidate(match,first.X,last.X,row);
candidates.AddLast(created);
}
}
foreach(Candidate3 recent in Candidate3.TakeRecent(candidates,row)){
	this.ProcessCandidate((PathCandidate)recent);
if(this.IsCancelled())
{throw new CancelledException2();
}
}
}
foreach(PathCandidate remaining in candidates){
	this.ProcessCandidate(remaining);
if(this.IsCancelled())
{throw new CancelledException2();
}
}
DecodeResult[] results=new DecodeResult[this.Quads.Count];
int index=0;
foreach(Quad quad in this.Quads){
	DecodeResult result=new DecodeResult();
result.Kind=Token.Barcode;
// TopLeft is repeated to close the outline. With point types 0 then 1, GraphicsPath starts at the
// first point and draws lines through the rest.
result.Points=new Point[]{
(Point)quad.TopLeft,(Point)quad.TopRight,(Point)quad.BottomRight,(Point)quad.BottomLeft,(Point)quad.TopLeft};
result.Color=System.Drawing.Color.Blue;
byte[] pointTypes=new byte[]{0,1,1,1,1};
GraphicsPath outline=new GraphicsPath(result.Points,
pointTypes);
result.Bounds=System.Drawing.Rectangle.Round(outline.GetBounds());
result.Text=quad.Values!=null
?quad.Values[0].ToString()
:ResourceStrings.DecodeString("\uf081",
61498);
result.Confidence=quad.Score;
results[index++]=result;
}
return results;
}
private void ProcessCandidate(PathCandidate candidate)
{int span=
candidate.Score-candidate.Slack;
int limit=this.minRowSpan;
if(span>limit)
{
GridPoint start;
GridPoint other;
candidate.GetMedianPair(out start,out other);
GridPoint probe=start;
probe.X+=(int)candidate.AverageLength();
// The module width is the average length divided by 7, so an average of 56 pixels gives a module
// of 8.
float module=candidate.AverageLength()/7f;
// If the probe point already lies in a found quad, the candidate is skipped so the same symbol is
// not reported again.
foreach(Quad existing in this.Quads){
	if(existing.Contains(probe))
{return;
}
}
PathTracer2 tracer=new PathTracer2(this.analyzer);
tracer.TraceCurve(start,new Offset(-1,0),module,true);
FloatPoint forward=tracer.GetForwardSample();
FloatPoint backward=tracer.GetBackwardSample();
Direction2 direction=forward-backward;
direction=direction.Normalized;
Direction2 normal=new Direction2(-direction.Y,direction.X);
float cosine=(float)Math.Cos(normal.Angle);
// The cosine of the edge normal's angle must exceed minCosine, 0.7, which is roughly 45.6 degrees
// of tilt.
if(cosine>this.minCosine)
{
float scaledModule=module*cosine;
LineStepper stepper=new LineStepper((FloatPoint)start,-normal);
while(this.analyzer.Contains(stepper.Current)&&this.analyzer.Overlaps(stepper.Current))
{stepper.Advance();
}
bool clear=true;
// After stepping past the pixels that overlap, the path must stay clear for maxGapModules scaled
// modules. For example, 8 × 0.8 × 10 gives 64 pixels. Leaving the bitmap also ends the loop with
// clear still true.
while(clear&&this.analyzer.Contains(stepper.Current)&&(stepper.Current-start).Length<this.maxGapModules*scaledModule)
{if(this.analyzer.Overlaps(stepper.Current)){
	clear=false;}
else
{stepper.Advance();
}
}
if(clear)
{
candidate.Owner.ModuleAngle=scaledModule;
Quad quad=this.quadFactory.LocateSymbol(this.analyzer,forward,backward,candidate.Owner);
if(quad!=null){
this.Quads.AddLast(quad);
}
}
}
}
}
protected int minRowSpan=2;
protected float minCosine=.7f;
protected float maxGapModules=10f;
protected LinkedList<Quad> Quads=new LinkedList<Quad>();
private int[][] barPatterns=new int[][]{
new int[]{3,2,1,1},new int[]{2,2,2,1},new int[]{2,1,2,2},new int[]{1,4,1,1},new int[]{1,1,3,2},new int[]{1,2,3,1},new int[]{1,1,1,4},new int[]{3,1,1,2}};
private QuadFactory quadFactory=new QuadFactory();
}
