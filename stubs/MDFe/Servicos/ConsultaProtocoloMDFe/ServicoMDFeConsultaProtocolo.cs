// Stand-in for the outside MDF-e library (MDFe.Servicos.ConsultaProtocoloMDFe), written from WelvaRa's calls; it hands the requests to the SEFAZ stand-in.
using MDFe.Classes.Retorno.MDFeConsultaProtocolo;
using MDFe.Utils.Configuracoes;
using Sefaz;

namespace MDFe.Servicos.ConsultaProtocoloMDFe
{
    public class ServicoMDFeConsultaProtocolo
    {
        public MDFeRetConsSitMDFe MDFeConsultaProtocolo(string chave)
        {
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado.ObterCertificado();
            return SefazMDFe.ConsultarProtocolo(chave);
        }
    }
}
