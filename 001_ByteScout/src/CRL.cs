/*
 * Two AttributeTypeValue subclasses are built from an identifier and a value or from an encoded
 * sequence; PairSpec can also convert any object, returning a PairSpec as is and wrapping encoded
 * input.
 */
using System;
internal class PairSpec:AttributeTypeValue {
   public PairSpec(ObjectIdentifier identifier, HolderBase value) : base(identifier, value){}
   /// <summary>
   /// Throws InvalidCastException when element 0 is not an ObjectIdentifier.
   /// </summary>
   internal PairSpec(EncodedCertificate ı):this((ObjectIdentifier)ı[0],ı[1]){}
   public static PairSpec FromObject(object ı) {
    var ıı=ı as PairSpec;
    if(ıı!=null)
     return ıı;
    if(ı is EncodedCertificate)
     return new PairSpec((EncodedCertificate)ı);
    // Null input also ends up here.
    throw new ArgumentException("illegal object in getInstance: "+ListFactory.lrb(ı), ResourceStrings.DecodeString("", 62248));
   }
      public Node Right{
      get {
        return ceef.GetChildren();
        }
        }
        public override Node GetChildren() {
         return new NodeList3(new HolderBase[]{ceed, ceef});
         }
}
internal class PairView:AttributeTypeValue{
   internal PairView(EncodedCertificate ı):base(ı){}
   public PairView(ObjectIdentifier identifier, HolderBase value):base(identifier,value){}
   }
