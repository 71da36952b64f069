/// <summary>
/// Holds a CertificateStructure built from an encoded form, from an issuer name and serial, from a
/// PdfPage, from a single principal, or from a digest description. The readers use whichever of
/// Certificate.cega, cegb and cegc is set, and return -1 or null when the part they read is absent.
/// MatchesCertificate tests a PdfPage against those parts in a fixed order: first cega (serial,
/// then name), then cegb (name), then cegc (a signature check over the page's key or its encoding).
/// Equals and GetHashCode both delegate to the CertificateStructure, and IsEqualTo applies
/// MatchesCertificate to PdfPage values only.
/// </summary>
internal class IssuerName : IEquatableValue, System.ICloneable {
    internal readonly CertificateStructure Certificate;
    internal IssuerName(EncodedCertificate encoded) {
        Certificate = CertificateStructure.aahs(encoded);
    }
    public IssuerName(DistinguishedName issuer, Org.BouncyCastle.Math.BigInteger serialNumber) {
        Certificate = new CertificateStructure(new TbsCertificate(this.CreateNameSequence(issuer), new IntegerValue(serialNumber)));
    }
    public IssuerName(PdfPage certificate) {
        DistinguishedName issuer;
        try {
            issuer = CertificateParser.lac(certificate);
        } catch (System.Exception e) {
            throw new Org.BouncyCastle.Security.Certificates.CertificateParsingException(e.Message);
        }
        Certificate = new CertificateStructure(new TbsCertificate(this.CreateNameSequence(issuer), new IntegerValue(certificate.ccbp)));
    }
    public IssuerName(DistinguishedName principal) {
        Certificate = new CertificateStructure(this.CreateNameSequence(principal));
    }
    public IssuerName(int digestedObjectType, string digestAlgorithm, string otherObjectTypeId, byte[] objectDigest) {
        Certificate = new CertificateStructure(new CertificateInfo(digestedObjectType, otherObjectTypeId, new AttributeTypeValue(new ObjectIdentifier(digestAlgorithm)), ByteUtilities.loo(objectDigest)));
    }
    public int Format {
        get {
            // Returns -1 when cegc is absent, so the value cannot be confused with a real format,
            // which is 0 or 1 in MatchesCertificate.
            if (Certificate.cegc != null) {
                return Certificate.cegc.cegr.cecc.IntValue;
            }
            return -1;
        }
    }
    public string SignatureAlgorithm {
        get {
            if (Certificate.cegc != null) {
                return Certificate.cegc.cegt.ceed.cecm;
            }
            return null;
        }
    }
    public byte[] GetSignature() {
        if (Certificate.cegc != null) {
            return Certificate.cegc.cegu.zmh();
        }
        return null;
    }
    public string IssuerName2 {
        get {
            if (Certificate.cegc != null) {
                return Certificate.cegc.cegs.cecm;
            }
            return null;
        }
    }
    private NameSequence CreateNameSequence(DistinguishedName principal) {
        return new NameSequence(new NameComponent(principal));
    }
    /// <summary>
    /// Only components whose cefu is 4 are compared, and the first one whose decoded name satisfies
    /// aayq with the subject gives true. Any exception from decoding or comparing skips that
    /// component instead of ending the search, and an empty sequence gives false.
    /// </summary>
    private bool MatchesName(DistinguishedName subject, NameSequence targets) {
        NameComponent[] components = targets.aahf();
        for (int i = 0; i != components.Length; i++) {
            NameComponent component = components[i];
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
    /// <summary>
    /// Uses two passes, counting first and then filling, so the array is sized exactly. For
    /// example, tags [4, 1, 4] give a two-element array. Unlike MatchesName, an exception from aayk
    /// is not caught here and reaches the caller.
    /// </summary>
    private object[] GetNameObjects(NameComponent[] components) {
        int count = 0;
        int i;
        for (i = 0; i != components.Length; i++) {
            int tag = components[i].cefu;
            if (tag == 4) {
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
    private DistinguishedName[] GetDistinguishedNames(NameSequence names) {
        object[] objects = this.GetNameObjects(names.aahf());
        int count = 0;
        for (int i = 0; i != objects.Length; i++) {
            // Drops anything that is not a DistinguishedName, including a null returned by aayk,
            // so the result can be shorter than the object array.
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
    public DistinguishedName[] GetIssuerCertificates() {
        // Returns null rather than an empty array when cegb is absent, so callers must check for
        // null.
        if (Certificate.cegb != null) {
            return this.GetDistinguishedNames(Certificate.cegb);
        }
        return null;
    }
    public DistinguishedName[] GetSubjectCertificates() {
        if (Certificate.cega != null) {
            return this.GetDistinguishedNames(Certificate.cega.cegf);
        }
        return null;
    }
    public Org.BouncyCastle.Math.BigInteger SerialNumber {
        get {
            if (Certificate.cega != null) {
                return Certificate.cega.cegg.ceck;
            }
            return null;
        }
    }
    public object Clone() {
        // Clones by re-parsing the output of lav through the internal constructor, which goes
        // through aahs, rather than sharing the structure.
        return new IssuerName((EncodedCertificate)Certificate.lav());
    }
    public bool MatchesCertificate(PdfPage certificate) {
        try {
            // When cega is present it alone decides the result: a serial mismatch returns false
            // without consulting cegb or cegc.
            if (Certificate.cega != null) {
                if (Certificate.cega.cegg.ceck.Equals(certificate.ccbp)) {
                    return this.MatchesName(CertificateParser.lac(certificate), Certificate.cega.cegf);
                }
                return false;
            }
            // A name match here returns true, but a miss falls through to the cegc signature check
            // rather than returning false.
            if (Certificate.cegb != null) {
                if (this.MatchesName(CertificateParser.lad(certificate), Certificate.cegb)) {
                    return true;
                }
            }
            if (Certificate.cegc != null) {
                Signer signer = null;
                try {
                    // If no signer can be obtained for SignatureAlgorithm, the result is false.
                    signer = SignerUtilities.nmc(this.SignatureAlgorithm);
                } catch (System.Exception) {
                    return false;
                }
                // Format 0 feeds the bytes from the page's public key and format 1 feeds the
                // page's encoding; any other value feeds nothing to the signer before the
                // comparison.
                switch (this.Format) {
                case 0:
                    byte[] publicKey = PublicKeyParser.laf(certificate.lbr()).zfk();
                    signer.qbd(publicKey, 0, publicKey.Length);
                    break;
                case 1:
                    byte[] encoded = certificate.kzs();
                    signer.qbd(encoded, 0, encoded.Length);
                    break;
                }
                // The signer's output from nmf is compared with the stored signature through lnu,
                // and a mismatch gives false.
                if (!ByteUtilities.lnu(SignerUtilities.nmf(signer), this.GetSignature())) {
                    return false;
                }
                return true;
            }
        } catch (Org.BouncyCastle.Security.Certificates.CertificateEncodingException) {
            return false;
        }
        // Reached when none of cega, cegb or cegc is set, or when the cegb name check failed and
        // cegc is absent.
        return false;
    }
    public override bool Equals(object obj) {
        if (obj == this) {
            return true;
        }
        if (!(obj is IssuerName)) {
            return false;
        }
        IssuerName other = (IssuerName)obj;
        return Certificate.Equals(other.Certificate);
    }
    public override int GetHashCode() {
        return Certificate.GetHashCode();
    }
    /// <summary>
    /// A null value or any non-PdfPage value gives false without an exception.
    /// </summary>
    public bool IsEqualTo(object value) {
        if (!(value is PdfPage)) {
            return false;
        }
        return this.MatchesCertificate((PdfPage)value);
    }
}
