// Stand-in for the outside DF-e library (DFe.Utils): enveloped XML-DSig (C14N, RSA-SHA1) of the element with the given Id.
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using DFe.Classes.Assinatura;
using Signature = DFe.Classes.Assinatura.Signature;

namespace DFe.Utils
{
    public static class AssinaturaDigital
    {
        /// <summary>Assina o elemento de atributo Id = <paramref name="id"/> do documento serializado e devolve a assinatura.</summary>
        public static Signature Assinar<T>(T documento, string id, ConfiguracaoCertificado configuracao) =>
            Assinar(documento, id, configuracao.ObterCertificado());

        /// <summary>O mesmo, com um certificado já carregado.</summary>
        public static Signature Assinar<T>(T documento, string id, X509Certificate2 certificado)
        {
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.LoadXml(FuncoesXml.ClasseParaXmlString(documento));

            var signedXml = new SignedXml(xml) { SigningKey = certificado.GetRSAPrivateKey() };
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            var referencia = new System.Security.Cryptography.Xml.Reference("#" + id) { DigestMethod = SignedXml.XmlDsigSHA1Url };
            referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referencia.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(referencia);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();
            return new Signature(signedXml.GetXml());
        }

        /// <summary>Confere cada assinatura do XML com o certificado que ela própria leva.</summary>
        public static bool Verificar(string xmlAssinado)
        {
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.LoadXml(xmlAssinado);
            var assinaturas = xml.GetElementsByTagName("Signature", Signature.Ns).Cast<XmlElement>().ToList();
            if (assinaturas.Count == 0) return false;
            foreach (var assinatura in assinaturas)
            {
                var signedXml = new SignedXml(xml);
                signedXml.LoadXml(assinatura);
                var certificado = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
                if (certificado == null || !signedXml.CheckSignature(certificado, true)) return false;
            }
            return true;
        }
    }
}
