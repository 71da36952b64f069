/// <summary>
/// Wraps a HolderBase, taken from an attribute certificate's ceeg or built from one principal, and
/// matches it against PdfPage values. The holder is handled as an AttributeHolderInfo when it is
/// one and is otherwise cast to NameSequence. The name decoding and matching follow the same
/// count-then-fill and tag-4 filtering used in IssuerName, and equality delegates to the holder.
/// </summary>
internal class SubjectName : IEquatableValue, System.ICloneable {
    internal readonly HolderBase Holder;
    public SubjectName(AttributeCertificate certificate) {
        Holder = certificate.ceeg;
    }
    public SubjectName(DistinguishedName principal) {
        Holder = new AttributeHolderInfo(new NameSequence(new NameComponent(principal)));
    }
    private object[] GetNameObjects() {
        NameComponent[] components;
        // Any holder that is neither an AttributeHolderInfo nor a NameSequence makes this cast
        // throw InvalidCastException.
        if (Holder is AttributeHolderInfo) {
            components = ((AttributeHolderInfo)Holder).ceii.aahf();
        } else {
            components = ((NameSequence)Holder).aahf();
        }
        int count = 0;
        for (int i = 0; i != components.Length; i++) {
            // Only components tagged 4 are decoded, and exceptions from aayk are not caught here.
            if (components[i].cefu == 4) {
                count++;
            }
        }
        object[] result = new object[count];
        int index = 0;
        for (int j = 0; j != components.Length; j++) {
            if (components[j].cefu == 4) {
                result[index++] = DistinguishedName.aayk(components[j].cefv);
            }
        }
        return result;
    }
    public DistinguishedName[] DecodeNames() {
        object[] objects = this.GetNameObjects();
        int count = 0;
        for (int i = 0; i != objects.Length; i++) {
            // Filters out any entry that is not a DistinguishedName, including null, so the result
            // can be shorter than the object array.
            if (objects[i] is DistinguishedName) {
                count++;
            }
        }
        DistinguishedName[] result = new DistinguishedName[count];
        int index = 0;
        for (int j = 0; j != objects.Length; j++) {
            if (objects[j] is DistinguishedName) {
                result[index++] = (DistinguishedName)objects[j];
            }
        }
        return result;
    }
    private bool MatchesName(DistinguishedName subject, NameSequence targets) {
        NameComponent[] components = targets.aahf();
        for (int i = 0; i != components.Length; i++) {
            NameComponent component = components[i];
            // A component that fails to decode or compare is skipped silently, and no match gives
            // false.
            if (component.cefu == 4) {
                try {
                    if (DistinguishedName.aayk(component.cefv).aayq(subject)) {
                        return true;
                    }
                } catch (System.Exception) {
                }
            }
        }
        return false;
    }
    public object Clone() {
        // Builds the copy by passing the holder through aaak and then taking its ceeg again in the
        // constructor.
        return new SubjectName(AttributeCertificate.aaak(Holder));
    }
    public bool MatchesCertificate(PdfPage certificate) {
        if (Holder is AttributeHolderInfo) {
            AttributeHolderInfo info = (AttributeHolderInfo)Holder;
            // When ceij is set, the serial must equal the page's ccbp, and then ccbq is matched
            // against ceij.cegf. A serial mismatch gives false without trying ceii.
            if (info.ceij != null) {
                if (info.ceij.cegg.ceck.Equals(certificate.ccbp)) {
                    return this.MatchesName(certificate.ccbq, info.ceij.cegf);
                }
                return false;
            }
            // Without ceij, the page's ccbr is matched against ceii instead.
            return this.MatchesName(certificate.ccbr, info.ceii);
        }
        return this.MatchesName(certificate.ccbr, (NameSequence)Holder);
    }
    public override bool Equals(object obj) {
        if (obj == this) {
            return true;
        }
        if (!(obj is SubjectName)) {
            return false;
        }
        SubjectName other = (SubjectName)obj;
        return Holder.Equals(other.Holder);
    }
    public override int GetHashCode() {
        return Holder.GetHashCode();
    }
    /// <summary>
    /// A null value or any non-PdfPage value gives false.
    /// </summary>
    public bool IsEqualTo(object value) {
        if (!(value is PdfPage)) {
            return false;
        }
        return this.MatchesCertificate((PdfPage)value);
    }
}
