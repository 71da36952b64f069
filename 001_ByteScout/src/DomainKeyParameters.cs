/// <summary>
/// Adds no behaviour of its own; each of the three constructors passes its arguments unchanged to
/// the base class. Encoded key data is accepted only from derived or same-assembly code, and an
/// algorithm identifier can come with a field element or a BouncyCastle big integer.
/// </summary>
internal class DomainKeyParameters : DomainKeyParametersBase
{
    protected internal DomainKeyParameters(EncodedKeyData keyData)
        : base(keyData)
    {
    }

    public DomainKeyParameters(ObjectIdentifier algorithmOid, FieldElement element)
        : base(algorithmOid, element)
    {
    }

    public DomainKeyParameters(ObjectIdentifier algorithmOid, Org.BouncyCastle.Math.BigInteger value)
        : base(algorithmOid, value)
    {
    }
}
