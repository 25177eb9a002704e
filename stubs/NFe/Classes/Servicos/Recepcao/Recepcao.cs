// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Recepcao), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Flags;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Tipos;

namespace NFe.Classes.Servicos.Recepcao
{
    [XmlRoot("enviNFe", Namespace = Portal.Ns)]
    public class enviNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public string idLote { get; set; }
        public IndicadorSincronizacao indSinc { get; set; }
        [XmlElement("NFe")] public List<NFe> NFe { get; set; }
    }

    [XmlRoot("retEnviNFe", Namespace = Portal.Ns)]
    public class retEnviNFe
    {
        [XmlAttribute] public string versao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        [XmlIgnore] public DateTimeOffset dhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => Portal.Data(dhRecbto); set => dhRecbto = Portal.Data(value); }
        public protNFe protNFe { get; set; }
    }
}
