// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno.MDFeRetRecepcao.Sincrono), written from WelvaRa's calls.
using System.Xml.Serialization;
using DFe.Classes.Flags;

namespace MDFe.Classes.Retorno.MDFeRetRecepcao.Sincrono
{
    /// <summary>
    /// The answer's cUF is left out in this stub.
    /// </summary>
    [XmlRoot("retMDFe", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeRetMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("tpAmb")] public TipoAmbiente TpAmb { get; set; }
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
        [XmlElement("protMDFe")] public MDFeProtMDFe ProtMdFe { get; set; }
    }
}
