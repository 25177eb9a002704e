// Stand-in for the outside MDF-e library (MDFe.Classes.Informacoes, MDF-e 3.00 layout), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DFe.Classes.Assinatura;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using MDFe.Classes.Flags;

namespace MDFe.Classes.Informacoes
{
    [XmlRoot("MDFe", Namespace = "http://www.portalfiscal.inf.br/mdfe")]
    public class MDFe
    {
        [XmlElement("infMDFe")] public MDFeInfMDFe InfMDFe { get; set; } = new MDFeInfMDFe();
        [XmlElement("infMDFeSupl")] public MDFeInfMDFeSupl InfMDFeSupl { get; set; }
        [XmlElement(Namespace = Signature.Ns)] public Signature Signature { get; set; }
    }

    public class MDFeInfMDFeSupl
    {
        [XmlElement("qrCodMDFe")] public string QrCodMDFe { get; set; }
    }

    public class MDFeInfMDFe
    {
        [XmlAttribute("versao")] public string Versao { get; set; } = "3.00";
        [XmlAttribute] public string Id { get; set; }
        [XmlElement("ide")] public MDFeIde Ide { get; set; } = new MDFeIde();
        [XmlElement("emit")] public MDFeEmit Emit { get; set; } = new MDFeEmit();
        [XmlElement("infModal")] public MDFeInfModal InfModal { get; set; } = new MDFeInfModal();
        [XmlElement("infDoc")] public MDFeInfDoc InfDoc { get; set; } = new MDFeInfDoc();
        [XmlElement("seg")] public List<MDFeSeg> Seg { get; set; }
        public prodPred prodPred { get; set; }
        [XmlElement("tot")] public MDFeTot Tot { get; set; } = new MDFeTot();
        [XmlElement("infAdic")] public MDFeInfAdic InfAdic { get; set; }
        public infRespTec infRespTec { get; set; }
    }

    public class MDFeIde
    {
        [XmlIgnore] public Estado CUF { get; set; }
        [XmlElement("cUF")] public int ProxyCUF { get => (int)CUF; set => CUF = (Estado)value; }
        [XmlElement("tpAmb")] public TipoAmbiente TpAmb { get; set; }
        [XmlElement("tpEmit")] public MDFeTipoEmitente TpEmit { get; set; }
        [XmlElement("tpTransp")] public MDFeTpTransp? TpTransp { get; set; }
        [XmlElement("mod")] public ModeloDocumento Mod { get; set; }
        [XmlElement("serie")] public short Serie { get; set; }
        [XmlElement("nMDF")] public long NMDF { get; set; }
        [XmlIgnore] public long CMDF { get; set; }
        [XmlElement("cMDF")] public string ProxyCMDF { get => CMDF.ToString("D8"); set => CMDF = long.Parse(value); }
        [XmlElement("cDV")] public int CDV { get; set; }
        [XmlElement("modal")] public MDFeModal Modal { get; set; }
        [XmlIgnore] public DateTime DhEmi { get; set; }
        [XmlElement("dhEmi")] public string ProxyDhEmi { get => DhEmi.ToString("yyyy-MM-ddTHH:mm:sszzz"); set => DhEmi = DateTime.Parse(value); }
        [XmlElement("tpEmis")] public MDFeTipoEmissao TpEmis { get; set; }
        [XmlElement("procEmi")] public MDFeIdentificacaoProcessoEmissao ProcEmi { get; set; }
        [XmlElement("verProc")] public string VerProc { get; set; }
        public Estado UFIni { get; set; }
        public Estado UFFim { get; set; }
        [XmlElement("infMunCarrega")] public List<MDFeInfMunCarrega> InfMunCarrega { get; set; } = new List<MDFeInfMunCarrega>();
        [XmlElement("infPercurso")] public List<MDFeInfPercurso> InfPercurso { get; set; }
    }

    public class MDFeInfMunCarrega
    {
        [XmlElement("cMunCarrega")] public string CMunCarrega { get; set; }
        [XmlElement("xMunCarrega")] public string XMunCarrega { get; set; }
    }

    public class MDFeInfPercurso
    {
        public Estado UFPer { get; set; }
    }

    public class MDFeEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        [XmlElement("xNome")] public string XNome { get; set; }
        [XmlElement("xFant")] public string XFant { get; set; }
        [XmlElement("enderEmit")] public MDFeEnderEmit EnderEmit { get; set; } = new MDFeEnderEmit();
    }

    public class MDFeEnderEmit
    {
        [XmlElement("xLgr")] public string XLgr { get; set; }
        [XmlElement("nro")] public string Nro { get; set; }
        [XmlElement("xCpl")] public string XCpl { get; set; }
        [XmlElement("xBairro")] public string XBairro { get; set; }
        [XmlElement("cMun")] public long CMun { get; set; }
        [XmlElement("xMun")] public string XMun { get; set; }
        [XmlIgnore] public long CEP { get; set; }
        [XmlElement("CEP")] public string ProxyCEP { get => CEP.ToString("D8"); set => CEP = long.Parse(value); }
        public Estado UF { get; set; }
        [XmlElement("fone")] public string Fone { get; set; }
        [XmlElement("email")] public string Email { get; set; }
    }

    public class MDFeInfModal
    {
        [XmlAttribute("versaoModal")] public MDFeVersaoModal VersaoModal { get; set; }
        /// <summary>
        /// Only the road modal rodo is mapped in this stub, while the MDF-e layout also allows
        /// aéreo, aquaviário and ferroviário objects here. XmlSerializer throws on those types
        /// because they are not declared.
        /// </summary>
        [XmlElement("rodo", typeof(MDFeRodo))] public object Modal { get; set; }
    }

    public class MDFeRodo
    {
        public MDFeInfANTT infANTT { get; set; }
        [XmlElement("veicTracao")] public MDFeVeicTracao VeicTracao { get; set; }
        [XmlElement("veicReboque")] public List<MDFeVeicReboque> VeicReboque { get; set; }
    }

    public class MDFeInfANTT
    {
        public string RNTRC { get; set; }
        [XmlElement("infCIOT")] public List<infCIOT> infCIOT { get; set; }
        [XmlElement("infContratante")] public List<infContratante> infContratante { get; set; }
        [XmlElement("infPag")] public List<infPag> infPag { get; set; }
    }

    public class infCIOT
    {
        public string CIOT { get; set; }
        public string CPF { get; set; }
        public string CNPJ { get; set; }
    }

    public class infContratante
    {
        public string CNPJ { get; set; }
    }

    public class infPag
    {
        public string CNPJ { get; set; }
        [XmlElement("Comp")] public List<Comp> Comp { get; set; }
        public decimal vContrato { get; set; }
        public indPag indPag { get; set; }
        public infBanc infBanc { get; set; }
    }

    public class Comp
    {
        public tpComp tpComp { get; set; }
        public decimal vComp { get; set; }
        public string xComp { get; set; }
    }

    public class infBanc
    {
        public string CNPJIPEF { get; set; }
    }

    public class MDFeVeicTracao
    {
        [XmlElement("placa")] public string Placa { get; set; }
        public string RENAVAM { get; set; }
        [XmlElement("tara")] public int Tara { get; set; }
        [XmlElement("capKG")] public int CapKG { get; set; }
        [XmlElement("capM3")] public int CapM3 { get; set; }
        [XmlElement("prop")] public MDFeProp Prop { get; set; }
        [XmlElement("condutor")] public List<MDFeCondutor> Condutor { get; set; }
        [XmlElement("tpRod")] public MDFeTpRod TpRod { get; set; }
        [XmlElement("tpCar")] public MDFeTpCar TpCar { get; set; }
        public Estado UF { get; set; }
    }

    public class MDFeVeicReboque
    {
        [XmlElement("placa")] public string Placa { get; set; }
        public string RENAVAM { get; set; }
        [XmlElement("tara")] public int Tara { get; set; }
        [XmlElement("capKG")] public int CapKG { get; set; }
        [XmlElement("capM3")] public int CapM3 { get; set; }
        [XmlElement("prop")] public MDFeProp Prop { get; set; }
        [XmlElement("tpCar")] public MDFeTpCar TpCar { get; set; }
        public Estado UF { get; set; }
    }

    public class MDFeProp
    {
        public string CPF { get; set; }
        public string CNPJ { get; set; }
        public string RNTRC { get; set; }
        [XmlElement("xNome")] public string XNome { get; set; }
        public string IE { get; set; }
        public Estado UF { get; set; }
        [XmlElement("tpProp")] public MDFeTpProp MDFeTpProp { get; set; }
    }

    public class MDFeCondutor
    {
        [XmlElement("xNome")] public string XNome { get; set; }
        public string CPF { get; set; }
    }

    public class MDFeInfDoc
    {
        [XmlElement("infMunDescarga")] public List<MDFeInfMunDescarga> InfMunDescarga { get; set; }
    }

    public class MDFeInfMunDescarga
    {
        [XmlElement("cMunDescarga")] public string CMunDescarga { get; set; }
        [XmlElement("xMunDescarga")] public string XMunDescarga { get; set; }
        /// <summary>
        /// This stub maps only infCTe and infNFe, while the layout also allows infMDFeTransp under
        /// each unloading town.
        /// </summary>
        [XmlElement("infCTe")] public List<MDFeInfCTe> InfCTe { get; set; }
        [XmlElement("infNFe")] public List<MDFeInfNFe> InfNFe { get; set; }
    }

    public class MDFeInfCTe
    {
        [XmlElement("chCTe")] public string ChCTe { get; set; }
    }

    public class MDFeInfNFe
    {
        [XmlElement("chNFe")] public string ChNFe { get; set; }
    }

    public class MDFeSeg
    {
        [XmlElement("infResp")] public MDFeInfResp InfResp { get; set; }
        [XmlElement("infSeg")] public MDFeInfSeg InfSeg { get; set; }
        [XmlElement("nApol")] public string NApol { get; set; }
        [XmlElement("nAver")] public List<string> NAver { get; set; }
    }

    public class MDFeInfResp
    {
        [XmlElement("respSeg")] public MDFeRespSeg RespSeg { get; set; }
        public string CNPJ { get; set; }
    }

    public class MDFeInfSeg
    {
        [XmlElement("xSeg")] public string XSeg { get; set; }
        public string CNPJ { get; set; }
    }

    public class prodPred
    {
        public tpCarga tpCarga { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public infLotacao infLotacao { get; set; }
    }

    public class infLotacao
    {
        public infLocalCarrega infLocalCarrega { get; set; }
        public infLocalDescarrega infLocalDescarrega { get; set; }
    }

    public class infLocalCarrega
    {
        public string CEP { get; set; }
    }

    public class infLocalDescarrega
    {
        public string CEP { get; set; }
    }

    public class MDFeTot
    {
        /// <summary>
        /// Only qNFe is modelled here, while the layout's tot also carries qCTe and qMDFe.
        /// </summary>
        [XmlElement("qNFe")] public int? QNFe { get; set; }
        public decimal vCarga { get; set; }
        [XmlElement("cUnid")] public MDFeCUnid CUnid { get; set; }
        [XmlElement("qCarga")] public decimal QCarga { get; set; }
    }

    public class MDFeInfAdic
    {
        [XmlElement("infAdFisco")] public string InfAdFisco { get; set; }
        [XmlElement("infCpl")] public string InfCpl { get; set; }
    }

    public class infRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
    }
}
