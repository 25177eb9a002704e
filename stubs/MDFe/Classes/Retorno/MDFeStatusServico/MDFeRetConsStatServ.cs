// Stand-in for the outside MDF-e library (MDFe.Classes.Retorno.MDFeStatusServico), written from WelvaRa's calls.
using System;
using System.Xml.Serialization;

namespace MDFe.Classes.Retorno.MDFeStatusServico
{
    /// <summary>
    /// This stub does not read tpAmb, cUF, tMed, dhRetorno or xObs.
    /// </summary>
    [XmlRoot("retConsStatServMDFe", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFeRetConsStatServ
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlElement("verAplic")] public string VerAplic { get; set; }
        [XmlElement("cStat")] public int CStat { get; set; }
        [XmlElement("xMotivo")] public string XMotivo { get; set; }
        [XmlIgnore] public DateTime DhRecbto { get; set; }
        [XmlElement("dhRecbto")] public string ProxyDhRecbto { get => DhRecbto.ToString("yyyy-MM-ddTHH:mm:sszzz"); set => DhRecbto = DateTime.Parse(value); }
    }
}
