/*
 * Declares shared internal contracts with no implementation: a compiled regex option constant,
 * generic mapping delegates, small enums, and interfaces for certificate data, ASN.1 item lookup,
 * collections, stream and cipher I/O, and finite-field and elliptic-curve arithmetic built on
 * BouncyCastle types. The interfaces build on each other by inheritance: ICertificateInfo extends
 * IAsn1Container, IPolynomialExtensionField extends IExtensionField, and IScalarSplitter extends
 * IReductionProvider. Warning 1591, which flags public members without XML doc comments, is turned
 * off around the declarations and restored at the end.
 */
using System;


#pragma warning disable 1591

/// <summary>
/// Kept as a const so it can be used where a compile-time constant is required, such as attribute
/// arguments or default parameter values.
/// </summary>
internal static class RegexDefaults
{
    public const System.Text.RegularExpressions.RegexOptions CompiledOptions = System.Text.RegularExpressions.RegexOptions.Compiled;
}

internal delegate TResult ValueMapper<TInput, TResult>(TInput value);

internal delegate TResult BinaryMapper<TFirst, TSecond, TResult>(TFirst first, TSecond second);

internal delegate TResult TernaryMapper<TFirst, TSecond, TThird, TResult>(TFirst first, TSecond second, TThird third);

/// <summary>
/// The constraint lets the result be assigned back to a TInput variable, so the mapper hands back
/// the input type or a type derived from it.
/// </summary>
internal delegate TResult DerivedMapper<TInput, TResult>(TInput value) where TResult : TInput;

/// <summary>
/// The type parameters list TOther first, but the call takes value first and other second.
/// </summary>
internal delegate TResult DerivedReverseMapper<TOther, TInput, TResult>(TInput value, TOther other) where TResult : TInput;

internal interface ICipherFactory
{
    int BlockSize {
        get;
    }

    System.Security.Cryptography.ICryptoTransform CreateTransform(byte[] key, bool encrypt);
}

internal interface IDataWriter
{
    void WriteText(int id, string text);

    void WriteBinary(int id, string name, byte[] data);
}

/// <summary>
/// Off is 0, so a default or uninitialised Toggle4 reads as Off.
/// </summary>
internal enum Toggle4 : int
{
    Off = 0,
    On = 1,
}

/// <summary>
/// Each value is a distinct power of two, so values combine with bitwise OR, for example Option1 |
/// Option4 gives 5.
/// </summary>
[System.Flags]
internal enum Feature : int
{
    Option1 = 1,
    Option2 = 2,
    Option4 = 4,
    Option8 = 8,
}

/// <summary>
/// The steps run from 0 to 4 in order, so a default Stage2 is Step0.
/// </summary>
internal enum Stage2 : int
{
    Step0 = 0,
    Step1 = 1,
    Step2 = 2,
    Step3 = 3,
    Step4 = 4,
}

internal enum Mode3 : int
{
    Primary = 0,
    Secondary = 1,
}

/// <summary>
/// IsValidOn reports through its bool result, while the two CheckValidity overloads return void and
/// so can signal an invalid time only by throwing.
/// </summary>
internal interface ICertificateInfo : IAsn1Container
{
    int Version {
        get;
    }

    global::Org.BouncyCastle.Math.BigInteger SerialNumber {
        get;
    }

    global::System.DateTime NotBefore {
        get;
    }

    global::System.DateTime NotAfter {
        get;
    }

    global::Org.BouncyCastle.X509.AttributeCertificateHolder Issuer {
        get;
    }

    global::Org.BouncyCastle.X509.AttributeCertificateIssuer Subject {
        get;
    }

    global::Org.BouncyCastle.Asn1.X509.X509Extension[] GetExtensions();

    global::Org.BouncyCastle.Asn1.X509.X509Extension[] GetExtensions(string oid);

    bool[] GetKeyUsage();

    bool IsCertificateAuthority {
        get;
    }

    bool IsValidOn(global::System.DateTime time);

    void CheckValidity();

    void CheckValidity(global::System.DateTime time);

    byte[] GetEncoded();

    void Sign(global::Org.BouncyCastle.Crypto.AsymmetricKeyParameter catalog);

    byte[] GetSignature();
}

internal interface IAsn1Container
{
    IItemCollection2 GetItems();

    IItemCollection2 GetSortedItems();

    /// <summary>
    /// Because the attribute sets no error flag, calls to this string overload compile with an
    /// obsolete warning rather than an error.
    /// </summary>
    [System.Obsolete("Use version taking a DerObjectIdentifier instead")]
    global::Org.BouncyCastle.Asn1.Asn1OctetString GetObject(string oid);

    global::Org.BouncyCastle.Asn1.Asn1OctetString GetObject(global::Org.BouncyCastle.Asn1.DerObjectIdentifier oid);
}

/// <summary>
/// Through ICloneable, an implementer must also supply Clone, which returns a plain object.
/// </summary>
internal interface IEquatableValue : System.ICloneable
{
    bool IsEqualTo(object other);
}

internal interface IValueCollector
{
    System.Collections.ICollection Collect(IEquatableValue selector);
}

internal interface IStateful
{
    IStateful Snapshot();

    void CopyFrom(IStateful other);
}

internal interface IEncodableValue
{
    global::Org.BouncyCastle.Asn1.Asn1Object ToPrimitive();
}

/// <summary>
/// Mirrors IEncodableValue.ToPrimitive, but the result is typed object, so callers must cast it.
/// </summary>
internal interface IValueDecoder
{
    object FromPrimitive(global::Org.BouncyCastle.Asn1.Asn1Object value);
}

internal interface IStreamCodec
{
    int ReadBytes(byte[] buffer, int offset, int length, System.IO.Stream stream);

    int WriteBytes(byte[] buffer, int offset, int length, System.IO.Stream stream);

    int WriteText(string text, System.IO.Stream stream);
}

/// <summary>
/// Input and output block sizes have separate getters, so callers size the output array from
/// GetOutputBlockSize and not from the input length.
/// </summary>
internal interface IBlockCipher
{
    int GetInputBlockSize();

    int EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);

    int GetOutputBlockSize();

    int DecryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
}

/// <summary>
/// Count, CopyTo, IsSynchronized, SyncRoot and GetEnumerator come from ICollection, so implementers
/// must supply those as well as the members declared here.
/// </summary>
internal interface IItemCollection2 : System.Collections.ICollection, System.Collections.IEnumerable
{
    void Add(object o);

    void AddAll(System.Collections.IEnumerable items);

    void Clear();

    bool Contains(object value);

    bool IsReadOnly {
        get;
    }

    bool IsFixedSize {
        get;
    }

    bool IsOrdered {
        get;
    }

    void Remove(object value);

    void RemoveAll(System.Collections.IEnumerable items);
}

internal interface ICharSource
{
    char[] ReadChars();
}

internal interface IExtensionField : IFiniteField
{
    IFiniteField Subfield {
        get;
    }

    int Degree {
        get;
    }
}

internal interface IFiniteField
{
    global::Org.BouncyCastle.Math.BigInteger Characteristic {
        get;
    }

    int Dimension {
        get;
    }
}

internal interface IPolynomial
{
    int Length {
        get;
    }

    int[] GetExponents();
}

/// <summary>
/// Listing IFiniteField adds no members, since IExtensionField already extends it.
/// </summary>
internal interface IPolynomialExtensionField : IExtensionField, IFiniteField
{
    IPolynomial Polynomial {
        get;
    }
}

internal interface IReducer
{
    global::Org.BouncyCastle.Math.EC.ECFieldElement Reduce(global::Org.BouncyCastle.Math.EC.ECFieldElement element);
}

internal interface IExponentiator
{
    global::Org.BouncyCastle.Math.EC.ECFieldElement Exponentiate(global::Org.BouncyCastle.Math.EC.ECFieldElement element, global::Org.BouncyCastle.Math.BigInteger exponent);
}

internal interface IReductionProvider
{
    IReducer Reducer {
        get;
    }

    bool IsEnabled {
        get;
    }
}

/// <summary>
/// From one scalar, Split returns an array of BigInteger parts, and Reducer and IsEnabled are
/// inherited from IReductionProvider.
/// </summary>
internal interface IScalarSplitter : IReductionProvider
{
    global::Org.BouncyCastle.Math.BigInteger[] Split(global::Org.BouncyCastle.Math.BigInteger scalar);
}

/// <summary>
/// Unlike IBlockCipher, ProcessBlock returns its output as a new array rather than writing into a
/// caller-supplied buffer.
/// </summary>
internal interface IBufferedCipher
{
    string AlgorithmName {
        get;
    }

    void Initialize(bool forEncryption, global::Org.BouncyCastle.Crypto.ICipherParameters parameters);

    int GetInputSize();

    int GetOutputSize();

    byte[] ProcessBlock(byte[] input, int offset, int length);
}

#pragma warning restore 1591
