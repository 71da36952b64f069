using System;
using System.Collections;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

/// <summary>
/// Builds the PKCS#7 signature of a signed document with BouncyCastle: the bytes of the signed
/// ranges are fed through Update, and GetEncoded gives the DER-encoded SignedData, signed with
/// the private key and carrying the certificate chain. With RSA data the SignedData holds the
/// digest of the ranges as its content (and signs that); without, the signature is detached
/// and covers the ranges themselves.
/// </summary>
internal class PdfKeyDerivation
{
	private readonly AsymmetricKeyParameter privateKey;

	private readonly X509Certificate[] chain;

	private readonly X509Crl[] crls;

	private readonly string digestOid;

	private readonly IDigest digest;

	private readonly bool hasRsaData;

	private readonly MemoryStream content;

	/// <summary>
	/// The certificate that signs: the first of the chain.
	/// </summary>
	public X509Certificate SigningCertificate
	{
		get { return this.chain[0]; }
	}

	/// <param name="privateKey">The key that signs.</param>
	/// <param name="chain">The signing certificate first, then the ones that issued it.</param>
	/// <param name="crls">Revocation lists to carry along; null for none.</param>
	/// <param name="hashAlgorithm">The digest's name ("SHA1", "SHA256"...).</param>
	/// <param name="hasRsaData">Whether the SignedData holds the digest of the ranges as its content.</param>
	public PdfKeyDerivation(AsymmetricKeyParameter privateKey, X509Certificate[] chain, X509Crl[] crls, string hashAlgorithm, bool hasRsaData)
	{
		this.privateKey = privateKey;
		this.chain = chain;
		this.crls = crls;
		this.digestOid = DigestUtilities.GetObjectIdentifier(hashAlgorithm).Id;
		this.digest = DigestUtilities.GetDigest(hashAlgorithm);
		this.hasRsaData = hasRsaData;
		if (!hasRsaData)
		{
			this.content = new MemoryStream();
		}
	}

	/// <summary>
	/// Feeds bytes of the signed ranges.
	/// </summary>
	public void Update(byte[] buffer, int offset, int count)
	{
		this.digest.BlockUpdate(buffer, offset, count);
		if (this.content != null)
		{
			this.content.Write(buffer, offset, count);
		}
	}

	/// <summary>
	/// The DER-encoded SignedData of the bytes fed so far, with the signing time (and any other
	/// signed attributes given) among the signed attributes, and the unsigned attributes given
	/// (a time stamp token, for one) on the signer. Its length does not depend on the bytes fed,
	/// so a signature of no bytes tells how much room the real one takes.
	/// </summary>
	public byte[] GetEncoded(AttributeTable signedAttributes, DateTime signingTime, AttributeTable unsignedAttributes)
	{
		Asn1EncodableVector attributes = new Asn1EncodableVector();
		attributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Time(signingTime))));
		if (signedAttributes != null)
		{
			foreach (Org.BouncyCastle.Asn1.Cms.Attribute attribute in signedAttributes.ToAsn1EncodableVector())
			{
				if (!attribute.AttrType.Equals(CmsAttributes.SigningTime))
				{
					attributes.Add(attribute);
				}
			}
		}
		CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
		generator.AddSigner(this.privateKey, this.chain[0], this.digestOid, new AttributeTable(attributes), unsignedAttributes);
		generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList(this.chain))));
		if (this.crls != null && this.crls.Length > 0)
		{
			generator.AddCrls(X509StoreFactory.Create("CRL/Collection", new X509CollectionStoreParameters(new ArrayList(this.crls))));
		}
		CmsProcessable signed;
		if (this.hasRsaData)
		{
			// The digest is read from a copy, so that more bytes may still be fed afterwards.
			IDigest copy = (IDigest)((Org.BouncyCastle.Utilities.IMemoable)this.digest).Copy();
			byte[] hash = new byte[copy.GetDigestSize()];
			copy.DoFinal(hash, 0);
			signed = new CmsProcessableByteArray(hash);
		}
		else
		{
			signed = new CmsProcessableByteArray(this.content.ToArray());
		}
		return generator.Generate(signed, this.hasRsaData).GetEncoded();
	}

	/// <summary>
	/// The fields of a certificate's subject name.
	/// </summary>
	public static CertificateFields GetSubjectFields(X509Certificate certificate)
	{
		return new CertificateFields(certificate.SubjectDN);
	}

	/// <summary>
	/// The fields of a distinguished name, by their short names ("CN", "O", "C"...).
	/// </summary>
	internal class CertificateFields
	{
		private readonly Org.BouncyCastle.Asn1.X509.X509Name name;

		public CertificateFields(Org.BouncyCastle.Asn1.X509.X509Name name)
		{
			this.name = name;
		}

		/// <summary>
		/// The first value of the field; null when the name has none.
		/// </summary>
		public string GetField(string fieldName)
		{
			DerObjectIdentifier oid = Org.BouncyCastle.Asn1.X509.X509Name.DefaultLookup[fieldName.ToLowerInvariant()] as DerObjectIdentifier;
			if (oid == null)
			{
				return null;
			}
			IList values = this.name.GetValueList(oid);
			if (values.Count == 0)
			{
				return null;
			}
			return (string)values[0];
		}
	}
}
