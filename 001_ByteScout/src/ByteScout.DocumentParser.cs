/*
 * Exposes a wrapped SourceRecord as a cursor, a resolved node view, timestamps and metadata, with
 * EmptyRecordView as a fallback node.
 */
using System;

internal class RecordView : RecordBase2 {
internal readonly SourceRecord source;
public RecordView(SourceRecord record) {
source = record;
}
public RecordCursor CreateCursor()  {
return new RecordCursor(source.cepa);
}
public object ResolveNode()  {
ChainNode node = source.cepb;
// ceoa picks the result: 0 gives null, 1 decodes ceob into a ChainNodeView, and any other value
// gives an EmptyRecordView.
if (node.ceoa == 0) {
return null;
}
if (node.ceoa == 1) {
return new ChainNodeView(NodeDecoder.acev(node.ceob));
}
return new EmptyRecordView();
}
public System.DateTime CreatedAt { get {
return source.cepc.zod();
}
}
public Timestamp LastModified { get {
// A missing cepd yields null.
if (source.cepd != null) {
return new Timestamp(source.cepd.zod());
}
return null;
}
}
public RecordMetadata Metadata { get {
return source.cepe;
}
}
protected override RecordMetadata GetMetadata() {
return Metadata;
}
}
internal class EmptyRecordView : ViewBase {
public EmptyRecordView() {
}
}
