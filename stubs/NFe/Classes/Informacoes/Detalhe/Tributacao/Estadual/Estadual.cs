// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual), written from WelvaRa's calls.
using System.Xml.Serialization;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos;

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual
{
    public class ICMS
    {
        [XmlElement("ICMS00", typeof(ICMS00))]
        [XmlElement("ICMS02", typeof(ICMS02))]
        [XmlElement("ICMS10", typeof(ICMS10))]
        [XmlElement("ICMS15", typeof(ICMS15))]
        [XmlElement("ICMS20", typeof(ICMS20))]
        [XmlElement("ICMS30", typeof(ICMS30))]
        [XmlElement("ICMS40", typeof(ICMS40))]
        [XmlElement("ICMS51", typeof(ICMS51))]
        [XmlElement("ICMS53", typeof(ICMS53))]
        [XmlElement("ICMS60", typeof(ICMS60))]
        [XmlElement("ICMS61", typeof(ICMS61))]
        [XmlElement("ICMS70", typeof(ICMS70))]
        [XmlElement("ICMS90", typeof(ICMS90))]
        [XmlElement("ICMSPart", typeof(ICMSPart))]
        [XmlElement("ICMSST", typeof(ICMSST))]
        [XmlElement("ICMSSN101", typeof(ICMSSN101))]
        [XmlElement("ICMSSN102", typeof(ICMSSN102))]
        [XmlElement("ICMSSN201", typeof(ICMSSN201))]
        [XmlElement("ICMSSN202", typeof(ICMSSN202))]
        [XmlElement("ICMSSN500", typeof(ICMSSN500))]
        [XmlElement("ICMSSN900", typeof(ICMSSN900))]
        public ICMSBasico TipoICMS { get; set; }
    }

    /// <summary>
    /// These are plain auto-properties with no ShouldSerialize methods. A null nullable field is
    /// written by XmlSerializer as an xsi:nil element, where the library leaves it out. Amounts and
    /// rates are also stored as given, whereas the library's setters round them, two places for
    /// amounts and four for rates. The same holds for every ICMS class below.
    /// </summary>
    public class ICMS00 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
    }

    public class ICMS02 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? qBCMono { get; set; }
        public decimal adRemICMS { get; set; }
        public decimal vICMSMono { get; set; }
    }

    public class ICMS10 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public decimal? vBCFCP { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? vICMSSTDeson { get; set; }
        public MotivoDesoneracaoIcmsSt? motDesICMSST { get; set; }
    }

    public class ICMS15 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? qBCMono { get; set; }
        public decimal adRemICMS { get; set; }
        public decimal vICMSMono { get; set; }
        public decimal? qBCMonoReten { get; set; }
        public decimal adRemICMSReten { get; set; }
        public decimal vICMSMonoReten { get; set; }
        public decimal? pRedAdRem { get; set; }
        public int? motRedAdRem { get; set; }
    }

    public class ICMS20 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal pRedBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public decimal? vBCFCP { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public decimal? vICMSDeson { get; set; }
        public MotivoDesoneracaoIcms? motDesICMS { get; set; }
        public DeduzDesoneracaoNoProduto? indDeduzDeson { get; set; }
    }

    public class ICMS30 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? vICMSDeson { get; set; }
        public MotivoDesoneracaoIcms? motDesICMS { get; set; }
        public DeduzDesoneracaoNoProduto? indDeduzDeson { get; set; }
    }

    public class ICMS40 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? vICMSDeson { get; set; }
        public MotivoDesoneracaoIcms? motDesICMS { get; set; }
        public DeduzDesoneracaoNoProduto? indDeduzDeson { get; set; }
    }

    /// <summary>
    /// Almost every field here is nullable, so an ICMS51 with only orig and CST set still writes
    /// each of the other elements as xsi:nil in this stub. The library omits them.
    /// </summary>
    public class ICMS51 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms? modBC { get; set; }
        public decimal? pRedBC { get; set; }
        public string cBenefRBC { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pICMS { get; set; }
        public decimal? vICMSOp { get; set; }
        public decimal? pDif { get; set; }
        public decimal? vICMSDif { get; set; }
        public decimal? vICMS { get; set; }
        public decimal? vBCFCP { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public decimal? vFCPDif { get; set; }
        public decimal? vFCPEfet { get; set; }
    }

    public class ICMS53 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? qBCMono { get; set; }
        public decimal? adRemICMS { get; set; }
        public decimal? vICMSMonoOp { get; set; }
        public decimal? pDif { get; set; }
        public decimal? vICMSMonoDif { get; set; }
        public decimal? vICMSMono { get; set; }
        public decimal? qBCMonoDif { get; set; }
        public decimal? adRemICMSDif { get; set; }
    }

    public class ICMS60 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? vBCSTRet { get; set; }
        public decimal? pST { get; set; }
        public decimal? vICMSSubstituto { get; set; }
        public decimal? vICMSSTRet { get; set; }
        public decimal? vBCFCPSTRet { get; set; }
        public decimal? pFCPSTRet { get; set; }
        public decimal? vFCPSTRet { get; set; }
        public decimal? pRedBCEfet { get; set; }
        public decimal? vBCEfet { get; set; }
        public decimal? pICMSEfet { get; set; }
        public decimal? vICMSEfet { get; set; }
    }

    public class ICMS61 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal? qBCMonoRet { get; set; }
        public decimal? adRemICMSRet { get; set; }
        public decimal? vICMSMonoRet { get; set; }
    }

    public class ICMS70 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal pRedBC { get; set; }
        public decimal vBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public decimal? vBCFCP { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? vICMSDeson { get; set; }
        public MotivoDesoneracaoIcms? motDesICMS { get; set; }
        public DeduzDesoneracaoNoProduto? indDeduzDeson { get; set; }
        public decimal? vICMSSTDeson { get; set; }
        public MotivoDesoneracaoIcmsSt? motDesICMSST { get; set; }
    }

    /// <summary>
    /// As with ICMS51, the nullable base, ST and desoneração fields come out as xsi:nil elements
    /// when unset, instead of being left out as in the library.
    /// </summary>
    public class ICMS90 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms? modBC { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pRedBC { get; set; }
        public decimal? pICMS { get; set; }
        public decimal? vICMS { get; set; }
        public decimal? vBCFCP { get; set; }
        public decimal? pFCP { get; set; }
        public decimal? vFCP { get; set; }
        public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal? vBCST { get; set; }
        public decimal? pICMSST { get; set; }
        public decimal? vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? vICMSDeson { get; set; }
        public MotivoDesoneracaoIcms? motDesICMS { get; set; }
        public DeduzDesoneracaoNoProduto? indDeduzDeson { get; set; }
        public decimal? vICMSSTDeson { get; set; }
        public MotivoDesoneracaoIcmsSt? motDesICMSST { get; set; }
    }

    public class ICMSPart : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public DeterminacaoBaseIcms modBC { get; set; }
        public decimal vBC { get; set; }
        public decimal? pRedBC { get; set; }
        public decimal pICMS { get; set; }
        public decimal vICMS { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal pBCOp { get; set; }
        public string UFST { get; set; }
    }

    public class ICMSST : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csticms CST { get; set; }
        public decimal vBCSTRet { get; set; }
        public decimal? pST { get; set; }
        public decimal? vICMSSubstituto { get; set; }
        public decimal vICMSSTRet { get; set; }
        public decimal? vBCFCPSTRet { get; set; }
        public decimal? pFCPSTRet { get; set; }
        public decimal? vFCPSTRet { get; set; }
        public decimal vBCSTDest { get; set; }
        public decimal vICMSSTDest { get; set; }
        public decimal? pRedBCEfet { get; set; }
        public decimal? vBCEfet { get; set; }
        public decimal? pICMSEfet { get; set; }
        public decimal? vICMSEfet { get; set; }
    }

    public class ICMSSN101 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public decimal pCredSN { get; set; }
        public decimal vCredICMSSN { get; set; }
    }

    public class ICMSSN102 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
    }

    public class ICMSSN201 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal pCredSN { get; set; }
        public decimal vCredICMSSN { get; set; }
    }

    public class ICMSSN202 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcmsSt modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal vBCST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
    }

    public class ICMSSN500 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public decimal? vBCSTRet { get; set; }
        public decimal? pST { get; set; }
        public decimal? vICMSSubstituto { get; set; }
        public decimal? vICMSSTRet { get; set; }
        public decimal? vBCFCPSTRet { get; set; }
        public decimal? pFCPSTRet { get; set; }
        public decimal? vFCPSTRet { get; set; }
        public decimal? pRedBCEfet { get; set; }
        public decimal? vBCEfet { get; set; }
        public decimal? pICMSEfet { get; set; }
        public decimal? vICMSEfet { get; set; }
    }

    /// <summary>
    /// Unset nullable fields, including pCredSN and vCredICMSSN, are written as xsi:nil here rather
    /// than omitted as in the library.
    /// </summary>
    public class ICMSSN900 : ICMSBasico
    {
        public OrigemMercadoria orig { get; set; }
        public Csosnicms CSOSN { get; set; }
        public DeterminacaoBaseIcms? modBC { get; set; }
        public decimal? vBC { get; set; }
        public decimal? pRedBC { get; set; }
        public decimal? pICMS { get; set; }
        public decimal? vICMS { get; set; }
        public DeterminacaoBaseIcmsSt? modBCST { get; set; }
        public decimal? pMVAST { get; set; }
        public decimal? pRedBCST { get; set; }
        public decimal? vBCST { get; set; }
        public decimal? pICMSST { get; set; }
        public decimal? vICMSST { get; set; }
        public decimal? vBCFCPST { get; set; }
        public decimal? pFCPST { get; set; }
        public decimal? vFCPST { get; set; }
        public decimal? pCredSN { get; set; }
        public decimal? vCredICMSSN { get; set; }
    }

    public class ICMSUFDest
    {
        public decimal vBCUFDest { get; set; }
        public decimal? vBCFCPUFDest { get; set; }
        public decimal? pFCPUFDest { get; set; }
        public decimal pICMSUFDest { get; set; }
        public decimal pICMSInter { get; set; }
        public decimal pICMSInterPart { get; set; }
        public decimal? vFCPUFDest { get; set; }
        public decimal vICMSUFDest { get; set; }
        public decimal vICMSUFRemet { get; set; }
    }
}
