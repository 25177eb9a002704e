// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;
using NFe.Classes.Informacoes.Detalhe.ProdEspecifico;
using NFe.Classes.Informacoes.Detalhe.Tributacao;

namespace NFe.Classes.Informacoes.Detalhe
{
    public class det
    {
        [XmlAttribute] public int nItem { get; set; }
        public prod prod { get; set; }
        public imposto imposto { get; set; }
        public impostoDevol impostoDevol { get; set; }
        public string infAdProd { get; set; }
    }

    /// <summary>
    /// This stub has no DI or detExport lists, both of which the library's prod carries.
    /// </summary>
    public class prod
    {
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string CEST { get; set; }
        public string EXTIPI { get; set; }
        public int CFOP { get; set; }
        public string uCom { get; set; }
        public decimal qCom { get; set; }
        public decimal vUnCom { get; set; }
        public decimal vProd { get; set; }
        public string cEANTrib { get; set; }
        public string uTrib { get; set; }
        public decimal qTrib { get; set; }
        public decimal vUnTrib { get; set; }
        public decimal? vFrete { get; set; }
        public decimal? vSeg { get; set; }
        public decimal? vDesc { get; set; }
        public decimal? vOutro { get; set; }
        public IndicadorTotal indTot { get; set; }
        public string xPed { get; set; }
        public int? nItemPed { get; set; }
        /// <summary>
        /// Only comb is mapped here, whereas the library also maps the vehicle, medicine and weapon
        /// groups to this same property.
        /// </summary>
        [XmlElement("comb", typeof(comb))] public List<ProdutoEspecifico> ProdutoEspecifico { get; set; }
    }

    public enum IndicadorTotal
    {
        [XmlEnum("0")] ValorDoItemNaoCompoeTotalNF = 0,
        [XmlEnum("1")] ValorDoItemCompoeTotalNF = 1
    }

    public class impostoDevol
    {
        public decimal pDevol { get; set; }
        public IPIDevolvido IPI { get; set; }
    }

    public class IPIDevolvido
    {
        public decimal vIPIDevol { get; set; }
    }
}
