// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Observacoes), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Observacoes
{
    public class infAdic
    {
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
        [XmlElement("obsCont")] public List<obsCont> obsCont { get; set; }
    }

    public class obsCont
    {
        [XmlAttribute] public string xCampo { get; set; }
        public string xTexto { get; set; }
    }
}
