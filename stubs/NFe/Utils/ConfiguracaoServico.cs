// Stand-in for the outside NF-e library (NFe.Utils), written from WelvaRa's calls.
using System.Net;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using DFe.Utils;
using NFe.Classes.Informacoes.Identificacao.Tipos;

namespace NFe.Utils
{
    public sealed class ConfiguracaoServico
    {
        public static ConfiguracaoServico Instancia { get; } = new ConfiguracaoServico();

        public SecurityProtocolType ProtocoloDeSeguranca { get; set; }
        public string DiretorioSchemas { get; set; }
        public bool SalvarXmlServicos { get; set; }
        public string DiretorioSalvarXml { get; set; }
        public bool ValidarCertificadoDoServidor { get; set; }
        public bool ValidarSchemas { get; set; }
        public bool RemoverAcentos { get; set; }
        public int TimeOut { get; set; }
        public Estado cUF { get; set; }
        public TipoAmbiente tpAmb { get; set; }
        public TipoEmissao tpEmis { get; set; }
        public ModeloDocumento ModeloDocumento { get; set; }
        public bool UnZip { get; set; }
        public VersaoServico VersaoNfeConsultaProtocolo { get; set; }
        public VersaoServico VersaoNfeStatusServico { get; set; }
        public VersaoServico VersaoNFeAutorizacao { get; set; }
        public VersaoServico VersaoNFeRetAutorizacao { get; set; }
        public VersaoServico VersaoNFeDistribuicaoDFe { get; set; }
        public VersaoServico VersaoNfeConsultaDest { get; set; }
        public VersaoServico VersaoNfeDownloadNF { get; set; }
        public VersaoServico VersaoNfceAministracaoCSC { get; set; }
        public VersaoServico VersaoConsultaGTIN { get; set; }
        public VersaoServico VersaoNfeInutilizacao { get; set; }
        public VersaoServico VersaoNfeConsultaCadastro { get; set; }
        public VersaoServico VersaoNfeRecepcao { get; set; }
        public VersaoServico VersaoNfeRetRecepcao { get; set; }
        public VersaoServico VersaoLayout { get; set; }
        public VersaoServico VersaoRecepcaoEventoCceCancelamento { get; set; }
        public VersaoServico VersaoRecepcaoEventoEpec { get; set; }
        public VersaoServico VersaoRecepcaoEventoInsucessoEntrega { get; set; }
        public VersaoServico VersaoRecepcaoEventoComprovanteEntrega { get; set; }
        public VersaoServico VersaoRecepcaoEventoConciliacaoFinanceira { get; set; }
        public VersaoServico VersaoRecepcaoEventoManifestacaoDestinatario { get; set; }
        public ConfiguracaoCertificado Certificado { get; set; }
    }

    public enum VersaoQrCode
    {
        Versao1,
        Versao2,
        Versao3S
    }
}
