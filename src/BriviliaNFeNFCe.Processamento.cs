/*
 * Turns the result of a fiscal-document exchange into local records. One path reads the IBS/CBS
 * tax groups of each item from a stored nfeProc XML. The other paths record an authorization, a
 * cancellation or a number-range voiding. All paths share the FiscalDocument held by the partial
 * class, the ObjDF and ObjAT data objects, and the global Cfg settings. After an authorization,
 * ProcessarAutorizacao writes status, protocol, XML path and QR digest, raises the return event,
 * and then calls GerirFinanceiro and GerirEstoque in that order. A cancellation deletes the
 * financial entries and calls GerirEstoque with the reverse flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NFe.Servicos.Retorno;
using EmitentePadrao = GENOMA.Modelos.Util.EmitentePadrao;
using Cfg = GENOMA.Modelos.Util.Config;
using GENOMA.Modelos;
using GENOMA.BLL;
using NFe.Classes;
using DFe.Classes.Flags;
using DFe.Utils;
using GENOMA.Modelos.ReformaTributaria;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {
        /// <summary>
        /// Builds one DocumentosFiscaisItensRT per item that carries an IBS/CBS classification. It
        /// returns null when the document has no items or when anything in the try block throws. It
        /// returns an empty list when items exist but none has a cClassTrib.
        /// </summary>
        public List<DocumentosFiscaisItensRT> ImportarIBSCBSdoXML(string pathXML)
        {
            try
            {
                // Any failure here, such as a missing file or XML that does not match nfeProc,
                // falls into the catch below, so callers see null rather than an exception.
                var nfe = FuncoesXml.ArquivoXmlParaClasse<nfeProc>(pathXML);
                var itensReforma = new List<DocumentosFiscaisItensRT>();

                // The null-conditional chain makes a missing nfeProc, NFe, infNFe or det list all
                // take the null return at the end, not the list path.
                if (nfe?.NFe?.infNFe?.det?.Any() == true)
                {
                    foreach (var item in nfe.NFe.infNFe.det)
                    {
                        // Items whose IBSCBS group or cClassTrib is absent or blank are skipped
                        // silently, so the result can be shorter than det.
                        if (!string.IsNullOrWhiteSpace(item.imposto?.IBSCBS?.cClassTrib))
                        {
                            var ibs = item.imposto.IBSCBS;
                            var detalhes = ibs.gIBSCBS;
                            var cbs = detalhes?.gCBS;
                            var ibsUF = detalhes?.gIBSUF;
                            var ibsMun = detalhes?.gIBSMun;

                            // Absent optional groups (gIBSCBS, gCBS, gIBSUF, gIBSMun, gDif, gRed)
                            // turn into zeros, not nulls. indDoacao is true only for the exact
                            // string "1". cClassTrib goes through int.Parse, so a non-numeric
                            // value throws and the whole call returns null. pDifIBS, pRedAliqIBS
                            // and pAliqEfetIBS come from the UF group only, never from the
                            // municipal group.
                            var novoItem = new DocumentosFiscaisItensRT
                            {
                                idDFiscalItem = item.nItem,
                                cClassTrib = new IBSCBS_cClassTrib
                                {
                                    CST = new IBSCBS_CST() { CST = (int)ibs.CST },
                                    cClassTrib = int.Parse(ibs.cClassTrib),
                                },
                                indDoacao = (ibs.indDoacao ?? "0") == "1",
                                vBC = ibs.gIBSCBS?.vBC ?? 0,
                                pCBS = cbs?.pCBS ?? 0,
                                pDifCBS = cbs?.gDif?.pDif ?? 0,
                                pRedAliqCBS = (cbs?.gRed?.pRedAliq ?? 0),
                                pAliqEfetCBS = (cbs?.gRed?.pAliqEfet ?? 0),
                                vCBS = cbs?.vCBS ?? 0,
                                pIBSUF = ibsUF?.pIBSUF ?? 0,
                                pIBSMun = ibsMun?.pIBSMun ?? 0,
                                pDifIBS = ibsUF?.gDif?.pDif ?? 0,
                                pRedAliqIBS = (ibsUF?.gRed?.pRedAliq ?? 0),
                                pAliqEfetIBS = (ibsUF?.gRed?.pAliqEfet ?? 0),
                                vIBSUF = ibsUF?.vIBSUF ?? 0,
                                vIBSMun = ibsMun?.vIBSMun ?? 0,
                                vIBS = detalhes?.vIBS ?? 0,
                            };

                            itensReforma.Add(novoItem);
                        }
                    }

                    // Every qualifying item is collected before returning, so one bad item
                    // throwing inside the loop discards the items already read.
                    return itensReforma;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Records an authorized document and then runs its financial and stock effects. pathXML is
        /// optional; when empty, the standard proc path is built from FiscalDocument. Because of
        /// the later .Value call, FiscalDocument.DataAutorizacao must be set whenever
        /// ProtAutorizacao is filled.
        /// </summary>
        public void ProcessarAutorizacao(string pathXML = null)
        {
            // The default path is DiretorioProc plus a subfolder named by a four-digit year and
            // two-digit month of Emissao, created on demand, with the file named key plus "-proc"
            // plus ModeloExtenso and ".xml".
            if (string.IsNullOrEmpty(pathXML))
            {
                //Caminho onde será salvo o xml da NFe no formato de procNFe
                var caminhoProc = Path.Combine(DiretorioProc, $"{FiscalDocument.Emissao:yyyyMM}");
                if (!Directory.Exists(caminhoProc))
                    Directory.CreateDirectory(caminhoProc);
                pathXML = Path.Combine(caminhoProc, $"{FiscalDocument.ChaveNFe}-proc{FiscalDocument.ModeloExtenso}.xml");
            }

            #region Atualiza dados da tabela NFe

            // Status is written before anything else and runs even without a protocol, so a
            // rejected or pending result still updates the status.
            ObjDF.AtualizarStatus(FiscalDocument);
            // SEFAZ message and protocol data are only stored when a protocol number came back;
            // DataAutorizacao.Value throws here if the date is null.
            if (!string.IsNullOrEmpty(FiscalDocument.ProtAutorizacao))
            {
                ObjDF.GravarMensagemSEFAZ(FiscalDocument);
                ObjDF.AlterarProtAutorizacao(FiscalDocument.idDFiscal, FiscalDocument.ProtAutorizacao, FiscalDocument.DataAutorizacao.Value, FiscalDocument.verAplic);
            }

            #endregion Atualiza dados da tabela NFe

            #region Guarda em arquivo o nfeProc originado da autorização

            // The path is recorded against the document only if the file already exists there;
            // this method never writes the XML itself.
            if (File.Exists(pathXML))
            {
                ObjDF.GravarArquivoXML(FiscalDocument.idDFiscal, pathXML);
            }

            #endregion Guarda em arquivo o nfeProc originado da autorização

            // The QR code and digest value are stored after the protocol block, whether or not a
            // protocol was present.
            ObjDF.GravarQRCodeDigestValue(FiscalDocument);

            // Listeners are notified before the financial and stock steps, so an exception in
            // those steps comes after the event has fired.
            DFeEventHub.RaiseRetDFe(this, null);

            #region Grava Financeiro

            // GerirFinanceiro may return without doing anything, depending on document and CFOP
            // flags.
            GerirFinanceiro();

            #endregion Grava Financeiro

            #region Movimenta produtos

            // False means an outbound CFOP removes stock and an inbound one adds it.
            GerirEstoque(false);

            #endregion Movimenta produtos

            #region Preenche número da nota fiscal no atendimento

            // Writes the document number into the entries of the linked service record; runs last,
            // after stock, so it is skipped if GerirEstoque throws.
            ObjAT.AlterarDocumentoLancamentosTitulos(FiscalDocument.IdAtendDocFiscal, FiscalDocument.Numero);

            #endregion Preenche número da nota fiscal no atendimento
        }

        /// <summary>
        /// Reverses an authorized document: stores the cancellation protocol with status code "C",
        /// deletes the financial entries tied to idDFiscal, refreshes status, then reverses stock.
        /// </summary>
        private void ProcessarCancelamento()
        {
            ObjDF.AtualizarProtocolo(FiscalDocument.idDFiscal, FiscalDocument.ProtCancelamento, "C", FiscalDocument.JustCancelamento, FiscalDocument.DataCancelamento);
            ObjDF.ExcluirFinanceiro(FiscalDocument.idDFiscal);
            ObjDF.AtualizarStatus(FiscalDocument); //atualiza status da nota
            // True flips the stock direction, so items whose CFOP is type "S" go back into stock.
            // The same early-return rules of GerirEstoque still apply, so documents skipped on
            // authorization are also skipped here.
            GerirEstoque(true);
        }

        /// <summary>
        /// Stores the authority's answer to a number-range voiding for the default issuer, together
        /// with the user's justification and the full raw response text.
        /// </summary>
        private void ProcessarInutilizacao(RetornoNfeInutilizacao retorno, string justificativa)
        {
            // Each .Value on the nullable infInut fields throws if the field is absent in the
            // response. Serie is zero-padded to three digits (1 becomes "001"). Modelo is the
            // numeric value of the model enum as text. dhRecbto uses the "G" general date-time
            // format of the current culture.
            new BLLNFe().IncluirInutilizacao(new NFeInutilizacao
            {
                idEmitente = EmitentePadrao.idEmitente,
                Ano = retorno.Retorno.infInut.ano.Value,
                NumInicial = retorno.Retorno.infInut.nNFIni.Value,
                NumFinal = retorno.Retorno.infInut.nNFFin.Value,
                Modelo = ((int)retorno.Retorno.infInut.mod.Value).ToString(),
                Serie = retorno.Retorno.infInut.serie.Value.ToString("D3"),
                Justificativa = justificativa,
                Protocolo = retorno.Retorno.infInut.nProt,
                Homolog = retorno.Retorno.infInut.tpAmb == TipoAmbiente.Homologacao,
                dhRecbto = retorno.Retorno.infInut.dhRecbto.Value.ToString("G"),
                retInutNFe = retorno.RetornoCompletoStr
            });
        }
        
        /// <summary>
        /// Creates cash entries (Lancamentos) or receivables/payables (Titulos) for each payment
        /// detail of the document. The choice for each row is driven by its payment-type flags and
        /// by the Cfg settings for cheques, credit cards and debit cards.
        /// </summary>
        private void GerirFinanceiro()
        {
            // No financial records for Finalidade 2, for documents already billed through a
            // service record, for CFOPs without xFinanceiro, or for bonus-type service records.
            // Also none for a TipoEmissao 9 document already marked "AU" with a protocol, which
            // keeps a later authorization of such a document from creating entries twice.
            if ((FiscalDocument.Finalidade == 2 || FiscalDocument.TemAtendimentoFaturado || !FiscalDocument.Cfop.xFinanceiro || FiscalDocument.AtendimentosDoTipoBonificacao) ||
                (FiscalDocument.TipoEmissao == 9 && FiscalDocument.Status == "AU" && !string.IsNullOrWhiteSpace(FiscalDocument.ProtAutorizacao)))
                return;

            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Registrando Financeiro. Aguarde!", false);

            // The in-memory payment rows are preferred; only when there are none are they loaded
            // from the database by idDFiscal.
            var detalhesPagto = FiscalDocument.DetalhesPagto?.Any() == true ? FiscalDocument.DetalhesPagto.ToList() : ObjDF.ListarDetalhePagto(FiscalDocument.idDFiscal, false);
            var indCheque = 1;
            var indCC = 1;
            var indDCred = 1;
            var parcela = 1;
            // The server time is read once, so every entry created in this call shares the same
            // launch, compensation, occurrence and issue timestamp.
            var dtHoraServidor = BLLGeral.DataHoraServidor;

            // With no payment rows at all, nothing is created and no per-row log is written, only
            // the initial message above.
            if (detalhesPagto?.Any() == true)
            {
                // Ordena por vencimento antes de gerar as parcelas abaixo
                detalhesPagto = detalhesPagto.OrderBy(x => x.Vencimento).ToList();

                // Holds the id of the last created record for the log line. It carries over
                // between rows, so a row that creates nothing logs the previous id (or 0 if none
                // yet).
                var idLancamento = 0L;

                // Flags are tested in a fixed order (cash, cheque, credit, debit, wallet, Pix),
                // and the first true one decides the branch; a row with no flag set creates
                // nothing but is still logged.
                foreach (var x in detalhesPagto)
                {
                    #region Dinheiro

                    // Cash becomes a cash entry already compensated and due at server time. It
                    // uses vPagFinal, not vPag.
                    if (x.Dinheiro)
                    {
                        // When a cash register id is present, Documento is the fixed text
                        // "SANGRIA" instead of model and number. The account falls back to
                        // Cfg.idContaCaixaPadrao when the document has no cash account.
                        var lancamento = new Lancamentos
                        {
                            idDFiscal = FiscalDocument.idDFiscal,
                            idPessoa = FiscalDocument.idPessoa,
                            idCentro = FiscalDocument.IdCentroDeCusto,
                            DataLancamento = dtHoraServidor,
                            DataCompensado = dtHoraServidor,
                            DataOcorrencia = dtHoraServidor,
                            DataVencimento = dtHoraServidor,
                            Documento = FiscalDocument.Caixa?.idCaixa > 0 ? "SANGRIA" : $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}",
                            Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero} - {FiscalDocument.Nome}",
                            Valor = x.vPagFinal,
                            idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                            idEmitente = EmitentePadrao.idEmitente,
                            NumControle = $"{FiscalDocument.idDFiscal}",
                            Obs = $"Lançamento gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}",
                            idConta = FiscalDocument.IdContaCaixa > 0 ? FiscalDocument.IdContaCaixa : Cfg.idContaCaixaPadrao,
                            idCaixa = FiscalDocument.Caixa?.idCaixa ?? 0
                        };

                        new BLLLancamentos().Incluir(lancamento);
                        idLancamento = lancamento.idLancamento;
                    }

                    #endregion Dinheiro

                    #region Cheque

                    else if (x.Cheque)
                    {
                        // Verifica se será preenchido lançamentos ou títulos do tipo cheque
                        if (Cfg.Cheque == 3)
                        {
                            // Cfg.Cheque 3 stores the cheque as an immediate cash entry; any other
                            // value creates a receivable below. Documento reads indCheque before
                            // Historico post-increments it, so both share the same sequence
                            // number. For two cheques with qtdParcelas 2, the documents end in
                            // ".1.2" and ".2.2".
                            var lancamento = new Lancamentos
                            {
                                idDFiscal = FiscalDocument.idDFiscal,
                                idPessoa = FiscalDocument.idPessoa,
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                DataLancamento = dtHoraServidor,
                                DataCompensado = dtHoraServidor,
                                DataOcorrencia = dtHoraServidor,
                                DataVencimento = dtHoraServidor,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCheque}.{x.qtdParcelas}",
                                Historico = $"N{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCheque++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                NumControle = $"CK.{x.ckNumero}", // CHEQUE
                                Valor = x.vPagFinal,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                idEmitente = EmitentePadrao.idEmitente,
                                Obs = $"Lançamento gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}",
                                idConta = FiscalDocument.IdContaCaixa > 0 ? FiscalDocument.IdContaCaixa : Cfg.idContaCaixaPadrao
                            };

                            new BLLLancamentos().Incluir(lancamento);
                            idLancamento = lancamento.idLancamento;
                        }
                        else
                        {
                            // The receivable form keeps the cheque's bank, agency, account,
                            // holder, tax id and change amount, and uses vPag for Valor and Total
                            // where the cash-entry form uses vPagFinal.
                            var titulo = new Titulos
                            {
                                RP = "R",
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                idPessoa = FiscalDocument.idPessoa,
                                idDFiscal = FiscalDocument.idDFiscal,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCheque}.{x.qtdParcelas}",
                                Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCheque++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                Vencimento = x.Vencimento,
                                Emissao = dtHoraServidor,
                                Portador = "CHEQUE",
                                Valor = x.vPag,
                                Total = x.vPag,
                                NumControle = $"CK.{x.ckNumero}",
                                CkNumero = x.ckNumero,
                                CkidBanco = x.ckidBanco,
                                CkTitular = x.ckTitular,
                                CkCPFCNPJ = x.ckCPFCNPJ,
                                ckAgencia = x.ckAgencia,
                                ckNumConta = x.ckNumConta,
                                CkTroco = x.Troco,
                                Cheque = true,
                                idEmitente = EmitentePadrao.idEmitente,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                Obs = $"Título gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}"
                            };
                            // After Incluir returns, the generated idTitulo is read from the same
                            // object for logging.
                            new BLLTitulos().Incluir(titulo, titulo.Valor, 1);
                            idLancamento = titulo.idTitulo;
                        }
                    }

                    #endregion Cheque

                    #region Cartão Crédito/Debito

                    else if (x.Credito)
                    {
                        //Verifica se será preenchido lançamentos ou títulos do tipo crédito
                        if (Cfg.cCredito == 2)
                        {
                            // Cfg.cCredito 2 creates a card receivable. The fee is Tarifa percent
                            // of vPag, rounded to two decimals through "N2" formatting: a 2.5 fee
                            // on 99.90 gives 2.4975, which becomes 2.50.
                            var titulo = new Titulos
                            {
                                RP = "R",
                                Cartao = true,
                                idCartao = x.Cartao.idCartao,
                                TarifaCartao = Convert.ToDecimal((x.Cartao.Tarifa * x.vPag / 100).ToString("N2")),
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                idPessoa = FiscalDocument.idPessoa,
                                idDFiscal = FiscalDocument.idDFiscal,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCC}.{x.qtdParcelas}",
                                Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCC++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                Vencimento = x.Vencimento,
                                Emissao = dtHoraServidor,
                                Valor = x.vPag,
                                Total = x.vPag,
                                Portador = x.Cartao.Descricao,
                                NumControle = x.cAut_Opc,
                                idEmitente = EmitentePadrao.idEmitente,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                idContaPrevista = x.idCCP,
                                Obs = $"Título gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}"
                            };
                            new BLLTitulos().Incluir(titulo, titulo.Valor, 1);
                            idLancamento = titulo.idTitulo;
                        }
                        else if (Cfg.cCredito == 3)
                        {
                            // Cfg.cCredito 3 books the card payment directly into the card's
                            // account. For any other setting no record is made for a credit row.
                            var lancamento = new Lancamentos
                            {
                                idDFiscal = FiscalDocument.idDFiscal,
                                idPessoa = FiscalDocument.idPessoa,
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                DataLancamento = dtHoraServidor,
                                DataCompensado = dtHoraServidor,
                                DataOcorrencia = dtHoraServidor,
                                DataVencimento = dtHoraServidor,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCC}.{x.qtdParcelas}",
                                Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indCC++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                NumControle = x.cAut_Opc,
                                Valor = x.vPagFinal,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                idEmitente = EmitentePadrao.idEmitente,
                                Obs = $"Lançamento gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}",
                                idConta = x.Cartao.idConta
                            };

                            new BLLLancamentos().Incluir(lancamento);
                            idLancamento = lancamento.idLancamento;
                        }
                    }
                    else if (x.Debito)
                    {
                        //Verifica se será preenchido lançamentos ou títulos do tipo débito
                        if (Cfg.cDebito == 2)
                        {
                            // Debit rows use their own counter indDCred, so the numbering of
                            // credit and debit documents each starts at 1 independently.
                            var titulo = new Titulos
                            {
                                RP = "R",
                                Cartao = true,
                                idCartao = x.Cartao.idCartao,
                                TarifaCartao = Convert.ToDecimal((x.Cartao.Tarifa * x.vPag / 100).ToString("N2")),
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                idPessoa = FiscalDocument.idPessoa,
                                idDFiscal = FiscalDocument.idDFiscal,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indDCred}.{x.qtdParcelas}",
                                Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indDCred++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                Vencimento = x.Vencimento,
                                Emissao = dtHoraServidor,
                                Valor = x.vPag,
                                Total = x.vPag,
                                Portador = x.Cartao.Descricao,
                                NumControle = x.cAut_Opc,
                                idEmitente = EmitentePadrao.idEmitente,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                idContaPrevista = x.idCCP,
                                Obs = $"Título gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}"
                            };
                            new BLLTitulos().Incluir(titulo, titulo.Valor, 1);
                            idLancamento = titulo.idTitulo;
                        }
                        else if (Cfg.cDebito == 3)
                        {
                            // Cfg.cDebito 3 books directly into the card's account; settings other
                            // than 2 or 3 create nothing for debit rows.
                            var lancamento = new Lancamentos
                            {
                                idDFiscal = FiscalDocument.idDFiscal,
                                idPessoa = FiscalDocument.idPessoa,
                                idCentro = FiscalDocument.IdCentroDeCusto,
                                DataLancamento = dtHoraServidor,
                                DataCompensado = dtHoraServidor,
                                DataOcorrencia = dtHoraServidor,
                                DataVencimento = dtHoraServidor,
                                Documento = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indDCred}.{x.qtdParcelas}",
                                Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{indDCred++}.{x.qtdParcelas} - {FiscalDocument.Nome}",
                                NumControle = x.cAut_Opc,
                                Valor = x.vPagFinal,
                                idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                                idEmitente = EmitentePadrao.idEmitente,
                                Obs = $"Lançamento gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}",
                                idConta = x.Cartao.idConta
                            };

                            new BLLLancamentos().Incluir(lancamento);
                            idLancamento = lancamento.idLancamento;
                        }
                    }

                    #endregion Cartão Crédito

                    #region Outros

                    else if (x.Carteira)
                    {
                        // Wallet rows become a receivable when TipoOperacao is 1 and a payable
                        // otherwise. A Documento supplied on the row overrides the generated
                        // model.number.parcel.total text in both Documento and Historico. The
                        // boleto document number "Numero/parcela" is only filled when
                        // Cfg.PreencherBolNumDocNFe is set.
                        var titulo = new Titulos
                        {
                            RP = FiscalDocument.TipoOperacao == 1 ? "R" : "P",
                            idCentro = FiscalDocument.IdCentroDeCusto,
                            idPessoa = FiscalDocument.idPessoa,
                            idDFiscal = FiscalDocument.idDFiscal,
                            Documento = !string.IsNullOrEmpty(x.Documento) ? x.Documento : $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{parcela}.{x.qtdParcelas}",
                            Historico = (!string.IsNullOrEmpty(x.Documento) ? x.Documento : $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero}.{parcela}.{x.qtdParcelas}") + " - " + FiscalDocument.Nome,
                            BoletoNumeroDocumento = Cfg.PreencherBolNumDocNFe ? $"{FiscalDocument.Numero}/{parcela}" : string.Empty, // Número da parcela do título
                            Vencimento = x.Vencimento,
                            Emissao = dtHoraServidor,
                            Valor = x.vPag,
                            Total = x.vPag,
                            Portador = x.Portador,
                            NumControle = x.cAut_Opc,
                            idEmitente = EmitentePadrao.idEmitente,
                            idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                            idContaPrevista = x.idCCP,
                            Obs = $"Título gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}"
                        };
                        new BLLTitulos().Incluir(titulo, titulo.Valor, 1);
                        idLancamento = titulo.idTitulo;
                        // Only wallet rows advance parcela, so a wallet installment number counts
                        // wallet rows alone; a cash row between two wallet rows does not change
                        // it.
                        parcela++;
                    }
                    else if (x.Pix)
                    {
                        // Pix becomes a compensated cash entry with the row's own Documento. The
                        // account comes from idCCP rather than the cash account, and NumControle
                        // is set to the fiscal document id.
                        var lancamento = new Lancamentos
                        {
                            idDFiscal = FiscalDocument.idDFiscal,
                            idPessoa = FiscalDocument.idPessoa,
                            idCentro = FiscalDocument.IdCentroDeCusto,
                            DataLancamento = dtHoraServidor,
                            DataCompensado = dtHoraServidor,
                            DataOcorrencia = dtHoraServidor,
                            DataVencimento = dtHoraServidor,
                            Documento = x.Documento,
                            Historico = $"{FiscalDocument.ModeloExtenso}{FiscalDocument.Numero} - {FiscalDocument.Nome}",
                            Valor = x.vPagFinal,
                            idGFinanceiro = x.GFinanceiro.idGFinanceiro,
                            idEmitente = EmitentePadrao.idEmitente,
                            NumControle = FiscalDocument.idDFiscal.ToString(),
                            Obs = $"Lançamento gerado pelo emissor de {FiscalDocument.ModeloExtenso} referente a Nota número {FiscalDocument.Numero}, série {FiscalDocument.Serie}.\nChave de acesso: {FiscalDocument.ChaveNFe}\n{FiscalDocument.InfoContribuinte}",
                            idConta = x.idCCP,
                        };

                        new BLLLancamentos().Incluir(lancamento);
                        idLancamento = lancamento.idLancamento;
                    }

                    #endregion Outros

                    // Logs the row's string form with the id stored last, once per payment row.
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{x} | {idLancamento}", false);
                }
            }
        }
        
        /// <summary>
        /// Adds or removes stock for each item according to its CFOP type. The cancelamento flag
        /// inverts the direction so a cancellation undoes the authorization's movement.
        /// </summary>
        private void GerirEstoque(bool cancelamento)
        {
            // Same skip rules as GerirFinanceiro, except the CFOP flag checked is xEstoque and the
            // last test is NaoMovEstoque instead of the bonus test.
            if ((FiscalDocument.Finalidade == 2 || FiscalDocument.TemAtendimentoFaturado || !FiscalDocument.Cfop.xEstoque || FiscalDocument.NaoMovEstoque) ||
                (FiscalDocument.TipoEmissao == 9 && FiscalDocument.Status == "AU" && !string.IsNullOrWhiteSpace(FiscalDocument.ProtAutorizacao)))
                return;

            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Movimentando Estoque dos itens. Aguarde!", false);

            // Reaching this point with no items is an error, unlike the financial step, which
            // simply does nothing.
            if (FiscalDocument.Itens == null || !FiscalDocument.Itens.Any())
                throw new ApplicationException("Sem itens para gerenciar o estoque");

            var itens = new BLLItens();

            foreach (var item in FiscalDocument.Itens)
            {
                // A zero CFOP throws in the middle of the loop; stock already moved for earlier
                // items is not undone here.
                if (item.CFOP == 0)
                    throw new ApplicationException("CFOP do item não pode estar zerado");

                // Items with CFOP 5929 or 6929 never move stock and are not looked up.
                if (item.CFOP != 5929 && item.CFOP != 6929)
                {
                    // The CFOP row is fetched per item, and only items flagged xEstoque move.
                    // Inbound type "E" adds on authorization; outbound "S" adds back on
                    // cancellation. Every other combination, including any other Tipo value, calls
                    // EstoqueRemove, which receives the whole item instead of ids and quantity.
                    var cfop = ObjDF.ExibirCFOP(item.CFOP);

                    //Movimenta estoque 
                    if (item.xEstoque)
                    {
                        //Adiciona ao estoque
                        if ((cfop.Tipo == "E" && !cancelamento) ||
                            (cfop.Tipo == "S" && cancelamento))
                            itens.EstoqueAdd(item.idItem, item.idCodBarras, item.QtdeComercial);

                        //Remove do estoque
                        else
                            itens.EstoqueRemove(item);
                    }
                }
            }
        }

    }
}
