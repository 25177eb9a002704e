// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Transporte), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Transporte
{
    public class transp
    {
        public ModalidadeFrete modFrete { get; set; }
        public transporta transporta { get; set; }
        public retTransp retTransp { get; set; }
        public veicTransp veicTransp { get; set; }
        [XmlElement("vol")] public List<vol> vol { get; set; }
    }

    public enum ModalidadeFrete
    {
        [XmlEnum("0")] mfContaEmitente = 0,
        [XmlEnum("1")] mfContaDestinatario = 1,
        [XmlEnum("2")] mfContaTerceiros = 2,
        [XmlEnum("3")] mfProprioContaRemetente = 3,
        [XmlEnum("4")] mfProprioContaDestinatario = 4,
        [XmlEnum("9")] mfSemFrete = 9
    }

    public class transporta
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public string IE { get; set; }
        public string xEnder { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
    }

    public class retTransp
    {
        public decimal vServ { get; set; }
        public decimal vBCRet { get; set; }
        public decimal pICMSRet { get; set; }
        public decimal vICMSRet { get; set; }
        public int CFOP { get; set; }
        public long cMunFG { get; set; }
    }

    public class veicTransp
    {
        public string placa { get; set; }
        public string UF { get; set; }
        public string RNTC { get; set; }
    }

    public class vol
    {
        /// <summary>
        /// When these nullable counts and weights are null, this stub writes them as xsi:nil
        /// elements, unlike the library, which omits them.
        /// </summary>
        public int? qVol { get; set; }
        public string esp { get; set; }
        public string marca { get; set; }
        public string nVol { get; set; }
        public decimal? pesoL { get; set; }
        public decimal? pesoB { get; set; }
    }
}
