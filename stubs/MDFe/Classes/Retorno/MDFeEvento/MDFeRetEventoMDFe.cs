// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno.MDFeEvento), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;

namespace MDFe.Classes.Retorno.MDFeEvento
{
    /// <summary>
    /// The event answer's tpAmb and cOrgao are not modelled in this stub.
    /// </summary>
    [XmlRoot("retEventoMDFe", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeRetEventoMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("infEvento")] public MDFeRetInfEvento InfEvento { get; set; }
    }

    public class MDFeRetInfEvento
    {
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
        [XmlElement("chMDFe")] public string ChMDFe { get; set; }
        [XmlElement("tpEvento")] public string TpEvento { get; set; }
        [XmlElement("xEvento")] public string XEvento { get; set; }
        [XmlElement("nSeqEvento")] public int NSeqEvento { get; set; }
        [XmlIgnore] public DateTime? DhRegEvento { get; set; }
        [XmlElement("dhRegEvento")] public string ProxyDhRegEvento { get => DhRegEvento?.ToString("yyyy-MM-ddTHH:mm:sszzz"); set => DhRegEvento = DateTime.Parse(value); }
        [XmlElement("nProt")] public string NProt { get; set; }
    }
}
