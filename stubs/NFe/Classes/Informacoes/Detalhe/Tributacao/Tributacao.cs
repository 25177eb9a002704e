// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.Tributacao), written from WelvaRa's calls.
using System.Xml.Serialization;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal;

namespace NFe.Classes.Informacoes.Detalhe.Tributacao
{
    public class imposto
    {
        /// <summary>
        /// A null vTotTrib is written by XmlSerializer as an empty element marked xsi:nil in this
        /// stub, which has no ShouldSerializevTotTrib method, unlike the library, which leaves the
        /// element out when there is no value.
        /// </summary>
        public decimal? vTotTrib { get; set; }
        public ICMS ICMS { get; set; }
        public IPI IPI { get; set; }
        public II II { get; set; }
        public ISSQN ISSQN { get; set; }
        public PIS PIS { get; set; }
        public PISST PISST { get; set; }
        public COFINS COFINS { get; set; }
        public COFINSST COFINSST { get; set; }
        public ICMSUFDest ICMSUFDest { get; set; }
        public IBSCBS IBSCBS { get; set; }
    }

    public class IBSCBS
    {
        public CSTIBSCBS CST { get; set; }
        public string cClassTrib { get; set; }
        public string indDoacao { get; set; }
        public gIBSCBS gIBSCBS { get; set; }
    }

    public enum CSTIBSCBS
    {
        [XmlEnum("000")] cst000 = 0,
        [XmlEnum("010")] cst010 = 10,
        [XmlEnum("011")] cst011 = 11,
        [XmlEnum("200")] cst200 = 200,
        [XmlEnum("210")] cst210 = 210,
        [XmlEnum("220")] cst220 = 220,
        [XmlEnum("221")] cst221 = 221,
        [XmlEnum("222")] cst222 = 222,
        [XmlEnum("400")] cst400 = 400,
        [XmlEnum("410")] cst410 = 410,
        [XmlEnum("510")] cst510 = 510,
        [XmlEnum("550")] cst550 = 550,
        [XmlEnum("620")] cst620 = 620,
        [XmlEnum("800")] cst800 = 800,
        [XmlEnum("810")] cst810 = 810,
        [XmlEnum("820")] cst820 = 820,
        [XmlEnum("830")] cst830 = 830
    }

    public class gIBSCBS
    {
        public decimal vBC { get; set; }
        public gIBSUF gIBSUF { get; set; }
        public gIBSMun gIBSMun { get; set; }
        public decimal vIBS { get; set; }
        public gCBS gCBS { get; set; }
    }

    public class gIBSUF
    {
        public decimal pIBSUF { get; set; }
        public gDif gDif { get; set; }
        public gRed gRed { get; set; }
        public decimal vIBSUF { get; set; }
    }

    public class gIBSMun
    {
        public decimal pIBSMun { get; set; }
        public gDif gDif { get; set; }
        public gRed gRed { get; set; }
        public decimal vIBSMun { get; set; }
    }

    public class gCBS
    {
        public decimal pCBS { get; set; }
        public gDif gDif { get; set; }
        public gRed gRed { get; set; }
        public decimal vCBS { get; set; }
    }

    public class gDif
    {
        public decimal pDif { get; set; }
        public decimal vDif { get; set; }
    }

    public class gRed
    {
        public decimal pRedAliq { get; set; }
        public decimal pAliqEfet { get; set; }
    }
}
