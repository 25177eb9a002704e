// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos
{
    public abstract class ICMSBasico
    {
    }

    public enum Csticms
    {
        [XmlEnum("00")] Cst00,
        [XmlEnum("02")] Cst02,
        [XmlEnum("10")] Cst10,
        [XmlEnum("15")] Cst15,
        [XmlEnum("20")] Cst20,
        [XmlEnum("30")] Cst30,
        [XmlEnum("40")] Cst40,
        [XmlEnum("41")] Cst41,
        [XmlEnum("50")] Cst50,
        [XmlEnum("51")] Cst51,
        [XmlEnum("53")] Cst53,
        [XmlEnum("60")] Cst60,
        [XmlEnum("61")] Cst61,
        [XmlEnum("70")] Cst70,
        [XmlEnum("90")] Cst90,
        [XmlEnum("41")] CstRep41,
        [XmlEnum("60")] CstRep60,
        [XmlEnum("10")] CstPart10,
        [XmlEnum("90")] CstPart90
    }

    public enum Csosnicms
    {
        [XmlEnum("101")] Csosn101,
        [XmlEnum("102")] Csosn102,
        [XmlEnum("103")] Csosn103,
        [XmlEnum("201")] Csosn201,
        [XmlEnum("202")] Csosn202,
        [XmlEnum("203")] Csosn203,
        [XmlEnum("300")] Csosn300,
        [XmlEnum("400")] Csosn400,
        [XmlEnum("500")] Csosn500,
        [XmlEnum("900")] Csosn900
    }

    public enum OrigemMercadoria
    {
        [XmlEnum("0")] OmNacional = 0,
        [XmlEnum("1")] OmEstrangeiraImportacaoDireta = 1,
        [XmlEnum("2")] OmEstrangeiraAdquiridaBrasil = 2,
        [XmlEnum("3")] OmNacionalConteudoImportacaoSuperior40 = 3,
        [XmlEnum("4")] OmNacionalProcessosBasicos = 4,
        [XmlEnum("5")] OmNacionalConteudoImportacaoInferiorIgual40 = 5,
        [XmlEnum("6")] OmEstrangeiraImportacaoDiretaSemSimilar = 6,
        [XmlEnum("7")] OmEstrangeiraAdquiridaBrasilSemSimilar = 7,
        [XmlEnum("8")] OmNacionalConteudoImportacaoSuperior70 = 8
    }

    public enum DeterminacaoBaseIcms
    {
        [XmlEnum("0")] DbiMargemValorAgregado = 0,
        [XmlEnum("1")] DbiPauta = 1,
        [XmlEnum("2")] DbiPrecoTabelado = 2,
        [XmlEnum("3")] DbiValorOperacao = 3
    }

    public enum DeterminacaoBaseIcmsSt
    {
        [XmlEnum("0")] DbisPrecoTabelado = 0,
        [XmlEnum("1")] DbisListaNegativa = 1,
        [XmlEnum("2")] DbisListaPositiva = 2,
        [XmlEnum("3")] DbisListaNeutra = 3,
        [XmlEnum("4")] DbisMargemValorAgregado = 4,
        [XmlEnum("5")] DbisPauta = 5,
        [XmlEnum("6")] DbisValorOperacao = 6
    }

    public enum MotivoDesoneracaoIcms
    {
        [XmlEnum("1")] Taxi = 1,
        [XmlEnum("3")] ProdutorAgropecuario = 3,
        [XmlEnum("4")] FrotistaLocadora = 4,
        [XmlEnum("5")] DiplomaticoConsular = 5,
        [XmlEnum("6")] AmazoniaLivreComercio = 6,
        [XmlEnum("7")] Suframa = 7,
        [XmlEnum("8")] VendaOrgaoPublico = 8,
        [XmlEnum("9")] Outros = 9,
        [XmlEnum("10")] DeficienteCondutor = 10,
        [XmlEnum("11")] DeficienteNaoCondutor = 11,
        [XmlEnum("12")] OrgaoFomento = 12,
        [XmlEnum("16")] Olimpiadas = 16,
        [XmlEnum("90")] SolicitadoPeloFisco = 90
    }

    public enum MotivoDesoneracaoIcmsSt
    {
        [XmlEnum("3")] ProdutorAgropecuario = 3,
        [XmlEnum("9")] Outros = 9,
        [XmlEnum("12")] OrgaoFomento = 12
    }

    public enum DeduzDesoneracaoNoProduto
    {
        [XmlEnum("0")] Nao = 0,
        [XmlEnum("1")] Sim = 1
    }
}
