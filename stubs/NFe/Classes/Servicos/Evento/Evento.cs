// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Evento), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Assinatura;
using DFe.Classes.Flags;
using NFe.Classes.Servicos.Tipos;

namespace NFe.Classes.Servicos.Evento
{
    [XmlRoot("envEvento", Namespace = Portal.Ns)]
    public class envEvento
    {
        [XmlAttribute] public string versao { get; set; }
        public string idLote { get; set; }
        [XmlElement("evento")] public List<evento> evento { get; set; }
    }

    [XmlRoot("evento", Namespace = Portal.Ns)]
    public class evento
    {
        [XmlAttribute] public string versao { get; set; }
        public infEventoEnv infEvento { get; set; }
        [XmlElement(Namespace = Signature.Ns)] public Signature Signature { get; set; }
    }

    public class infEventoEnv
    {
        [XmlAttribute] public string Id { get; set; }
        public int cOrgao { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string chNFe { get; set; }
        [XmlIgnore] public DateTimeOffset dhEvento { get; set; }
        [XmlElement("dhEvento")] public string ProxyDhEvento { get => Portal.Data(dhEvento); set => dhEvento = Portal.Data(value); }
        public NFeTipoEvento tpEvento { get; set; }
        public int nSeqEvento { get; set; }
        public string verEvento { get; set; }
        public detEvento detEvento { get; set; }
    }

    public class detEvento
    {
        [XmlAttribute] public string versao { get; set; }
        public string descEvento { get; set; }
        public string nProt { get; set; }
        public string xJust { get; set; }
        public string xCorrecao { get; set; }
        public string xCondUso { get; set; }
    }

    [XmlRoot("retEnvEvento", Namespace = Portal.Ns)]
    public class retEnvEvento
    {
        [XmlAttribute] public string versao { get; set; }
        public string idLote { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cOrgao { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        [XmlElement("retEvento")] public List<retEvento> retEvento { get; set; }
    }

    public class retEvento
    {
        [XmlAttribute] public string versao { get; set; }
        public infEventoRet infEvento { get; set; }
    }

    public class infEventoRet
    {
        public TipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cOrgao { get; set; }
        public int cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        public NFeTipoEvento? tpEvento { get; set; }
        public string xEvento { get; set; }
        public int? nSeqEvento { get; set; }
        [XmlIgnore] public DateTime dhRegEvento { get; set; }
        [XmlElement("dhRegEvento")] public string ProxydhRegEvento { get => Portal.Data(new DateTimeOffset(dhRegEvento)); set => dhRegEvento = Portal.Data(value).DateTime; }
        public string nProt { get; set; }
    }
}
