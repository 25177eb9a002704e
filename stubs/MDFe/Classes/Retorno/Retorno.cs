// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;
using DFe.Classes.Flags;
using MDFe.Classes.Retorno.MDFeEvento;
using MDFeDoc = MDFe.Classes.Informacoes.MDFe;

namespace MDFe.Classes.Retorno
{
    [XmlRoot("mdfeProc", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeProcMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; }
        [XmlElement("MDFe")] public MDFeDoc MDFe { get; set; }
        [XmlElement("protMDFe")] public MDFeProtMDFe ProtMDFe { get; set; }
    }

    public class MDFeProtMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("infProt")] public MDFeInfProtMDFe InfProt { get; set; }
    }

    public class MDFeInfProtMDFe
    {
        [XmlElement("tpAmb")] public TipoAmbiente TpAmb { get; set; }
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("chMDFe")] public string ChMDFe { get; set; }
        [XmlIgnore] public DateTime DhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => DhRecbto.ToString("yyyy-MM-ddTHH:mm:sszzz"); set => DhRecbto = DateTime.Parse(value); }
        [XmlElement("nProt")] public string NProt { get; set; }
        [XmlElement("digVal")] public string DigVal { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
    }

    public class MDFeProcEventoMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        /// <summary>
        /// In the layout, procEventoMDFe also carries the signed eventoMDFe request, which this
        /// stub leaves out.
        /// </summary>
        [XmlElement("retEventoMDFe")] public MDFeRetEventoMDFe RetEventoMDFe { get; set; }
    }
}
