/*
 * Adjusts stock per item and barcode with a single upsert. An addition passes a positive quantity,
 * and the removal of a document item passes its QtdeComercial negated.
 */
using GENOMA.Dal;
using GENOMA.Modelos;

namespace GENOMA.BLL
{
    /// <summary>
    /// Estoque por item e código de barras.
    /// </summary>
    public class BLLItens
    {
        public void EstoqueAdd(int idItem, int idCodBarras, decimal quantidade) => Movimentar(idItem, idCodBarras, quantidade);

        public void EstoqueRemove(DocumentosFiscaisItens item) => Movimentar(item.idItem, item.idCodBarras, -item.QtdeComercial);

        /// <summary>
        /// Needs a unique key on (iditem, idcodbarras). An existing row adds the new quantity:
        /// stock 10 minus an item of 3 leaves 7. A missing row starts at the given quantity, even a
        /// negative one.
        /// </summary>
        private static void Movimentar(int idItem, int idCodBarras, decimal quantidade) =>
            Banco.Executar("INSERT INTO estoque (iditem, idcodbarras, quantidade) VALUES (?, ?, ?) " +
                "ON CONFLICT (iditem, idcodbarras) DO UPDATE SET quantidade = estoque.quantidade + EXCLUDED.quantidade",
                idItem, idCodBarras, quantidade);
    }
}
