// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno.MDFeConsultaNaoEncerrado), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MDFe.Classes.Retorno.MDFeConsultaNaoEncerrado
{
    /// <summary>
    /// The layout's tpAmb and cUF answer elements are not modelled in this stub.
    /// </summary>
    [XmlRoot("retConsMDFeNaoEnc", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeRetConsMDFeNao
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
        [XmlElement("infMDFe")] public List<MDFeRetConsMDFeNaoInfMDFe> InfMDFe { get; set; } = new List<MDFeRetConsMDFeNaoInfMDFe>();
    }

    public class MDFeRetConsMDFeNaoInfMDFe
    {
        [XmlElement("chMDFe")] public string ChMDFe { get; set; }
        [XmlElement("nProt")] public string NProt { get; set; }
    }
}
