// Stand-in for the outside NF-e library (NFe.Classes.Protocolo), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;
using DFe.Classes.Flags;

namespace NFe.Classes.Protocolo
{
    [XmlRoot("protNFe", Namespace = Portal.Ns)]
    public class protNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public infProt infProt { get; set; }
    }

    public class infProt
    {
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public string chNFe { get; set; }
        [XmlIgnore] public DateTimeOffset dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => Portal.Data(dhRecbto); set => dhRecbto = Portal.Data(value); }
        public string nProt { get; set; }
        public string digVal { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
    }
}
