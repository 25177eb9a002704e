// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Inutilizacao), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;
using DFe.Classes.Assinatura;
using DFe.Classes.Flags;

namespace NFe.Classes.Servicos.Inutilizacao
{
    [XmlRoot("inutNFe", Namespace = Portal.Ns)]
    public class inutNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public infInutEnv infInut { get; set; }
        [XmlElement(Namespace = Signature.Ns)] public Signature Signature { get; set; }
    }

    public class infInutEnv
    {
        [XmlAttribute] public string Id { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string xServ { get; set; }
        public int cUF { get; set; }
        public int ano { get; set; }
        public string CNPJ { get; set; }
        public ModeloDocumento mod { get; set; }
        public int serie { get; set; }
        public int nNFIni { get; set; }
        public int nNFFin { get; set; }
        public string xJust { get; set; }
    }

    [XmlRoot("retInutNFe", Namespace = Portal.Ns)]
    public class retInutNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public infInutRet infInut { get; set; }
    }

    public class infInutRet
    {
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        public int? ano { get; set; }
        public string CNPJ { get; set; }
        public ModeloDocumento? mod { get; set; }
        public int? serie { get; set; }
        public int? nNFIni { get; set; }
        public int? nNFFin { get; set; }
        [XmlIgnore] public DateTime? dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => dhRecbto == null ? null : Portal.Data(new DateTimeOffset(dhRecbto.Value)); set => dhRecbto = Portal.Data(value).DateTime; }
        public string nProt { get; set; }
    }
}
