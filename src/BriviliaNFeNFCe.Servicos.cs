/*
 * Carries out the SEFAZ web-service operations for NF-e and NFC-e on the shared FiscalDocument:
 * service status, emission (including offline contingency), cancellation, protocol queries,
 * correction letters and voiding of number ranges. Each operation builds a ServicosNFe from
 * CarregarConfiguracoes, calls one service, maps the response into a DFeRetorno, reports progress
 * through DFeEventHub.RaiseLogDFe and publishes the outcome through RaiseRetDFe. Most operations
 * catch exceptions and log them instead of throwing; EmitirNF's pre-send checks and
 * InutilizarNumeracao throw to the caller. FiscalDocument must be set before any call except the
 * status check and voiding. EmitirNF reads DigestValueConfere right after Consultar has refreshed
 * DigestValueRetorno.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DFe.Classes.Flags;
using DFe.Utils;
using static WelvaRa.EnumsDFe;
using GENOMA.BLL;
using GENOMA.Modelos;
using GENOMA.Modelos.Enums;
using GENOMA.Modelos.Util;
using NFe.Classes;
using NFe.Classes.Informacoes.Identificacao;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Consulta;
using NFe.Classes.Servicos.Evento;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Tipos;
using NFe.Servicos;
using NFe.Servicos.Retorno;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {
        #region ConsultarStatusServico
        /// <summary>
        /// Consulta Status
        /// </summary>
        public void ConsultarStatusServico()
        {
            // Uses FiscalDocument?. so the check can run with no document loaded; in that case the
            // log entry receives a null DataLog.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument?.DataLog, "Consultando Status da SEFAZ para DF-e. Aguarde!", false);

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            try
            {
                // Only the top-level cStat and xMotivo are logged; no DFeRetorno is raised, so
                // RaiseRetDFe listeners get nothing from this check.
                var retorno = oServicoNFe.NfeStatusServico();

                DFeEventHub.RaiseLogDFe(this, FiscalDocument?.DataLog, $"{retorno.Retorno.cStat} - {retorno.Retorno.xMotivo}", false);
            }
            catch (Exception ex)
            {
                // Any exception is logged as its message and swallowed, so the caller cannot tell
                // from the method itself that the check failed.
                DFeEventHub.RaiseLogDFe(this, FiscalDocument?.DataLog, ex.Message ?? "", false);
            }
        }

        #endregion

        #region EmitirNF (substitui a rotina em Atendimentos.vb, mais especificamente: btnModelo55_Click(), btnModelo65_Click() e atualizaçãoNF())
        /// <summary>
        /// Emitir nota fiscal
        /// </summary>
        /// <param name="reenviarContingenciaOffLineNFCe"></param>
        public void EmitirNF(bool reenviarContingenciaOffLineNFCe = false)
        {
            // carrega NF (e itens) e Atendimento
            FiscalDocument = ObjDF.Exibir(FiscalDocument.idDFiscal, true);
            // insere os detalhes de pagamento na NF
            FiscalDocument.DetalhesPagto = (FiscalDocument.IdAtendDocFiscal?.Any() ?? false) && (FiscalDocument.TemAtendimentoFaturado || FiscalDocument.EhNFCe) ?
                ObjAT.RelatAtendDetalhesPagtos(FiscalDocument.IdAtendDocFiscal?.FirstOrDefault() ?? 0) :
                ObjDF.ListarDetalhePagto(FiscalDocument.idDFiscal, false);

            // FiscalDocument has just been reloaded with its items. Payment details come from the
            // first linked attendance when there is one and the document is either billed or an
            // NFC-e; otherwise they come from the document's own payment list.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Emitindo {FiscalDocument.ModeloExtenso}. Aguarde!");

            // These checks run before the try block, so the ApplicationException reaches the
            // caller after being logged, unlike the send failures handled below.
            if (!(FiscalDocument.Itens?.Any() ?? false))
            {
                string msg = $"Itens da {FiscalDocument.ModeloExtenso} não informados.";
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, msg);
                throw new ApplicationException(msg);
            }

            // A CFOP of 0 counts as not informed, and a single such item stops the whole emission.
            if (FiscalDocument.Itens.Any(item => item.CFOP == 0))
            {
                var msg = "Há item sem CFOP informado.";
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, msg);
                throw new ApplicationException(msg);
            }

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            {
                // formata e carrega NF a ser enviada
                var nota = ObterNota();
                // A null note ends emission silently here: nothing is logged and no RetDFe is
                // raised by this method.
                if (nota is null)
                    return;

                // grava QRCode e digestValue
                ObjDF.GravarQRCodeDigestValue(FiscalDocument);

                // The QR code and digest value have already been stored at this point, so they
                // persist even if the send below fails.
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Montando XML da {FiscalDocument.ModeloExtenso} com as informações obtidas. Aguarde!");

                // int.Parse of Lote also runs inside this try, so a non-numeric lot number, like
                // any service error, is only logged and no RetDFe is raised.
                try
                {
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Enviando XML da {FiscalDocument.ModeloExtenso} para a SEFAZ. Aguarde!");
                    #region Enviar
                    DFeRetorno oDFeRetorno = new()
                    {
                        NotaFiscal = nota
                    };
                    // Normal emissions, and offline NFC-e being resent, go to SEFAZ synchronously
                    // as a one-note lot. A first offline emission is not sent. Instead a local
                    // response is built with batch code 104 and protocol code 100, stamped with
                    // the emission time, so the code below treats it like an authorized note.
                    // Example: tpEmis teOffLine with reenviar false yields Codigo 100 and the
                    // motive marked as contingency.
                    var retorno = oDFeRetorno.NotaFiscal.infNFe.ide.tpEmis != TipoEmissao.teOffLine || reenviarContingenciaOffLineNFCe ? 
                        oServicoNFe.NFeAutorizacao(int.Parse(FiscalDocument.Lote), IndicadorSincronizacao.Sincrono, new List<NFe.Classes.NFe>() { oDFeRetorno.NotaFiscal }) :
                        new
                            RetornoNFeAutorizacao(null, null, null, new retEnviNFe()
                            {
                                tpAmb = oDFeRetorno.NotaFiscal.infNFe.ide.tpAmb,
                                verAplic = oDFeRetorno.NotaFiscal.infNFe.versao,
                                cStat = 104,
                                xMotivo = "Emissão em contingência Offline",
                                dhRecbto = oDFeRetorno.NotaFiscal.infNFe.ide.dhEmi.DateTime,
                                protNFe = new protNFe()
                                {
                                    infProt = new()
                                    {
                                        cStat = 100,
                                        xMotivo = $"Autorizado o uso da {FiscalDocument.ModeloExtenso} | EM CONTINGÊNCIA",
                                        tpAmb = oDFeRetorno.NotaFiscal.infNFe.ide.tpAmb,
                                        verAplic = oDFeRetorno.NotaFiscal.infNFe.versao,
                                        dhRecbto = oDFeRetorno.NotaFiscal.infNFe.ide.dhEmi.DateTime
                                    }
                                }
                            });
                    // The batch-level status is recorded first and is replaced by the protocol
                    // status only when the batch code is 104.
                    oDFeRetorno.Codigo = retorno.Retorno.cStat;
                    oDFeRetorno.Motivo = retorno.Retorno.xMotivo;

                    // Only a 104 response carries protNFe here. Any other batch code is logged
                    // below and published without InfProt or Protocolo.
                    if (oDFeRetorno.Codigo == 104) 
                    {
                        oDFeRetorno.Codigo = retorno.Retorno.protNFe.infProt.cStat;
                        oDFeRetorno.Motivo = retorno.Retorno.protNFe.infProt.xMotivo;
                        oDFeRetorno.InfProt = retorno.Retorno.protNFe.infProt;
                        oDFeRetorno.Protocolo = oDFeRetorno.InfProt.nProt;
                        oDFeRetorno.Data = oDFeRetorno.InfProt.dhRecbto.DateTime;

                        // Only codes 100, 101, 150 and 151 are analysed as accepted. Every other
                        // protocol code is logged, and only 204 gets further handling.
                        if (!new[] { 100, 101, 150, 151 }.Contains(oDFeRetorno.Codigo))
                        {
                            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{oDFeRetorno.Codigo} - {oDFeRetorno.Motivo}");

                            // For 204 the existing protocol is fetched with Consultar, which also
                            // refreshes DigestValueRetorno. If Consultar fails it returns null,
                            // and that null is what Duplicada holds.
                            if (oDFeRetorno.Codigo == 204)
                            {
                                // NFe duplicidade consulta para pegar protocolo
                                oDFeRetorno.Duplicada = Consultar(oDFeRetorno.NotaFiscal);

                                // The duplicate record is analysed only when the digest check
                                // passes. Otherwise the earlier log line is the only trace, and
                                // the published Codigo stays 204.
                                if (DigestValueConfere)
                                {
                                    // Neste ponto deve ser passado o DFe sendo o da emissão e o da duplicidade (apenas nos campos necessários)
                                    AnalisarQuandoEnviada(oDFeRetorno.Duplicada, retorno);
                                }
                            }
                        }
                        else
                        {
                            // 100 - Autorizada o uso da NF-e, 150 - Autorizada o uso fora do prazo
                            AnalisarQuandoEnviada(oDFeRetorno, retorno);
                        }
                    }
                    else
                    {
                        // For non-104 batch codes, InfProt and Protocolo stay unset on the
                        // published result.
                        DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{oDFeRetorno.Codigo} - {oDFeRetorno.Motivo}");
                    }
                    // The result is published for every outcome that did not throw, rejections
                    // included, with the current FiscalDocument attached.
                    oDFeRetorno.NF = FiscalDocument;

                    DFeEventHub.RaiseRetDFe(this, oDFeRetorno);
                    #endregion Enviar
                }
                catch (Exception ex)
                {
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                }
            }
        }
        #endregion EmitirNF

        #region Cancelar
        /// <summary>
        /// Cancelar NF
        /// </summary>
        public void Cancelar()
        {
            // Cancellation uses the lot, authorization protocol, key and justification already
            // stored on FiscalDocument.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Cancelando {FiscalDocument.ModeloExtenso}. Aguarde!");

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            {
                try
                {
                    // The event sequence is always 1, and the emitter CNPJ comes from
                    // EmitentePadrao instead of the document.
                    var retorno = oServicoNFe.RecepcaoEventoCancelamento(int.Parse(FiscalDocument.Lote), 1, FiscalDocument.ProtAutorizacao, FiscalDocument.ChaveNFe, FiscalDocument.JustCancelamento, EmitentePadrao.CNPJ_SemFormatacao);

                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retorno.Retorno.cStat} - {retorno.Retorno.xMotivo}");

                    #region Salvar

                    // Status starts as the document's current status, so listeners see it
                    // unchanged unless the cancellation is confirmed below.
                    DFeRetorno oDFeRetorno = new()
                    {
                        Status = FiscalDocument.Status,
                        Codigo = retorno.Retorno.cStat,
                        Motivo = retorno.Retorno.xMotivo
                    };
                    // Only a batch code of 128 leads to the event being inspected. Any other code
                    // is published as-is with the batch motive.
                    if (oDFeRetorno.Codigo == 128) // Lote processado
                    {
                        // Only the first returned event is examined, even if several come back.
                        if (retorno.ProcEventosNFe is not null && retorno.ProcEventosNFe.Any())
                        {
                            oDFeRetorno.Codigo = retorno.ProcEventosNFe.First().retEvento.infEvento.cStat;
                            oDFeRetorno.Motivo = retorno.ProcEventosNFe.First().retEvento.infEvento.xMotivo;
                            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{oDFeRetorno.Codigo} - {oDFeRetorno.Motivo}");

                            // Accepted when the event code is 135 for a cancellation event type,
                            // or when the code is 101 for any type. Example: 135 with
                            // TeNfeCancelamento passes, while 135 with another event type fails
                            // and leaves Status unchanged.
                            if ((retorno.ProcEventosNFe.First().retEvento.infEvento.cStat == 135 &&
                                retorno.ProcEventosNFe.First().retEvento.infEvento.tpEvento == NFeTipoEvento.TeNfeCancelamento) ||
                                retorno.ProcEventosNFe.First().retEvento.infEvento.cStat == 101)
                            {
                                // FiscalDocument is updated before GravarXMLCancelamento and
                                // ProcessarCancelamento run, so both see status CA and the
                                // cancellation protocol and date.
                                FiscalDocument.Status = "CA";
                                FiscalDocument.ProtCancelamento = retorno.ProcEventosNFe.First().retEvento.infEvento.nProt;
                                FiscalDocument.DataCancelamento = retorno.ProcEventosNFe.First().retEvento.infEvento.dhRegEvento;

                                oDFeRetorno.Status = "CA";
                                oDFeRetorno.Protocolo = retorno.ProcEventosNFe.First().retEvento.infEvento.nProt;
                                oDFeRetorno.Data = retorno.ProcEventosNFe.First().retEvento.infEvento.dhRegEvento;
                                oDFeRetorno.DataRegEvento = retorno.ProcEventosNFe.First().retEvento.infEvento.ProxydhRegEvento;
                                oDFeRetorno.Motivo = retorno.ProcEventosNFe.First().retEvento.infEvento.xMotivo;

                                // Fixando
                                oDFeRetorno.Codigo = 101;

                                // Tipo Evento
                                oDFeRetorno.Evento = DFe_TpEvento.TeNfeCancelamento;

                                // Gravar XML
                                GravarXMLCancelamento(oDFeRetorno, retorno.ProcEventosNFe.First());

                                // Processar a NF
                                ProcessarCancelamento();

                                // The published Codigo is forced to 101 even when SEFAZ answered
                                // 135, so listeners see a single cancelled code.
                                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"101 - {FiscalDocument.ModeloExtenso} Cancelada | Protocolo: {oDFeRetorno.Protocolo}");
                            }
                        }
                    }

                    // Raised for every outcome that did not throw, including rejected events and
                    // non-128 batch codes.
                    DFeEventHub.RaiseRetDFe(this, oDFeRetorno);
                    #endregion Salvar
                }
                catch (Exception ex)
                {
                    // Exceptions, including a non-numeric Lote, are logged and swallowed, and no
                    // RetDFe is raised.
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                }
            }
        }
        #endregion Cancelar

        #region ConsultarStatusEnviada (substitui a rotina em DFeConsultar.vb, mais especificamente: btConsultar_Click())
        /// <summary>
        /// Consultar DF-e
        /// </summary>
        public void ConsultarStatusEnviada()
        {
            // Queries by access key only. The signed XML for the same key is loaded from disk to
            // pair with the response.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Consultando {FiscalDocument.ModeloExtenso}. Aguarde!");

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            {
                try
                {
                    // Only the key is sent, so this works for notes whose local status is stale.
                    var retorno = oServicoNFe.NfeConsultaProtocolo(FiscalDocument.ChaveNFe);

                    #region Salvar

                    // The note is read from the signed-XML folder as <key>.xml. If the file is
                    // missing or unreadable, the exception is caught below, the query result is
                    // discarded and no RetDFe is raised.
                    DFeRetorno oDFeRetorno = new()
                    {
                        Codigo = retorno.Retorno.cStat,
                        Motivo = retorno.Retorno.xMotivo,
                        NotaFiscal = FuncoesXml.ArquivoXmlParaClasse<NFe.Classes.NFe>(Path.Combine(DiretorioAssinados, FiscalDocument.ChaveNFe + ".xml")),
                    };

                    // Unlike Consultar, no comparison with the local status is made: every
                    // response goes straight to AnalisarQuandoEnviada.
                    AnalisarQuandoEnviada(oDFeRetorno, retorno);
                    oDFeRetorno.NF = FiscalDocument;
                    DFeEventHub.RaiseRetDFe(this, oDFeRetorno);
                    #endregion Salvar
                }
                catch (Exception ex)
                {
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                }
            }
        }
        #endregion ConsultarStatusEnviada
        /// <summary>
        /// Passes no note, so the returned DFeRetorno carries a null NotaFiscal.
        /// </summary>
        public DFeRetorno Consultar() => Consultar(null);
        #region Consultar
        /// <summary>
        /// Returns the analysed result, or null when the call fails or when the local status
        /// already matches SEFAZ.
        /// </summary>
        public DFeRetorno Consultar(NFe.Classes.NFe nota)
        {
            // A document in DeptaFinanceiro status is being queried as part of cancellation. This
            // mode suppresses the progress and error logs and changes how the result is published.
            bool consultandoParaCancelar = FiscalDocument.StatusWrapper == StatusNotasFiscais.DeptaFinanceiro;

            if (!consultandoParaCancelar)
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Consultando {FiscalDocument.ModeloExtenso}. Aguarde!");

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            {
                try
                {
                    // Queries the protocol by the access key stored on FiscalDocument; the nota
                    // argument is only attached to the result.
                    var retorno = oServicoNFe.NfeConsultaProtocolo(FiscalDocument.ChaveNFe);

                    #region Salvar

                    // protNFe can be absent, for example when the key is unknown. Its fields then
                    // fall back to empty strings and Data to null.
                    DFeRetorno oDFeRetorno = new()
                    {
                        InfProt = retorno.Retorno.protNFe?.infProt,
                        Status = FiscalDocument.Status,
                        Codigo = retorno.Retorno.cStat,
                        Motivo = retorno.Retorno.xMotivo,
                        Protocolo = retorno.Retorno.protNFe?.infProt?.nProt ?? string.Empty,
                        Chave = retorno.Retorno.protNFe?.infProt.chNFe ?? string.Empty,
                        DataRegEvento = retorno.Retorno.protNFe?.infProt?.ProxyDhRecbto ?? string.Empty,
                        VerAplic = retorno.Retorno.protNFe?.infProt?.verAplic ?? string.Empty,
                        Data = retorno.Retorno.protNFe?.infProt?.dhRecbto is null ? null : retorno.Retorno.protNFe.infProt.dhRecbto.DateTime,
                        NotaFiscal = nota,
                    };

                    // This summary is logged even in cancellation mode, where the other progress
                    // messages are suppressed.
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, oDFeRetorno.ToString());

                    // Skips analysis when the note was not issued with TipoEmissao 9 and the local
                    // status already agrees with SEFAZ: CA with 101 or 151, or AU with 100 or 150.
                    // Example: AU with code 100 and TipoEmissao 1 only publishes the status, while
                    // the same pair with TipoEmissao 9 goes to full analysis.
                    if (FiscalDocument.TipoEmissao != 9 &&
                        ((FiscalDocument.Status == "CA" && new[] { 101, 151 }.Contains(oDFeRetorno.Codigo)) ||  // 101 - Cancelamento de NF-e Homologado
                                                                                                    // 151 - Cancelamento de NF-e Homologado Fora de Prazo
                            (new[] { "AU" }.Contains(FiscalDocument.Status) && new[] { 100, 150 }.Contains(oDFeRetorno.Codigo)))) // 100 - Uso Autorizado, 150 - Uso Autorizado Fora de Prazo
                    {
                        // The result is marked status-only and published. This branch does not
                        // return it, so execution reaches the final return null.
                        oDFeRetorno.ApenasConsultaStatus = true;
                        DFeEventHub.RaiseRetDFe(this, oDFeRetorno);
                    }
                    else
                    {
                        // The SEFAZ digest value is stored for a later digest comparison, as
                        // EmitirNF does after a 204 rejection. It is empty when there is no
                        // protocol.
                        DigestValueRetorno = retorno.Retorno.protNFe?.infProt?.digVal ?? string.Empty;
                        // Logging inside the analysis is turned off in cancellation mode.
                        AnalisarQuandoAutorizada(oDFeRetorno, retorno, !consultandoParaCancelar);
                        // In cancellation mode the result is published only once analysis reports
                        // Cancelada. In normal mode publishing is left to the analysis or to the
                        // caller.
                        if (consultandoParaCancelar && oDFeRetorno.StatusWrapper == StatusNotasFiscais.Cancelada)
                        {
                            oDFeRetorno.NF = FiscalDocument;
                            DFeEventHub.RaiseRetDFe(this, oDFeRetorno);

                        }

                        // Returned on the analysis path only.
                        return oDFeRetorno;
                    }

                    #endregion Salvar
                }
                catch (Exception ex)
                {
                    // Errors are silent in cancellation mode and null is returned, so callers must
                    // check for null.
                    if (!consultandoParaCancelar)
                        DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                }
            }
            // Reached after an exception and after the status-only branch.
            return null;

        }
        #endregion Consultar

        #region EmitirCartaCorrecao
        /// <summary>
        /// Emitir Carta de Correçao
        /// </summary>
        public void EmitirCartaCorrecao(string Correcao)
        {
            // Sends a correction letter whose text goes unchanged to SEFAZ and to the database
            // record.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Enviando Carta de Correção. Aguarde!");
            // The value from UltimaSequencia is used unchanged as the event sequence, in the PDF
            // file name and in the stored CCe record.
            short sequencia = ObjDF.UltimaSequencia(FiscalDocument.idDFiscal);

            using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(), certificado: null);
            {
                try
                {
                    // The lot comes from FiscalDocument.Lote, parsed inside the try, so a bad
                    // value is only logged.
                    var retorno = oServicoNFe.RecepcaoEventoCartaCorrecao(int.Parse(FiscalDocument.Lote), sequencia, FiscalDocument.ChaveNFe, Correcao, EmitentePadrao.CNPJ_SemFormatacao);
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retorno.Retorno.cStat} - {retorno.Retorno.xMotivo}");

                    #region Salvar
                    // Starts with the batch status and is overwritten by the first event's status
                    // when events are returned.
                    DFeRetorno oDFeRetorno = new()
                    {
                        Codigo = retorno.Retorno.cStat,
                        Motivo = retorno.Retorno.xMotivo
                    };
                    // With no events, the batch code and motive are published without a protocol.
                    if (retorno.Retorno.retEvento is not null && retorno.Retorno.retEvento.Any())
                    {
                        oDFeRetorno.Codigo = retorno.Retorno.retEvento.First().infEvento.cStat;
                        oDFeRetorno.Motivo = retorno.Retorno.retEvento.First().infEvento.xMotivo;
                        DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{oDFeRetorno.Codigo} - {oDFeRetorno.Motivo}");

                        // Only the event type is checked, not its cStat, so a returned
                        // correction-letter event is recorded and saved even when its status is a
                        // rejection.
                        if (retorno.Retorno.retEvento.First().infEvento.tpEvento == NFeTipoEvento.TeNfeCartaCorrecao)
                        {
                            oDFeRetorno.Protocolo = retorno.Retorno.retEvento.First().infEvento.nProt;
                            oDFeRetorno.Data = retorno.Retorno.retEvento.First().infEvento.dhRegEvento;
                            oDFeRetorno.DataRegEvento = retorno.Retorno.retEvento.First().infEvento.ProxydhRegEvento;

                            // Tipo Evento
                            oDFeRetorno.Evento = DFe_TpEvento.TeNfeCartaCorrecao;

                            // Define Pastas
                            string diretorioProc = Path.Combine(DiretorioProc, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
                            // Files go into subfolders named by the emission date in yyyyMM form,
                            // created on demand under both the proc and PDF roots.
                            if (!Directory.Exists(diretorioProc))
                                Directory.CreateDirectory(diretorioProc);
                            string diretorioPdf = Path.Combine(DiretorioPdf, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
                            if (!Directory.Exists(diretorioPdf))
                                Directory.CreateDirectory(diretorioPdf);

                            // Gravar XML
                            oDFeRetorno.PathXML = Path.Combine(diretorioProc, "110110" + "-" + FiscalDocument.ChaveNFe + "-procEvento" + FiscalDocument.ModeloExtenso + ".xml");
                            // Only the path is set; no PDF is written by this method.
                            oDFeRetorno.PathPDF = Path.Combine(diretorioPdf, $"CCe{FiscalDocument.ChaveNFe}-{sequencia}.PDF");

                            // Writes the first processed event to PathXML. A failure here goes to
                            // the outer catch, so nothing is saved to the database and no RetDFe
                            // is raised.
                            FuncoesXml.ClasseParaArquivoXml(retorno.ProcEventosNFe.First(), oDFeRetorno.PathXML);
                            // The saved XML content itself is logged, using the flag the other log
                            // calls leave at its default.
                            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, Utils.ObterXml(oDFeRetorno.PathXML), true);

                            // Gravar no Banco
                            try
                            {
                                // The record is inserted without XML content. The file is attached
                                // in a second step only when ExisteXML reports it.
                                GENOMA.Modelos.CCe CCe = new()
                                {
                                    ArquivoXML = null,
                                    Correcao = Correcao,
                                    dhRegEvento = oDFeRetorno.DataRegEvento,
                                    idDFiscal = FiscalDocument.idDFiscal,
                                    Protocolo = oDFeRetorno.Protocolo,
                                    Sequencia = sequencia
                                };
                                ObjDF.IncluirCCe(CCe);

                                if (oDFeRetorno.ExisteXML)
                                {
                                    // Processar na base
                                    ObjDF.GravarArquivoXMLCCe(CCe.idDFiscal, CCe.Sequencia, oDFeRetorno.PathXML, CCe.Protocolo, CCe.dhRegEvento, Correcao);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Database errors are logged separately and do not stop the rest
                                // of the method, so the success message and RetDFe still follow.
                                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "ERRO AO GRAVAR ARQUIVO XML DA CCE NA BASE DE DADOS:");
                                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                            }

                            // Logged even if the database step above failed.
                            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Carta de Correção Registrada | Protocolo: {oDFeRetorno.Protocolo}");
                        }
                    }

                    // Published for every non-throwing outcome, rejected or accepted.
                    oDFeRetorno.NF = FiscalDocument;

                    DFeEventHub.RaiseRetDFe(this, oDFeRetorno);

                    #endregion Salvar
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the caller gets no exception and no result
                    // event.
                    DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex.Message);
                }
            }
        }
        #endregion EmitirCartaCorrecao

        #region InutilizarNumeracao (substitui a rotina em BLLInutilizacao.vb, mais especificamente: ProcessarInutilizacao())
        /// <summary>
        /// Voids a number range and returns the result on success; unlike the other operations it
        /// reports failure by throwing.
        /// </summary>
        public DFeRetorno InutilizarNumeracao(GENOMA.Modelos.DFeInutilizacao dfeInutil)
        {
            // There is no FiscalDocument here, so the log context and configuration are built from
            // the request. Model 55 maps to NFe and any other model to NFCe.
            DataDFeLog oDataLog = new()
            {
                Numero = dfeInutil.NumeroInicial,
                Serie = dfeInutil.Serie,
                Emissao = DateTime.Today,
                ModeloExtenso = dfeInutil.Modelo == 55 ? "NFe" : "NFCe"
            };
            DFeRetorno Ret = new();
            try
            {
                using ServicosNFe oServicoNFe = new(CarregarConfiguracoes(oDataLog), certificado: null);
                {
                    DFeEventHub.RaiseLogDFe(this, oDataLog, $"Enviando dados para inutilização na SEFAZ. Aguarde!");

                    // The emitter CNPJ comes from EmitentePadrao; model 55 selects NF-e and any
                    // other value NFC-e.
                    var retorno = oServicoNFe.NfeInutilizacao(EmitentePadrao.CNPJ_SemFormatacao, dfeInutil.AnoAbreviado, dfeInutil.Modelo == 55 ? ModeloDocumento.NFe : ModeloDocumento.NFCe, dfeInutil.Serie,
                        dfeInutil.NumeroInicial, dfeInutil.NumeroFinal, dfeInutil.Justificativa);
                    // Only infInut is read; the voiding result is decided by its cStat alone.
                    Ret.Codigo = retorno.Retorno.infInut.cStat;
                    Ret.Motivo = retorno.Retorno.infInut.xMotivo;
                    DFeEventHub.RaiseLogDFe(this, oDataLog, $"{Ret.Codigo} - {Ret.Motivo}");

                    // Only 102 counts as success, and only then are the protocol and date recorded
                    // and ProcessarInutilizacao run.
                    if (Ret.Codigo == 102) 
                    {
                        Ret.Protocolo = retorno.Retorno.infInut.nProt;
                        Ret.Data = retorno.Retorno.infInut.dhRecbto;
                        ProcessarInutilizacao(retorno, dfeInutil.Justificativa);
                    }
                    else
                    {
                        // Any other code becomes an exception carrying Ret.Mensagem, so the caller
                        // never gets a DFeRetorno for a rejection.
                        throw new Exception(Ret.Mensagem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the rejection above, is rethrown as a plain Exception
                // holding only the original message, so the original type and stack trace are not
                // kept.
                throw new Exception(ex.Message);
            }
            // Reached only after code 102.
            return Ret;
        }
        #endregion InutilizarNumeracao
    }
}
