/*
 * Reads the code returned by the fiscal web service for an NFe or NFCe and records the outcome on
 * both FiscalDocument and the DFeRetorno. Codes 100 or 150 mark the document as authorized, take
 * protocol data from whichever result type arrived, and write an nfeProc XML into a year-month
 * folder before ProcessarAutorizacao runs. Codes 101 or 151 go to the cancellation handler, which
 * uses the first event of a protocol query, saves it as a procEvento XML and then calls
 * ProcessarCancelamento. Any other code is only logged with its reason. A separate helper builds
 * one referenced-document entry from a reference item.
 */
using System;
using System.Linq;
using System.IO;
using DFe.Utils;
using NFe.Utils;
using Auxiliar;
using GENOMA;
using GENOMA.Modelos;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {
        /// <summary>
        /// If result is neither of the two response types checked below, retornar keeps the values
        /// it already had, versao stays empty and the nfeProc gets an empty protNFe.
        /// </summary>
        private void AnalisarQuandoEnviada(DFeRetorno retornar, object result)
        {
            if (new int[] { 100, 150 }.Contains(retornar.Codigo))
            {
                retornar.Status = "AU";
                var versao = string.Empty;
                var protocolo = new NFe.Classes.Protocolo.protNFe();

                // The consultation type is tried first; only if that cast gives null is the
                // authorization response tried.
                var statusAut = result as NFe.Servicos.Retorno.RetornoNfeConsultaProtocolo;
                if (statusAut != null)
                {
                    retornar.Protocolo = statusAut.Retorno.protNFe.infProt.nProt;
                    retornar.Data = statusAut.Retorno.protNFe.infProt.dhRecbto.DateTime;
                    retornar.DataRegEvento = statusAut.Retorno.protNFe.infProt.ProxyDhRecbto;
                    retornar.VerAplic = statusAut.Retorno.verAplic;
                    versao = statusAut.Retorno.versao;
                    protocolo = statusAut.Retorno.protNFe;
                }
                else
                {
                    var statusAcao = result as NFe.Servicos.Retorno.RetornoNFeAutorizacao;
                    if (statusAcao != null)
                    {
                        // When TipoEmissao is 9, no protocol number, dates or application version
                        // are copied from the response; the protocol is rebuilt from
                        // retornar.InfProt plus the response version.
                        if (FiscalDocument.TipoEmissao != 9)
                        {
                            retornar.Protocolo = statusAcao.Retorno.protNFe.infProt.nProt;
                            retornar.Data = statusAcao.Retorno.protNFe.infProt.dhRecbto.DateTime;
                            retornar.DataRegEvento = statusAcao.Retorno.protNFe.infProt.ProxyDhRecbto;
                            retornar.VerAplic = statusAcao.Retorno.verAplic;
                            versao = statusAcao.Retorno.versao;
                            protocolo = statusAcao.Retorno.protNFe;
                        }
                        else
                        {
                            protocolo = new NFe.Classes.Protocolo.protNFe()
                            {
                                versao = statusAcao.Retorno.versao,
                                infProt = retornar.InfProt
                            };
                        }
                    }
                }

                // FiscalDocument copies whatever retornar now holds, so in the TipoEmissao 9
                // branch these are values set before this call.
                FiscalDocument.Status = retornar.Status;
                FiscalDocument.ProtAutorizacao = retornar.Protocolo;
                FiscalDocument.DataAutorizacao = retornar.Data;
                FiscalDocument.verAplic = retornar.VerAplic;
                // The {0:yyyyMM} format gives six digits, year then two-digit month, so each month
                // gets its own folder; it is created if missing so the file write below can
                // succeed.
                var PathProc = Path.Combine(DiretorioProc, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
                if (!Directory.Exists(PathProc))
                    Directory.CreateDirectory(PathProc);
                var PathPdf = Path.Combine(DiretorioPdf, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
                if (!Directory.Exists(PathPdf))
                    Directory.CreateDirectory(PathPdf);

                retornar.PathXML = Path.Combine(PathProc, FiscalDocument.ChaveNFe + "-proc" + FiscalDocument.ModeloExtenso + ".xml");
                // D9 left-pads the number to nine digits, so Numero 123 becomes "000000123",
                // followed by the trimmed Modelo and the Serie.
                retornar.PathPDF = Path.Combine(PathPdf, string.Format("{0:D9}-{1}-{2}.pdf", FiscalDocument.Numero, FiscalDocument.Modelo.Trim(), FiscalDocument.Serie));

                var nfeProc = new NFe.Classes.nfeProc()
                {
                    NFe = retornar.NotaFiscal,
                    protNFe = protocolo,
                    versao = versao
                };

                // The XML is written before it is logged and before ProcessarAutorizacao, because
                // both of those read the file from PathXML.
                FuncoesXml.ClasseParaArquivoXml(nfeProc, retornar.PathXML);
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, Utils.ObterXml(retornar.PathXML, false), true);
                ProcessarAutorizacao(retornar.PathXML);
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retornar.Codigo} - {FiscalDocument.ModeloExtenso} Autorizada | Protocolo: {retornar.Protocolo}", false);
                return;
            }

            if (new int[] { 101, 151 }.Contains(retornar.Codigo))
            {
                // The direct cast throws InvalidCastException if result is an authorization
                // response rather than a consultation response.
                AnalisarQuandoAutorizada(retornar, (NFe.Servicos.Retorno.RetornoNfeConsultaProtocolo)result, true);
                return;
            }
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retornar.Codigo} - {retornar.Motivo}", false);
        }

        /// <summary>
        /// comLog only decides whether non-cancellation codes are logged; the cancellation path
        /// always logs.
        /// </summary>
        private void AnalisarQuandoAutorizada(DFeRetorno retornar, NFe.Servicos.Retorno.RetornoNfeConsultaProtocolo status, bool comLog = true)
        {
            if (new int[] { 101, 151 }.Contains(retornar.Codigo))
            {
                FiscalDocument.Status = "CA";
                // First() throws if procEventoNFe is empty, so a 101 or 151 response must carry at
                // least one event.
                FiscalDocument.ProtCancelamento = status.Retorno.procEventoNFe.First().retEvento.infEvento.nProt;
                FiscalDocument.DataCancelamento = status.Retorno.procEventoNFe.First().retEvento.infEvento.dhRegEvento;

                retornar.Status = "CA";
                retornar.Protocolo = status.Retorno.procEventoNFe.First().retEvento.infEvento.nProt;
                retornar.Data = status.Retorno.procEventoNFe.First().retEvento.infEvento.dhRegEvento;
                retornar.DataRegEvento = status.Retorno.procEventoNFe.First().retEvento.infEvento.ProxydhRegEvento;
                retornar.Evento = EnumsDFe.DFe_TpEvento.TeNfeCancelamento;
                // The event XML is saved before ProcessarCancelamento runs and before the
                // cancellation is logged.
                GravarXMLCancelamento(retornar, status.Retorno.procEventoNFe.First());

                ProcessarCancelamento();
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retornar.Codigo} - {FiscalDocument.ModeloExtenso} Cancelada | Protocolo: {retornar.Protocolo}", false);
                return;
            }
            if (comLog)
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"{retornar.Codigo} - {retornar.Motivo}", false);
        }

        private void GravarXMLCancelamento(DFeRetorno retornar, NFe.Classes.Servicos.Consulta.procEventoNFe procEvento)
        {
            var PathProc = Path.Combine(DiretorioProc, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
            if (!Directory.Exists(PathProc))
                Directory.CreateDirectory(PathProc);
            var PathPdf = Path.Combine(DiretorioPdf, string.Format("{0:yyyyMM}", FiscalDocument.Emissao));
            if (!Directory.Exists(PathPdf))
                Directory.CreateDirectory(PathPdf);
            // The file name joins a fixed prefix, the access key and the model name; the PDF path
            // is only recorded here, and no PDF is written.
            retornar.PathXML = Path.Combine(PathProc, "110111-" + FiscalDocument.ChaveNFe + "-procEvento" + FiscalDocument.ModeloExtenso + ".xml");
            retornar.PathPDF = Path.Combine(PathPdf, FiscalDocument.ChaveNFe + "-Cancelada.PDF");            
            FuncoesXml.ClasseParaArquivoXml(procEvento, retornar.PathXML);
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, Utils.ObterXml(retornar.PathXML, false), true);
        }


        /// <summary>
        /// Logs a message on every call. Only the three TipoDoc values handled below fill a field;
        /// any other type returns an NFref with nothing set.
        /// </summary>
        private NFe.Classes.Informacoes.Identificacao.NFref CriarReferenciaNF(DocumentosFiscaisRefNF itemRef)
        {
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Verificando documentos referenciados...", false);
            var refDoc = new NFe.Classes.Informacoes.Identificacao.NFref();

            if (itemRef.TipoDoc == TipoDFiscalRefNF.NFECTE)
            {
                refDoc.refNFe = itemRef.ChaveNFe;
            }
            else if (itemRef.TipoDoc == TipoDFiscalRefNF.REFNF)
            {
                refDoc.refNF = new NFe.Classes.Informacoes.Identificacao.refNF
                {
                    cUF = (DFe.Classes.Entidades.Estado)itemRef.CodUF,
                    AAMM = itemRef.AnoMes.ToString(),
                    serie = itemRef.Serie,
                    nNF = itemRef.NumNF,
                    CNPJ = itemRef.CPFCNPJ,
                    mod = (NFe.Classes.Informacoes.Identificacao.Tipos.refMod)itemRef.Modelo,
                };
            }
            else if (itemRef.TipoDoc == TipoDFiscalRefNF.REFECF)
            {
                refDoc.refNFP = new NFe.Classes.Informacoes.Identificacao.refNFP
                {
                    cUF = (DFe.Classes.Entidades.Estado)itemRef.CodUF,
                    AAMM = itemRef.AnoMes.ToString(),
                    serie = itemRef.Serie,
                    nNF = itemRef.NumNF,
                    CNPJ = Verificar.isCNPJ(itemRef.CPFCNPJ, false) ? itemRef.CPFCNPJ : null,
                    CPF = Verificar.isCPF(itemRef.CPFCNPJ, false) ? itemRef.CPFCNPJ : null,
                    mod = itemRef.Modelo.ToString(),
                    IE = string.IsNullOrEmpty(itemRef.IE) ? "ISENTO" : Converter.toNumeros(itemRef.IE)
                };
            }
            return refDoc;
        }


    }
}
