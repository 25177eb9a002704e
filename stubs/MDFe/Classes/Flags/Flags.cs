// Stand-in for the outside MDF-e library (MDFe.Classes.Flags), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace MDFe.Classes.Flags
{
    public enum MDFeTipoEmitente
    {
        [XmlEnum("1")] PrestadorServicoDeTransporte = 1,
        [XmlEnum("2")] TransportadorCargaPropria = 2
    }

    public enum MDFeTpTransp
    {
        [XmlEnum("1")] ETC = 1,
        [XmlEnum("2")] TAC = 2,
        [XmlEnum("3")] CTC = 3
    }

    /// <summary>
    /// Only road, code 1, is defined here, while the MDF-e layout also has aéreo 2, aquaviário 3
    /// and ferroviário 4.
    /// </summary>
    public enum MDFeModal
    {
        [XmlEnum("1")] Rodoviario = 1
    }

    public enum MDFeTipoEmissao
    {
        [XmlEnum("1")] Normal = 1,
        [XmlEnum("2")] Contingencia = 2
    }

    public enum MDFeIdentificacaoProcessoEmissao
    {
        [XmlEnum("0")] EmissaoComAplicativoContribuinte = 0
    }

    public enum MDFeVersaoModal
    {
        [XmlEnum("3.00")] Versao300
    }

    public enum MDFeTpRod
    {
        [XmlEnum("01")] Truck = 1,
        [XmlEnum("02")] Toco = 2,
        [XmlEnum("03")] CavaloMecanico = 3,
        [XmlEnum("04")] VAN = 4,
        [XmlEnum("05")] Utilitario = 5,
        [XmlEnum("06")] Outros = 6
    }

    public enum MDFeTpCar
    {
        [XmlEnum("00")] NaoAplicavel = 0,
        [XmlEnum("01")] Aberta = 1,
        [XmlEnum("02")] FechadaBau = 2,
        [XmlEnum("03")] Granelera = 3,
        [XmlEnum("04")] PortaContainer = 4,
        [XmlEnum("05")] Sider = 5
    }

    public enum MDFeTpProp
    {
        [XmlEnum("0")] TACAgregado = 0,
        [XmlEnum("1")] TACIndependente = 1,
        [XmlEnum("2")] Outros = 2
    }

    public enum MDFeRespSeg
    {
        [XmlEnum("1")] EmitenteDoMDFe = 1,
        [XmlEnum("2")] ResponsavelPelaContratacao = 2
    }

    public enum MDFeCUnid
    {
        /// <summary>
        /// Only KG exists in this stub, while the layout also has 02 for tonnes.
        /// </summary>
        [XmlEnum("01")] KG = 1
    }

    public enum indPag
    {
        [XmlEnum("0")] PagamentoAVista = 0
    }

    public enum tpComp
    {
        [XmlEnum("99")] Outros = 99
    }

    public enum tpCarga
    {
        [XmlEnum("01")] GranelSolido = 1,
        [XmlEnum("02")] GranelLiquido = 2,
        [XmlEnum("03")] Frigorificada = 3,
        [XmlEnum("04")] Conteinerizada = 4,
        [XmlEnum("05")] CargaGeral = 5,
        [XmlEnum("06")] Neogranel = 6,
        [XmlEnum("07")] PerigosaGranelSolido = 7,
        [XmlEnum("08")] PerigosaGranelLiquido = 8,
        [XmlEnum("09")] PerigosaCargaFrigorificada = 9,
        [XmlEnum("10")] PerigosaCargaConteinerizada = 10,
        [XmlEnum("11")] PerigosaCargaGeral = 11,
        [XmlEnum("12")] GranelPressurizada = 12
    }
}
