// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Status), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;
using DFe.Classes.Flags;

namespace NFe.Classes.Servicos.Status
{
    [XmlRoot("consStatServ", Namespace = Portal.Ns)]
    public class consStatServ
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public int cUF { get; set; }
        public string xServ { get; set; }
    }

    [XmlRoot("retConsStatServ", Namespace = Portal.Ns)]
    public class retConsStatServ
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        [XmlIgnore] public DateTimeOffset dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => Portal.Data(dhRecbto); set => dhRecbto = Portal.Data(value); }
    }
}
