using GENOMA.Dal;
using GENOMA.Modelos;

namespace GENOMA.BLL
{
    /// <summary>
    /// saldo and parcela are written as extra columns, not taken from titulo.
    /// </summary>
    public class BLLTitulos
    {
        /// <summary>
        /// Grava o título com o saldo em aberto e o número da parcela; devolve o id gerado em idTitulo.
        /// </summary>
        public void Incluir(Titulos titulo, decimal saldo, int parcela) =>
            Banco.Inserir("titulos", titulo, "idTitulo", ("saldo", saldo), ("parcela", parcela));
    }
}
