// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno.MDFeConsultaProtocolo), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MDFe.Classes.Retorno.MDFeConsultaProtocolo
{
    /// <summary>
    /// The answer's tpAmb and cUF are not read by this stub.
    /// </summary>
    [XmlRoot("retConsSitMDFe", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeRetConsSitMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
        [XmlElement("protMDFe")] public MDFeProtMDFe ProtMDFe { get; set; }
        [XmlElement("procEventoMDFe")] public List<MDFeProcEventoMDFe> ProcEventoMDFe { get; set; } = new List<MDFeProcEventoMDFe>();
    }
}
