// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.Tributacao.Federal), written from WelvaRa's calls.
using System.Xml.Serialization;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos;

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// qSelo has no ShouldSerialize method, so when it is null it is written as xsi:nil instead of
    /// being omitted as in the library.
    /// </summary>
    public class IPI
    {
        public string CNPJProd { get; set; }
        public string cSelo { get; set; }
        public int? qSelo { get; set; }
        public int cEnq { get; set; }
        [XmlElement("IPITrib", typeof(IPITrib))]
        [XmlElement("IPINT", typeof(IPINT))]
        public IPIBasico TipoIPI { get; set; }
    }

    /// <summary>
    /// The library's IPITrib writes either the vBC/pIPI pair or the qUnid/vUnid pair and drops
    /// whichever is null. Here both pairs are always written, and any null ones come out as
    /// xsi:nil.
    /// </summary>
    public class IPITrib : IPIBasico
    {
        public CSTIPI CST { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pIPI { get; set; }
        public decimal? qUnid { get; set; }
        public decimal? vUnid { get; set; }
        public decimal vIPI { get; set; }
    }

    public class IPINT : IPIBasico
    {
        public CSTIPI CST { get; set; }
    }

    /// <summary>
    /// Values are stored unrounded, unlike the library's setters, which round them on assignment.
    /// </summary>
    public class II
    {
        public decimal vBC { get; set; }
        public decimal vDespAdu { get; set; }
        public decimal vII { get; set; }
        public decimal vIOF { get; set; }
    }

    public class PIS
    {
        [XmlElement("PISAliq", typeof(PISAliq))]
        [XmlElement("PISQtde", typeof(PISQtde))]
        [XmlElement("PISNT", typeof(PISNT))]
        [XmlElement("PISOutr", typeof(PISOutr))]
        public PISBasico TipoPIS { get; set; }
    }

    public class PISAliq : PISBasico
    {
        public CSTPIS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pPIS { get; set; }
        public decimal vPIS { get; set; }
    }

    public class PISQtde : PISBasico
    {
        public CSTPIS CST { get; set; }
        public decimal qBCProd { get; set; }
        public decimal vAliqProd { get; set; }
        public decimal vPIS { get; set; }
    }

    public class PISNT : PISBasico
    {
        public CSTPIS CST { get; set; }
    }

    /// <summary>
    /// Unset nullable fields come out as xsi:nil elements here, where the library omits them. The
    /// same holds for PISST and for the COFINS classes below.
    /// </summary>
    public class PISOutr : PISBasico
    {
        public CSTPIS CST { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pPIS { get; set; }
        public decimal? qBCProd { get; set; }
        public decimal? vAliqProd { get; set; }
        public decimal? vPIS { get; set; }
    }

    public class PISST
    {
        public decimal? vBC { get; set; }
        public decimal? pPIS { get; set; }
        public decimal? qBCProd { get; set; }
        public decimal? vAliqProd { get; set; }
        public decimal? vPIS { get; set; }
        public IndSomaPISST indSomaPISST { get; set; }
    }

    public class COFINS
    {
        [XmlElement("COFINSAliq", typeof(COFINSAliq))]
        [XmlElement("COFINSQtde", typeof(COFINSQtde))]
        [XmlElement("COFINSNT", typeof(COFINSNT))]
        [XmlElement("COFINSOutr", typeof(COFINSOutr))]
        public COFINSBasico TipoCOFINS { get; set; }
    }

    public class COFINSAliq : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
        public decimal vBC { get; set; }
        public decimal pCOFINS { get; set; }
        public decimal vCOFINS { get; set; }
    }

    public class COFINSQtde : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
        public decimal qBCProd { get; set; }
        public decimal vAliqProd { get; set; }
        public decimal vCOFINS { get; set; }
    }

    public class COFINSNT : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
    }

    public class COFINSOutr : COFINSBasico
    {
        public CSTCOFINS CST { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pCOFINS { get; set; }
        public decimal? qBCProd { get; set; }
        public decimal? vAliqProd { get; set; }
        public decimal? vCOFINS { get; set; }
    }

    public class COFINSST
    {
        public decimal? vBC { get; set; }
        public decimal? pCOFINS { get; set; }
        public decimal? qBCProd { get; set; }
        public decimal? vAliqProd { get; set; }
        public decimal? vCOFINS { get; set; }
        public IndSomaCOFINSST indSomaCOFINSST { get; set; }
    }
}
