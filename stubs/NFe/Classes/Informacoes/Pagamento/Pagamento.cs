// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Pagamento), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Pagamento
{
    public class pag
    {
        [XmlElement("detPag")] public List<detPag> detPag { get; set; }
        /// <summary>
        /// A null vTroco is written as an xsi:nil element in this stub, unlike the library, which
        /// omits it through a ShouldSerialize method.
        /// </summary>
        public decimal? vTroco { get; set; }
    }

    public class detPag
    {
        public FormaPagamento tPag { get; set; }
        public string xPag { get; set; }
        public decimal vPag { get; set; }
        public card card { get; set; }
    }

    public class card
    {
        public TipoIntegracaoPagamento tpIntegra { get; set; }
        public string CNPJ { get; set; }
        /// <summary>
        /// A null tBand likewise gives an xsi:nil element here, while the library leaves the tag
        /// out.
        /// </summary>
        public BandeiraCartao? tBand { get; set; }
        public string cAut { get; set; }
    }

    public enum FormaPagamento
    {
        [XmlEnum("01")] fpDinheiro = 1,
        [XmlEnum("02")] fpCheque = 2,
        [XmlEnum("03")] fpCartaoCredito = 3,
        [XmlEnum("04")] fpCartaoDebito = 4,
        [XmlEnum("05")] fpCreditoLoja = 5,
        [XmlEnum("10")] fpValeAlimentacao = 10,
        [XmlEnum("11")] fpValeRefeicao = 11,
        [XmlEnum("12")] fpValePresente = 12,
        [XmlEnum("13")] fpValeCombustivel = 13,
        [XmlEnum("15")] fpBoletoBancario = 15,
        [XmlEnum("16")] fpDepositoBancario = 16,
        [XmlEnum("17")] fpPagamentoInstantaneoPIX = 17,
        [XmlEnum("18")] fpTransferenciaBancaria = 18,
        [XmlEnum("19")] fpProgramaFidelidade = 19,
        [XmlEnum("20")] fpPagamentoInstantaneoPIXEstatico = 20,
        [XmlEnum("21")] fpCreditoEmLoja = 21,
        [XmlEnum("22")] fpPagamentoEletronicoNaoInformado = 22,
        [XmlEnum("90")] fpSemPagamento = 90,
        [XmlEnum("99")] fpOutro = 99
    }

    public enum TipoIntegracaoPagamento
    {
        [XmlEnum("1")] TipIntegradoAutomacao = 1,
        [XmlEnum("2")] TipNaoIntegrado = 2
    }

    public enum BandeiraCartao
    {
        [XmlEnum("01")] Visa = 1,
        [XmlEnum("02")] Mastercard = 2,
        [XmlEnum("03")] AmericanExpress = 3,
        [XmlEnum("04")] Sorocred = 4,
        [XmlEnum("05")] DinersClub = 5,
        [XmlEnum("06")] Elo = 6,
        [XmlEnum("07")] Hipercard = 7,
        [XmlEnum("08")] Aura = 8,
        [XmlEnum("09")] Cabal = 9,
        [XmlEnum("10")] Alelo = 10,
        [XmlEnum("11")] BanesCard = 11,
        [XmlEnum("12")] CalCard = 12,
        [XmlEnum("13")] Credz = 13,
        [XmlEnum("14")] Discover = 14,
        [XmlEnum("15")] GoodCard = 15,
        [XmlEnum("16")] GreenCard = 16,
        [XmlEnum("17")] Hiper = 17,
        [XmlEnum("18")] JCB = 18,
        [XmlEnum("19")] Mais = 19,
        [XmlEnum("20")] MaxVan = 20,
        [XmlEnum("21")] Policard = 21,
        [XmlEnum("22")] RedeCompras = 22,
        [XmlEnum("23")] Sodexo = 23,
        [XmlEnum("24")] ValeCard = 24,
        [XmlEnum("25")] Verocheque = 25,
        [XmlEnum("26")] VR = 26,
        [XmlEnum("27")] Ticket = 27,
        [XmlEnum("99")] Outros = 99
    }
}
