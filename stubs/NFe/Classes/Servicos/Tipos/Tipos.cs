// Stand-in for the outside NF-e library (NFe.Classes.Servicos.Tipos), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace NFe.Classes.Servicos.Tipos
{
    public enum IndicadorSincronizacao
    {
        [XmlEnum("0")] Assincrono = 0,
        [XmlEnum("1")] Sincrono = 1
    }

    public enum NFeTipoEvento
    {
        [XmlEnum("110110")] TeNfeCartaCorrecao = 110110,
        [XmlEnum("110111")] TeNfeCancelamento = 110111
    }
}
