namespace Mivotor.Chromeleon.UpdaterInstaller
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Security.Cryptography.Xml;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Classes derived from SignableConfigurationXml provide the ability to serialize/deserialize
	/// to and from XML.
	/// </summary>
	public abstract class SignableConfigurationXml<T> where T : class
	{
		/// <summary>Returns the instance of T deserialized from the specified XML string.</summary>
		/// <param name="xml">XmlSerialized string to be deserialized.</param>
		/// <returns>The instance of T deserialized from the specified XML string.</returns>
		public static T CreateFromXmlString(string xml)
		{
			// Returns null instead of throwing when the XML deserializes to something that is not
			// T.
			using (TextReader stringReader = new StringReader(xml))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				return serializer.Deserialize(stringReader) as T;
			}
		}

		/// <summary>Returns the instance of T deserialized from the specified XML file.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		/// <returns>Deserialized object of type T.</returns>
		public static T CreateFromXmlFile(string fileName)
		{
			using (FileStream stream = File.OpenRead(fileName))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				return serializer.Deserialize(stream) as T;
			}
		}

		/// <summary>Returns the instance of T deserialized from the XML file named fileName, iff its signature was made with signaturePublicKey, else throws.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		/// <param name="signaturePublicKey">Digital signature public key.</param>
		/// <exception cref="System.ArgumentException"/>
		/// <returns>Deserialized object of type T.</returns>
		public static T CreateFromSignedXmlFile(string fileName, AsymmetricAlgorithm signaturePublicKey)
		{
			XmlDocument xmlDocument;
			XmlElement signatureXmlElement;
			// The signature must be present and valid before anything is deserialized.
			if (!XmlFileHasSignature(fileName, out xmlDocument, out signatureXmlElement))
			{
				throw new ArgumentException("Configuration file is not signed");
			}

			if (!XmlFileSignatureIsValid(xmlDocument, signatureXmlElement, signaturePublicKey))
			{
				throw new ArgumentException("Configuration file signature is not valid");
			}

			// The document whose signature was checked is the one deserialized; the file is not
			// read a second time.
			return CreateFromXmlString(xmlDocument.OuterXml);
		}

		/// <summary>Writes the XmlSerialized data to the specified file.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		public void SaveToXmlFile(string fileName)
		{
			using (StreamWriter writer = new StreamWriter(fileName))
			{
				XmlSerializer serializer = new XmlSerializer(this.GetType());
				serializer.Serialize(writer, this);
				writer.Flush();
			}
		}

		/// <summary>Adds a signatureElement, produced by signing key, to the file fileName.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		/// <param name="signingKey">Key used to sign the file.</param>
		public static void SignXmlFile(string fileName, AsymmetricAlgorithm signingKey)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(fileName);

			// The enveloped transform leaves the signature element out of its own digest, and an
			// empty reference URI signs the whole document.
			XmlDsigEnvelopedSignatureTransform transform = new XmlDsigEnvelopedSignatureTransform();

			Reference reference = new Reference();
			reference.Uri = string.Empty;
			reference.AddTransform(transform);

			// create a new signed xml document
			SignedXml signedXml = new SignedXml(xmlDocument);
			signedXml.AddReference(reference);

			// set the key and signature of the signed xml document
			signedXml.SigningKey = signingKey;
			signedXml.ComputeSignature();

			// embed the signature
			XmlElement xmlSignature = signedXml.GetXml();
			XmlNode xmlSignatureNode = xmlDocument.ImportNode(xmlSignature, true);
			// The signature is appended as the last child of the root element, where
			// XmlFileHasSignature finds it by tag name.
			xmlDocument.DocumentElement.AppendChild(xmlSignatureNode);

			using (FileStream stream = File.Create(fileName))
			using (XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8))
			{
				xmlDocument.WriteTo(writer);
			}
		}

		/// <summary>Modifies the specified file to delete the SignatureElement.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		public static void UnsignXmlFile(string fileName)
		{
			XmlElement signatureXmlElement = null;

			// probe what the document has
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(fileName);

			try
			{
				// Indexing an empty node list returns null rather than throwing, so only the first
				// Signature element is taken or none.
				signatureXmlElement = (XmlElement)xmlDocument.GetElementsByTagName("Signature")[0];
			}
			catch
			{
				signatureXmlElement = null;
			}

			// if the parent element exists, remove it
			if (signatureXmlElement != null)
			{
				signatureXmlElement.ParentNode.RemoveChild(signatureXmlElement);
				xmlDocument.Save(fileName);
			}
		}

		/// <summary>Returns true if the file contains a signature.</summary>
		/// <param name="fileName">XmlSerialized data file.</param>
		/// <param name="xmlDocument">XML document under test.</param>
		/// <param name="signatureXmlElement">Output of the SignatureElement from the document, if it's present.</param>
		/// <returns>True if the file contains a signature.</returns>
		public static bool XmlFileHasSignature(string fileName, out XmlDocument xmlDocument, out XmlElement signatureXmlElement)
		{
			// Whitespace is preserved so the canonical form matches what was signed, and a null
			// resolver stops external entities and DTDs from being fetched.
			xmlDocument = new XmlDocument()
			{
				PreserveWhitespace = true,
				XmlResolver = null
			};
			xmlDocument.Load(fileName);

			try
			{
				signatureXmlElement = (XmlElement)xmlDocument.GetElementsByTagName("Signature")[0];
			}
			catch
			{
				signatureXmlElement = null;
			}

			return signatureXmlElement != null;
		}

		/// <summary>Returns a value indicating whether the signature is valid.</summary>
		/// <param name="xmlDocument">XML document under test.</param>
		/// <param name="signatureXmlElement">SignatureElement from the document.</param>
		/// <param name="publicKey">Public key component of key pair used to sign the file.</param>
		/// <returns>True if the signauture is valid.</returns>
		public static bool XmlFileSignatureIsValid(XmlDocument xmlDocument, XmlElement signatureXmlElement, AsymmetricAlgorithm publicKey)
		{
			SignedXml signedXml = new SignedXml(xmlDocument);
			signedXml.LoadXml(signatureXmlElement);
			// Only the first Signature element is checked, against the given key only; any key
			// embedded in the signature is not used.
			return signedXml.CheckSignature(publicKey);
		}
	}
}
