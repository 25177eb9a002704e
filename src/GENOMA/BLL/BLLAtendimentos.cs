/*
 * Reads the payments recorded for one atendimento through
 * BLLDocumentosFiscais.ListarDetalhesPagto. It also writes a document number onto atendimentos,
 * lancamentos and titulos rows.
 */
using System.Collections.Generic;
using GENOMA.Dal;
using GENOMA.Modelos;

namespace GENOMA.BLL
{
    public class BLLAtendimentos
    {
        /// <summary>
        /// Payments are ordered by due date and then by id.
        /// </summary>
        public List<DetalhesPagto> RelatAtendDetalhesPagtos(int idAtendimento) =>
            BLLDocumentosFiscais.ListarDetalhesPagto("d.idatendimento = ?", idAtendimento);

        /// <summary>
        /// Preenche o número do documento fiscal nos atendimentos e nos seus lançamentos e títulos.
        /// </summary>
        public void AlterarDocumentoLancamentosTitulos(List<int> atendimentos, int numero)
        {
            foreach (var idAtendimento in atendimentos)
            {
                // Each Executar uses its own connection with no shared transaction, so a failure
                // partway leaves the earlier rows already updated. numeronf receives the int,
                // while documento receives its text.
                Banco.Executar("UPDATE atendimentos SET numeronf = ? WHERE idatendimento = ?", numero, idAtendimento);
                Banco.Executar("UPDATE lancamentos SET documento = ? WHERE idatendimento = ?", numero.ToString(), idAtendimento);
                Banco.Executar("UPDATE titulos SET documento = ? WHERE idatendimento = ?", numero.ToString(), idAtendimento);
            }
        }
    }
}
