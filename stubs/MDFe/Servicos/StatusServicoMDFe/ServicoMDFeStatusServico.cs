// Stand-in for the outside MDF-e library (MDFe.Servicos.StatusServicoMDFe), written from WelvaRa's calls; it hands the requests to the SEFAZ stand-in.
using MDFe.Classes.Retorno.MDFeStatusServico;
using MDFe.Utils.Configuracoes;
using Sefaz;

namespace MDFe.Servicos.StatusServicoMDFe
{
    public class ServicoMDFeStatusServico
    {
        public MDFeRetConsStatServ MDFeStatusServico()
        {
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado.ObterCertificado();
            // No web service is contacted here, and the configured UF, environment and timeout are
            // not read. The library instead calls the SEFAZ status service.
            return SefazMDFe.StatusServico();
        }
    }
}
