// Stand-in for the outside DF-e library (DFe.Classes.Flags): written from WelvaRa's calls only.
using System.Xml.Serialization;

namespace DFe.Classes.Flags
{
    public enum ModeloDocumento
    {
        [XmlEnum("55")] NFe = 55,
        [XmlEnum("58")] MDFe = 58,
        [XmlEnum("65")] NFCe = 65
    }

    public enum TipoAmbiente
    {
        [XmlEnum("1")] Producao = 1,
        [XmlEnum("2")] Homologacao = 2
    }

    public enum VersaoServico
    {
        Versao300 = 300,
        Versao400 = 400
    }
}
