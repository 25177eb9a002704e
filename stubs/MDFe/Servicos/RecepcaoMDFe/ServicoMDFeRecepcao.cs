// Stand-in for the outside MDF-e library (MDFe.Servicos.RecepcaoMDFe), written from WelvaRa's calls; it hands the requests to the SEFAZ stand-in.
using DFe.Utils;
using MDFe.Classes.Retorno.MDFeRetRecepcao.Sincrono;
using MDFe.Utils.Configuracoes;
using Sefaz;
using MDFeDoc = MDFe.Classes.Informacoes.MDFe;

namespace MDFe.Servicos.RecepcaoMDFe
{
    public class ServicoMDFeRecepcao
    {
        /// <summary>Recepção síncrona: envia o MDF-e assinado e devolve retMDFe (100 com protMDFe, ou a rejeição).</summary>
        public MDFeRetMDFe MDFeRecepcaoSinc(MDFeDoc mdfe)
        {
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado.ObterCertificado();
            // The document is serialized as it stands, with no signing or schema check, unlike the
            // library, which signs and validates it before sending.
            return SefazMDFe.Autorizar(FuncoesXml.ClasseParaXmlString(mdfe));
        }
    }
}
