// Stand-in for the outside NF-e library (NFe.Classes), written from WelvaRa's calls.
using System;
using System.Globalization;
using System.Xml.Serialization;
using DFe.Classes.Assinatura;
using NFe.Classes.Informacoes;
using NFe.Classes.Protocolo;

namespace NFe.Classes
{
    internal static class Portal
    {
        internal const string Ns = "http://www.portalfiscal.inf.br/nfe";

        internal static string Data(DateTimeOffset? data) => data?.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        internal static DateTimeOffset Data(string texto) => DateTimeOffset.Parse(texto, CultureInfo.InvariantCulture);
    }

    [XmlRoot("NFe", Namespace = Portal.Ns)]
    public class NFe
    {
        public infNFe infNFe { get; set; }
        public infNFeSupl infNFeSupl { get; set; }
        [XmlElement(Namespace = Signature.Ns)] public Signature Signature { get; set; }
    }

    public class infNFeSupl
    {
        public string qrCode { get; set; }
        public string urlChave { get; set; }
    }

    [XmlRoot("nfeProc", Namespace = Portal.Ns)]
    public class nfeProc
    {
        [XmlAttribute] public string versao { get; set; }
        public NFe NFe { get; set; }
        public protNFe protNFe { get; set; }
    }
}
