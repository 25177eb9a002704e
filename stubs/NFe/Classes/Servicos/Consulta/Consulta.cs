// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Consulta), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Flags;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Evento;

namespace NFe.Classes.Servicos.Consulta
{
    [XmlRoot("consSitNFe", Namespace = Portal.Ns)]
    public class consSitNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string xServ { get; set; }
        public string chNFe { get; set; }
    }

    [XmlRoot("retConsSitNFe", Namespace = Portal.Ns)]
    public class retConsSitNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        [XmlIgnore] public DateTimeOffset dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => Portal.Data(dhRecbto); set => dhRecbto = Portal.Data(value); }
        public string chNFe { get; set; }
        public protNFe protNFe { get; set; }
        [XmlElement("procEventoNFe")] public List<procEventoNFe> procEventoNFe { get; set; }
    }

    [XmlRoot("procEventoNFe", Namespace = Portal.Ns)]
    public class procEventoNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public evento evento { get; set; }
        public retEvento retEvento { get; set; }
    }
}
