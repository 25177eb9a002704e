// Stand-in for the outside MDF-e library (MDFe.Utils.Configuracoes), written from WelvaRa's calls.
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using DFe.Utils;

namespace MDFe.Utils.Configuracoes
{
    public class MDFeConfiguracao
    {
        public static MDFeConfiguracao Instancia { get; } = new MDFeConfiguracao();

        public ConfiguracaoCertificado ConfiguracaoCertificado { get; set; } = new ConfiguracaoCertificado();
        public string CaminhoSchemas { get; set; }
        public string CaminhoSalvarXml { get; set; }
        public bool IsSalvarXml { get; set; }
        public MDFeVersaoWebService VersaoWebService { get; } = new MDFeVersaoWebService();
        public bool IsAdicionaQrCode { get; set; }
    }

    public class MDFeVersaoWebService
    {
        public VersaoServico VersaoLayout { get; set; } = VersaoServico.Versao300;
        public TipoAmbiente TipoAmbiente { get; set; } = TipoAmbiente.Homologacao;
        public Estado UfEmitente { get; set; }
        public int TimeOut { get; set; }
    }
}
