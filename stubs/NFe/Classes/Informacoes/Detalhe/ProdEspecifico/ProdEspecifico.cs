// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.ProdEspecifico), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Entidades;

namespace NFe.Classes.Informacoes.Detalhe.ProdEspecifico
{
    public abstract class ProdutoEspecifico
    {
    }

    /// <summary>
    /// This stub lacks the CIDE and encerrante groups of the library's comb.
    /// </summary>
    public class comb : ProdutoEspecifico
    {
        public string cProdANP { get; set; }
        public string descANP { get; set; }
        public decimal? pGLP { get; set; }
        public decimal? pGNn { get; set; }
        public decimal? pGNi { get; set; }
        public decimal? vPart { get; set; }
        public string CODIF { get; set; }
        public decimal? qTemp { get; set; }
        public string UFCons { get; set; }
        [XmlElement("origComb")] public List<origComb> origComb { get; set; }
    }

    public class origComb
    {
        public int indImport { get; set; }
        [XmlIgnore] public Estado cUFOrig { get; set; }
        [XmlElement("cUFOrig")] public int ProxycUFOrig { get => (int)cUFOrig; set => cUFOrig = (Estado)value; }
        public decimal pOrig { get; set; }
    }
}
