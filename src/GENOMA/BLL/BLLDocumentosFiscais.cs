/*
 * Loads and updates documentosfiscais rows and their related tables through Banco. Exibir
 * assembles a full document from several queries, with items and their tax-reform data only on
 * request, and returns null for an unknown id. The other methods each write a few columns, for
 * authorization, cancellation or correction letters. Every Banco call opens its own connection, so
 * consecutive updates are not part of one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.ReformaTributaria;

namespace GENOMA.BLL
{
    public class BLLDocumentosFiscais
    {
        /// <summary>
        /// The WHERE is left open for the filter that ListarDetalhesPagto appends. The LEFT JOIN
        /// keeps payments that have no card.
        /// </summary>
        private const string SqlDetalhesPagto =
            "SELECT d.*, c.descricao, c.tarifa, c.idconta FROM detalhespagto d LEFT JOIN cartoes c ON c.idcartao = d.idcartao WHERE ";

        #region Consultas

        public DocumentosFiscais Exibir(int idDFiscal, bool comItens)
        {
            // Kept from the row so the CFOP row is fetched only after this reader has finished.
            var cfop = 0;
            var nf = Banco.Listar("SELECT * FROM documentosfiscais WHERE iddfiscal = ?", r =>
            {
                // Three models are filled from the same row, each taking the columns whose names
                // match its own properties.
                var d = Banco.Mapear<DocumentosFiscais>(r);
                d.codCidade = Banco.Mapear<CodigoCidade>(r);
                d.Caixa = Banco.Mapear<Caixa>(r);
                cfop = Banco.Valor<int>(r, "cfop");
                return d;
            }, idDFiscal).FirstOrDefault();
            // FirstOrDefault gives null when no row has this id.
            if (nf == null)
                return null;

            // Stays null when the cfop table has no matching row.
            nf.Cfop = ExibirCFOP(cfop);
            nf.DFiscalRefNF = Banco.Listar("SELECT * FROM dfiscalrefnf WHERE iddfiscal = ? ORDER BY iddfiscalrefnf", Banco.Mapear<DocumentosFiscaisRefNF>, idDFiscal);
            nf.DFiscalObs = Banco.Listar("SELECT * FROM dfiscalobs WHERE iddfiscal = ? ORDER BY iddfiscalobs", Banco.Mapear<DocumentoFiscalObs>, idDFiscal);
            nf.Duplicatas = Banco.Listar("SELECT * FROM duplicatas WHERE iddfiscal = ? ORDER BY vencimento", Banco.Mapear<Duplicata>, idDFiscal);
            nf.NFeCNPJAutorizados = Banco.Listar("SELECT cpfcnpj FROM nfecnpjautorizados WHERE iddfiscal = ?", r => Banco.Valor<string>(r, "cpfcnpj"), idDFiscal);
            nf.IdAtendDocFiscal = Banco.Listar("SELECT idatendimento FROM atenddocfiscal WHERE iddfiscal = ?", r => Banco.Valor<int>(r, "idatendimento"), idDFiscal);
            // Only payments linked directly by iddfiscal, not those of the linked atendimentos.
            nf.DetalhesPagto = ListarDetalhePagto(idDFiscal, false);

            var locais = Banco.Listar("SELECT * FROM localretiradaentrega WHERE iddfiscal = ?", r =>
            {
                var local = Banco.Mapear<LocalRetiradaEntrega>(r);
                local.Cidade = Banco.Mapear<Cidade>(r);
                local.Cidade.codCidade = Banco.Mapear<CodigoCidade>(r);
                local.Cidade.Estado = Banco.Mapear<EstadoModel>(r);
                return (tipo: Banco.Valor<string>(r, "tipo"), local);
            }, idDFiscal);
            // With no row of a type, FirstOrDefault returns the default tuple, whose local is
            // null. With several rows of a type, the first one read wins.
            nf.Retirada = locais.FirstOrDefault(l => l.tipo == "R").local;
            nf.Entrega = locais.FirstOrDefault(l => l.tipo == "E").local;

            if (comItens)
            {
                // Each item is kept both in nf.Itens and in this map by iddfiscalitem. Setting
                // ReformaTributaria through the map therefore changes the same objects in the
                // list.
                var itens = new Dictionary<int, DocumentosFiscaisItens>();
                nf.Itens = Banco.Listar("SELECT * FROM documentosfiscaisitens WHERE iddfiscal = ? ORDER BY iddfiscalitem", r =>
                    itens[Banco.Valor<int>(r, "iddfiscalitem")] = Banco.Mapear<DocumentosFiscaisItens>(r), idDFiscal);
                // The join limits rows to items of this document, so every key exists in the map.
                // When an item has several rt rows, the last one read replaces the others, and no
                // ORDER BY fixes which.
                foreach (var rt in Banco.Listar("SELECT rt.* FROM documentosfiscaisitensrt rt JOIN documentosfiscaisitens i ON i.iddfiscalitem = rt.iddfiscalitem WHERE i.iddfiscal = ?", r =>
                {
                    var rt = Banco.Mapear<DocumentosFiscaisItensRT>(r);
                    // Built by hand because Mapear fills only simple properties, not nested
                    // objects.
                    rt.cClassTrib = new IBSCBS_cClassTrib
                    {
                        CST = new IBSCBS_CST { CST = Banco.Valor<int>(r, "cst") },
                        cClassTrib = Banco.Valor<int>(r, "cclasstrib")
                    };
                    return rt;
                }, idDFiscal))
                    itens[rt.idDFiscalItem].ReformaTributaria = rt;
            }
            return nf;
        }

        /// <summary>
        /// Formas de pagamento do documento; doAtendimento: as dos atendimentos ligados ao documento.
        /// </summary>
        public List<DetalhesPagto> ListarDetalhePagto(int idDFiscal, bool doAtendimento) =>
            ListarDetalhesPagto(doAtendimento ? "d.idatendimento IN (SELECT idatendimento FROM atenddocfiscal WHERE iddfiscal = ?)" : "d.iddfiscal = ?", idDFiscal);

        /// <summary>
        /// The filter is spliced into the SQL and must hold exactly one ? for id; both callers pass
        /// such a filter.
        /// </summary>
        internal static List<DetalhesPagto> ListarDetalhesPagto(string filtro, int id) =>
            Banco.Listar($"{SqlDetalhesPagto}{filtro} ORDER BY d.vencimento, d.iddetalhepagto", r =>
            {
                var d = Banco.Mapear<DetalhesPagto>(r);
                d.GFinanceiro = Banco.Mapear<GFinanceiro>(r);
                // A payment without a card has idcartao 0 or NULL, and Valor turns NULL into 0, so
                // Cartao stays null.
                d.Cartao = Banco.Valor<int>(r, "idcartao") > 0 ? Banco.Mapear<Cartao>(r) : null;
                return d;
            }, id);

        public Cfop ExibirCFOP(int cfop) =>
            Banco.Listar("SELECT * FROM cfop WHERE cfop = ?", Banco.Mapear<Cfop>, cfop).FirstOrDefault();

        /// <summary>
        /// Sequência da próxima carta de correção do documento (1 na primeira).
        /// </summary>
        public short UltimaSequencia(int idDFiscal) =>
            Convert.ToInt16(Banco.Escalar("SELECT COALESCE(MAX(sequencia), 0) + 1 FROM cce WHERE iddfiscal = ?", idDFiscal));

        #endregion Consultas

        #region Autorização

        public void AtualizarStatus(DocumentosFiscais nf) =>
            Banco.Executar("UPDATE documentosfiscais SET status = ? WHERE iddfiscal = ?", nf.Status, nf.idDFiscal);

        /// <summary>
        /// Builds the text from ModeloExtenso, the protocol, the authorization date and time in
        /// dd/MM/yyyy HH:mm:ss, and verAplic, separated by " | ".
        /// </summary>
        public void GravarMensagemSEFAZ(DocumentosFiscais nf) =>
            Banco.Executar("UPDATE documentosfiscais SET mensagemsefaz = ? WHERE iddfiscal = ?",
                $"{nf.ModeloExtenso} Autorizada | Protocolo: {nf.ProtAutorizacao} | {nf.DataAutorizacao:dd/MM/yyyy HH:mm:ss} | {nf.verAplic}", nf.idDFiscal);

        public void AlterarProtAutorizacao(int idDFiscal, string protocolo, DateTime dataAutorizacao, string verAplic) =>
            Banco.Executar("UPDATE documentosfiscais SET protautorizacao = ?, dataautorizacao = ?, veraplic = ? WHERE iddfiscal = ?",
                protocolo, dataAutorizacao, verAplic, idDFiscal);

        /// <summary>
        /// Guarda na base o conteúdo do XML (nfeProc) do arquivo.
        /// </summary>
        public void GravarArquivoXML(int idDFiscal, string arquivo) =>
            Banco.Executar("UPDATE documentosfiscais SET arquivoxml = ? WHERE iddfiscal = ?", File.ReadAllText(arquivo), idDFiscal);

        public void GravarQRCodeDigestValue(DocumentosFiscais nf) =>
            Banco.Executar("UPDATE documentosfiscais SET qrcode = ?, digestvalue = ? WHERE iddfiscal = ?", nf.QRCode, nf.DigestValue, nf.idDFiscal);

        #endregion Autorização

        #region Cancelamento

        /// <summary>
        /// tipo "C": cancelamento (status CA, protocolo, justificativa e data do cancelamento); outro: protocolo e data da autorização.
        /// </summary>
        public void AtualizarProtocolo(int idDFiscal, string protocolo, string tipo, string justificativa, DateTime? data)
        {
            // Exact, case-sensitive match on "C". Any other value, null included, takes the
            // authorization branch, where justificativa is ignored.
            if (tipo == "C")
                Banco.Executar("UPDATE documentosfiscais SET status = 'CA', protcancelamento = ?, justcancelamento = ?, datacancelamento = ? WHERE iddfiscal = ?",
                    protocolo, justificativa, data, idDFiscal);
            else
                Banco.Executar("UPDATE documentosfiscais SET protautorizacao = ?, dataautorizacao = ? WHERE iddfiscal = ?", protocolo, data, idDFiscal);
        }

        /// <summary>
        /// Removes both kinds of financial entries generated for the document, each with its own
        /// statement.
        /// </summary>
        public void ExcluirFinanceiro(int idDFiscal)
        {
            Banco.Executar("DELETE FROM lancamentos WHERE iddfiscal = ?", idDFiscal);
            Banco.Executar("DELETE FROM titulos WHERE iddfiscal = ?", idDFiscal);
        }

        #endregion Cancelamento

        #region Carta de correção

        /// <summary>
        /// colunaId null means no RETURNING, so every simple writable CCe property becomes an
        /// inserted column.
        /// </summary>
        public void IncluirCCe(CCe cce) => Banco.Inserir("cce", cce, null);

        /// <summary>
        /// Guarda na base o conteúdo do XML (procEventoNFe) da carta e os dados do seu registro.
        /// </summary>
        public void GravarArquivoXMLCCe(int idDFiscal, short sequencia, string arquivo, string protocolo, string dhRegEvento, string correcao) =>
            Banco.Executar("UPDATE cce SET arquivoxml = ?, protocolo = ?, dhregevento = ?, correcao = ? WHERE iddfiscal = ? AND sequencia = ?",
                File.ReadAllText(arquivo), protocolo, dhRegEvento, correcao, idDFiscal, sequencia);

        #endregion Carta de correção
    }
}
