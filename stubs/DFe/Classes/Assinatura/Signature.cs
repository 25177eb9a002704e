// Stand-in for the outside DF-e library (DFe.Classes.Assinatura): written from WelvaRa's calls only.
// The XML-DSig element is kept whole, so that it is written back exactly as it was signed.
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DFe.Classes.Assinatura
{
    public class Signature : IXmlSerializable
    {
        public const string Ns = "http://www.w3.org/2000/09/xmldsig#";

        public XmlElement Xml { get; private set; }
        public SignedInfo SignedInfo { get; private set; }

        public Signature() { }

        public Signature(XmlElement xml) => Carregar(xml);

        private void Carregar(XmlElement xml)
        {
            Xml = xml;
            var ns = new XmlNamespaceManager(xml.OwnerDocument.NameTable);
            ns.AddNamespace("ds", Ns);
            SignedInfo = new SignedInfo
            {
                Reference = new Reference { DigestValue = xml.SelectSingleNode("ds:SignedInfo/ds:Reference/ds:DigestValue", ns)?.InnerText }
            };
        }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader) => Carregar((XmlElement)new XmlDocument().ReadNode(reader));

        public void WriteXml(XmlWriter writer)
        {
            foreach (XmlNode filho in Xml.ChildNodes)
                filho.WriteTo(writer);
        }
    }

    public class SignedInfo
    {
        public Reference Reference { get; set; }
    }

    public class Reference
    {
        public string DigestValue { get; set; }
    }
}
