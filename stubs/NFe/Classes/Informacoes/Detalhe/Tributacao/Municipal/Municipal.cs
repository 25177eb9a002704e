// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal), written from WelvaRa's calls.
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal
{
    public class ISSQN
    {
        public decimal vBC { get; set; }
        public decimal vAliq { get; set; }
        public decimal vISSQN { get; set; }
        public long cMunFG { get; set; }
        public string cListServ { get; set; }
        public decimal? vDeducao { get; set; }
        public decimal? vOutro { get; set; }
        public decimal? vDescIncond { get; set; }
        public decimal? vDescCond { get; set; }
        public decimal? vISSRet { get; set; }
        public IndicadorISS indISS { get; set; }
        public long? cMun { get; set; }
        public string nProcesso { get; set; }
        public indIncentivo indIncentivo { get; set; }
    }

    public enum IndicadorISS
    {
        [XmlEnum("1")] iiExigivel = 1,
        [XmlEnum("2")] iiNaoIncidencia = 2,
        [XmlEnum("3")] iiIsencao = 3,
        [XmlEnum("4")] iiExportacao = 4,
        [XmlEnum("5")] iiImunidade = 5,
        [XmlEnum("6")] iiExigSuspDecisaoJudicial = 6,
        [XmlEnum("7")] iiExigSuspProcessoAdm = 7
    }

    public enum indIncentivo
    {
        [XmlEnum("1")] iiSim = 1,
        [XmlEnum("2")] iiNao = 2
    }
}
