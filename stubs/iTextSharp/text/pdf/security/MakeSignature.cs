// Replaces iTextSharp 5 for this program (iTextSharp is not served here): signs a PDF with a certificate's
// private key, a detached CMS signature made by PDFsharp (PdfSharp.Pdf.Signatures), shown on the page.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Signatures;

namespace iTextSharp.text.pdf.security
{
    /// <summary>
    /// SignDetached reads only the certificate and hash name of IExternalSignature and the
    /// stamper's document and appearance, which PDFsharp signs and saves to the stamper's stream.
    /// </summary>
    public enum CryptoStandard
    {
        CMS
    }

    public interface IExternalSignature
    {
        string GetHashAlgorithm();
        X509Certificate2 GetCertificate();
    }

    public class X509Certificate2Signature : IExternalSignature
    {
        private readonly X509Certificate2 certificate;
        private readonly string hashAlgorithm;

        public X509Certificate2Signature(X509Certificate2 certificate, string hashAlgorithm)
        {
            this.certificate = certificate;
            this.hashAlgorithm = hashAlgorithm;
        }

        public string GetHashAlgorithm()
        {
            return hashAlgorithm;
        }

        public X509Certificate2 GetCertificate()
        {
            return certificate;
        }
    }

    public interface ICrlClient
    {
    }

    public interface IOcspClient
    {
    }

    public interface ITSAClient
    {
    }

    public class OcspClientBouncyCastle : IOcspClient
    {
    }

    public class TSAClientBouncyCastle : ITSAClient
    {
        private readonly string url;

        public TSAClientBouncyCastle(string url)
        {
            this.url = url;
        }
    }

    public class CrlClientOnline : ICrlClient
    {
        private readonly IList<Org.BouncyCastle.X509.X509Certificate> chain;

        public CrlClientOnline(IList<Org.BouncyCastle.X509.X509Certificate> chain)
        {
            this.chain = chain;
        }
    }

    public class CertificateUtil
    {
        // Adobe's time-stamp extension: a sequence of the version, the server's address (a GeneralName) and more.
        private static readonly DerObjectIdentifier TimeStamp = new DerObjectIdentifier("1.2.840.113583.1.1.9.1");

        public static string GetTSAURL(Org.BouncyCastle.X509.X509Certificate certificate)
        {
            Asn1OctetString extension = certificate.GetExtensionValue(TimeStamp);
            if (extension == null)
                return null;
            Asn1Sequence sequence = Asn1Sequence.GetInstance(extension.GetOctets());
            return DerIA5String.GetInstance(GeneralName.GetInstance(sequence[1]).Name).GetString();
        }
    }

    public class MakeSignature
    {
        // Writes the stamper's document to its stream, signed in the appearance's rectangle on its page.
        public static void SignDetached(PdfSignatureAppearance sap, IExternalSignature externalSignature, ICollection<Org.BouncyCastle.X509.X509Certificate> chain, ICollection<ICrlClient> crlList, IOcspClient ocspClient, ITSAClient tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            // The chain, CRL, OCSP and time-stamp clients, estimatedSize and sigtype are ignored
            // in this stub, whereas iTextSharp's SignDetached puts the chain, revocation data and
            // a time-stamp token into the signature.
            var digest = (PdfMessageDigestType)Enum.Parse(typeof(PdfMessageDigestType), externalSignature.GetHashAlgorithm().Replace("-", ""), true);
            var options = new DigitalSignatureOptions
            {
                Reason = sap.Reason,
                Location = sap.Location,
                Rectangle = new XRect(sap.rect.llx, sap.rect.lly, sap.rect.Width, sap.rect.Height),
                PageIndex = sap.page - 1,
                AppearanceHandler = sap
            };
            PdfDocument pdf = sap.stamper.reader.pdf;
            DigitalSignatureHandler.ForDocument(pdf, new PdfSharpDefaultSigner(externalSignature.GetCertificate(), digest), options);
            pdf.Save(sap.stamper.os, true);
        }
    }
}
