using GENOMA.Dal;
using GENOMA.Modelos;

namespace GENOMA.BLL
{
    /// <summary>
    /// Holds no state, so every call goes straight to Banco.
    /// </summary>
    public class BLLLancamentos
    {
        /// <summary>
        /// Grava o lançamento e devolve o id gerado em idLancamento.
        /// </summary>
        public void Incluir(Lancamentos lancamento) => Banco.Inserir("lancamentos", lancamento, "idLancamento");
    }
}
