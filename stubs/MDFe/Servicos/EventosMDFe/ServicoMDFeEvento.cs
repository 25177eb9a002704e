// Stand-in for the outside MDF-e library (MDFe.Servicos.EventosMDFe), written from WelvaRa's calls; it hands the requests to the SEFAZ stand-in.
using MDFe.Classes.Retorno.MDFeEvento;
using MDFe.Utils.Configuracoes;
using Sefaz;
using MDFeDoc = MDFe.Classes.Informacoes.MDFe;

namespace MDFe.Servicos.EventosMDFe
{
    public class ServicoMDFeEvento
    {
        private static MDFeRetEventoMDFe Enviar(MDFeDoc mdfe, string tpEvento, string xEvento, int sequencia, string protocolo)
        {
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado.ObterCertificado();
            return SefazMDFe.RegistrarEvento(mdfe.InfMDFe.Id.Substring(4), tpEvento, xEvento, sequencia, protocolo);
        }

        public MDFeRetEventoMDFe MDFeEventoCancelar(MDFeDoc mdfe, int sequenciaEvento, string protocolo, string justificativa) =>
            Enviar(mdfe, SefazMDFe.Cancelamento, $"Cancelamento: {justificativa}", sequenciaEvento, protocolo);

        public MDFeRetEventoMDFe MDFeEventoEncerramentoMDFeEventoEncerramento(MDFeDoc mdfe, int sequenciaEvento, string protocolo) =>
            Enviar(mdfe, SefazMDFe.Encerramento, $"Encerramento: {mdfe.InfMDFe.Emit.EnderEmit.UF} {mdfe.InfMDFe.Emit.EnderEmit.CMun}", sequenciaEvento, protocolo);

        public MDFeRetEventoMDFe MDFeEventoIncluirCondutor(MDFeDoc mdfe, int sequenciaEvento, string nome, string cpf) =>
            Enviar(mdfe, SefazMDFe.InclusaoCondutor, $"Inclusao Condutor: {nome} {cpf}", sequenciaEvento, null);
    }
}
