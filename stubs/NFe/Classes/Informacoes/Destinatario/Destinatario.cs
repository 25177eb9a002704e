// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Destinatario), written from WelvaRa's calls.
using System.Xml.Serialization;
using DFe.Classes.Flags;

namespace NFe.Classes.Informacoes.Destinatario
{
    public class dest
    {
        private dest() { }

        /// <summary>
        /// The version argument is ignored in this stub, whereas the library keeps it so that some
        /// serialized fields follow the layout version.
        /// </summary>
        public dest(VersaoServico versao) { }

        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public enderDest enderDest { get; set; }
        public indIEDest indIEDest { get; set; }
        public string IE { get; set; }
        public string ISUF { get; set; }
        public string IM { get; set; }
        public string email { get; set; }
    }

    public class enderDest
    {
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public long cMun { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public int? cPais { get; set; }
        public string xPais { get; set; }
        public long? fone { get; set; }
    }

    public enum indIEDest
    {
        [XmlEnum("1")] ContribuinteICMS = 1,
        [XmlEnum("2")] Isento = 2,
        [XmlEnum("9")] NaoContribuinte = 9
    }
}
