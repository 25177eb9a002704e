// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Identificacao), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using NFe.Classes.Informacoes.Identificacao.Tipos;

namespace NFe.Classes.Informacoes.Identificacao
{
    public class ide
    {
        [XmlIgnore] public Estado cUF { get; set; }
        [XmlElement("cUF")] public int ProxycUF { get => (int)cUF; set => cUF = (Estado)value; }
        public string cNF { get; set; }
        public string natOp { get; set; }
        public ModeloDocumento mod { get; set; }
        public int serie { get; set; }
        public long nNF { get; set; }
        [XmlIgnore] public DateTimeOffset dhEmi { get; set; }
        [XmlElement("dhEmi")] public string ProxyDhEmi { get => Portal.Data(dhEmi); set => dhEmi = Portal.Data(value); }
        [XmlIgnore] public DateTimeOffset? dhSaiEnt { get; set; }
        [XmlElement("dhSaiEnt")] public string ProxyDhSaiEnt { get => Portal.Data(dhSaiEnt); set => dhSaiEnt = Portal.Data(value); }
        public TipoNFe tpNF { get; set; }
        public DestinoOperacao idDest { get; set; }
        public long cMunFG { get; set; }
        public TipoImpressao tpImp { get; set; }
        public TipoEmissao tpEmis { get; set; }
        public int cDV { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public FinalidadeNFe finNFe { get; set; }
        public ConsumidorFinal indFinal { get; set; }
        public PresencaComprador indPres { get; set; }
        public ProcessoEmissao procEmi { get; set; }
        public string verProc { get; set; }
        [XmlIgnore] public DateTimeOffset? dhCont { get; set; }
        [XmlElement("dhCont")] public string ProxyDhCont { get => Portal.Data(dhCont); set => dhCont = Portal.Data(value); }
        public string xJust { get; set; }
        [XmlElement("NFref")] public List<NFref> NFref { get; set; }
    }

    public class NFref
    {
        public string refNFe { get; set; }
        public refNF refNF { get; set; }
        public refNFP refNFP { get; set; }
    }

    public class refNF
    {
        [XmlIgnore] public Estado cUF { get; set; }
        [XmlElement("cUF")] public int ProxycUF { get => (int)cUF; set => cUF = (Estado)value; }
        public string AAMM { get; set; }
        public string CNPJ { get; set; }
        public refMod mod { get; set; }
        public int serie { get; set; }
        public int nNF { get; set; }
    }

    public class refNFP
    {
        [XmlIgnore] public Estado cUF { get; set; }
        [XmlElement("cUF")] public int ProxycUF { get => (int)cUF; set => cUF = (Estado)value; }
        public string AAMM { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string IE { get; set; }
        public string mod { get; set; }
        public int serie { get; set; }
        public int nNF { get; set; }
    }
}
