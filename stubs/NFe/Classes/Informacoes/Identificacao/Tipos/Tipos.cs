// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Identificacao.Tipos), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Identificacao.Tipos
{
    public enum TipoNFe
    {
        [XmlEnum("0")] tnEntrada = 0,
        [XmlEnum("1")] tnSaida = 1
    }

    public enum DestinoOperacao
    {
        [XmlEnum("1")] doInterna = 1,
        [XmlEnum("2")] doInterestadual = 2,
        [XmlEnum("3")] doExterior = 3
    }

    public enum TipoImpressao
    {
        [XmlEnum("0")] SemGeracao = 0,
        [XmlEnum("1")] Retrato = 1,
        [XmlEnum("2")] Paisagem = 2,
        [XmlEnum("3")] Simplificado = 3,
        [XmlEnum("4")] NFCe = 4,
        [XmlEnum("5")] MensagemEletronica = 5
    }

    public enum TipoEmissao
    {
        [XmlEnum("1")] teNormal = 1,
        [XmlEnum("2")] teFSIA = 2,
        [XmlEnum("3")] teSCAN = 3,
        [XmlEnum("4")] teEPEC = 4,
        [XmlEnum("5")] teFSDA = 5,
        [XmlEnum("6")] teSVCAN = 6,
        [XmlEnum("7")] teSVCRS = 7,
        [XmlEnum("9")] teOffLine = 9
    }

    public enum FinalidadeNFe
    {
        [XmlEnum("1")] fnNormal = 1,
        [XmlEnum("2")] fnComplementar = 2,
        [XmlEnum("3")] fnAjuste = 3,
        [XmlEnum("4")] fnDevolucao = 4
    }

    public enum ConsumidorFinal
    {
        [XmlEnum("0")] Normal = 0,
        [XmlEnum("1")] Consumidor = 1
    }

    public enum PresencaComprador
    {
        [XmlEnum("0")] pcNao = 0,
        [XmlEnum("1")] pcPresencial = 1,
        [XmlEnum("2")] pcInternet = 2,
        [XmlEnum("3")] pcTeleatendimento = 3,
        [XmlEnum("4")] pcEntregaDomicilio = 4,
        [XmlEnum("5")] pcPresencialForaEstabelecimento = 5,
        [XmlEnum("9")] pcOutros = 9
    }

    public enum ProcessoEmissao
    {
        [XmlEnum("0")] AplicativoContribuinte = 0,
        [XmlEnum("1")] AvulsaFisco = 1,
        [XmlEnum("2")] AvulsaContribuinteSite = 2,
        [XmlEnum("3")] AplicativoFisco = 3
    }

    public enum refMod
    {
        [XmlEnum("01")] modelo01 = 1,
        [XmlEnum("02")] modelo02 = 2
    }
}
