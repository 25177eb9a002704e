// Stand-in for the outside MDF-e library (MDFe.Servicos.ConsultaNaoEncerradosMDFe), written from WelvaRa's calls; it hands the requests to the SEFAZ stand-in.
using MDFe.Classes.Retorno.MDFeConsultaNaoEncerrado;
using MDFe.Utils.Configuracoes;
using Sefaz;

namespace MDFe.Servicos.ConsultaNaoEncerradosMDFe
{
    public class ServicoMDFeConsultaNaoEncerrados
    {
        public MDFeRetConsMDFeNao MDFeConsultaNaoEncerrados(string cnpj)
        {
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado.ObterCertificado();
            return SefazMDFe.ConsultarNaoEncerrados(cnpj);
        }
    }
}
