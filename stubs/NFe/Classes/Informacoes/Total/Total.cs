// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Total), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Total
{
    public class total
    {
        public ICMSTot ICMSTot { get; set; }
        public ISSQNtot ISSQNtot { get; set; }
        public retTrib retTrib { get; set; }
        public IBSCBSTot IBSCBSTot { get; set; }
    }

    public class ICMSTot
    {
        public decimal vBC { get; set; }
        public decimal vICMS { get; set; }
        public decimal vICMSDeson { get; set; }
        /// <summary>
        /// This stub has no ShouldSerialize methods here, so XmlSerializer writes each null
        /// nullable total (vFCPUFDest, vICMSUFDest, vICMSUFRemet and vTotTrib) as an element marked
        /// xsi:nil, unlike the library, which omits them when they have no value.
        /// </summary>
        public decimal? vFCPUFDest { get; set; }
        public decimal? vICMSUFDest { get; set; }
        public decimal? vICMSUFRemet { get; set; }
        public decimal vFCP { get; set; }
        public decimal vBCST { get; set; }
        public decimal vST { get; set; }
        public decimal vFCPST { get; set; }
        public decimal vFCPSTRet { get; set; }
        public decimal vProd { get; set; }
        public decimal vFrete { get; set; }
        public decimal vSeg { get; set; }
        public decimal vDesc { get; set; }
        public decimal vII { get; set; }
        public decimal vIPI { get; set; }
        public decimal vIPIDevol { get; set; }
        public decimal vPIS { get; set; }
        public decimal vCOFINS { get; set; }
        public decimal vOutro { get; set; }
        public decimal vNF { get; set; }
        public decimal? vTotTrib { get; set; }
    }

    public class ISSQNtot
    {
        public decimal? vServ { get; set; }
        public decimal? vBC { get; set; }
        public decimal? vISS { get; set; }
        public decimal? vPIS { get; set; }
        public decimal? vCOFINS { get; set; }
        public string dCompet { get; set; }
        public decimal? vDeducao { get; set; }
        public decimal? vOutro { get; set; }
        public decimal? vDescIncond { get; set; }
        public decimal? vDescCond { get; set; }
        public decimal? vISSRet { get; set; }
        public RegTribISSQN? cRegTrib { get; set; }
        public bool ShouldSerializecRegTrib() => cRegTrib > 0;
    }

    public enum RegTribISSQN
    {
        [XmlEnum("1")] RTISSMicroempresaMunicipal = 1,
        [XmlEnum("2")] RTISSEstimativa = 2,
        [XmlEnum("3")] RTISSSociedadeProfissionais = 3,
        [XmlEnum("4")] RTISSCooperativa = 4,
        [XmlEnum("5")] RTISSMEI = 5,
        [XmlEnum("6")] RTISSMEEPP = 6
    }

    public class retTrib
    {
        /// <summary>
        /// Null values in this group also become xsi:nil elements in this stub, where the library
        /// leaves them out.
        /// </summary>
        public decimal? vRetPIS { get; set; }
        public decimal? vRetCOFINS { get; set; }
        public decimal? vRetCSLL { get; set; }
        public decimal? vBCIRRF { get; set; }
        public decimal? vIRRF { get; set; }
        public decimal? vBCRetPrev { get; set; }
        public decimal? vRetPrev { get; set; }
    }

    public class IBSCBSTot
    {
        public decimal vBCIBSCBS { get; set; }
        public gIBSTotal gIBS { get; set; }
        public gCBSTotal gCBS { get; set; }
    }

    public class gIBSTotal
    {
        public gIBSUFTotal gIBSUF { get; set; }
        public gIBSMunTotal gIBSMun { get; set; }
        public decimal vIBS { get; set; }
    }

    public class gIBSUFTotal
    {
        public decimal vDif { get; set; }
        public decimal vDevTrib { get; set; }
        public decimal vIBSUF { get; set; }
    }

    public class gIBSMunTotal
    {
        public decimal vDif { get; set; }
        public decimal vDevTrib { get; set; }
        public decimal vIBSMun { get; set; }
    }

    public class gCBSTotal
    {
        public decimal vCBS { get; set; }
    }
}
