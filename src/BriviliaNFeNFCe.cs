/*
 * Builds the parts of an NF-e or NFC-e electronic fiscal document and sets up the shared service
 * settings used to send it. One fiscal document record is held in FiscalDocument, usually set by
 * the constructor. The helpers read from it and map its items, duplicates, payments, observations,
 * referenced notes, authorized XML readers and tax-reform data into the library's XML classes.
 * CarregarConfiguracoes checks how long the digital certificate has left, logs its progress
 * through DFeEventHub and fills the singleton ConfiguracaoServico.Instancia, so it must run before
 * any call that relies on those settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Auxiliar;
using DFe.Classes.Entidades;
using DFe.Classes.Flags;
using DFe.Utils;
using GENOMA.BLL;
using GENOMA.Modelos.Base.Infraestructure.Extensions;
using GENOMA.Modelos.Util;
using NFe.Classes.Informacoes;
using NFe.Classes.Informacoes.Cobranca;
using NFe.Classes.Informacoes.Detalhe;
using NFe.Classes.Informacoes.Detalhe.ProdEspecifico;
using NFe.Classes.Informacoes.Detalhe.Tributacao;
using NFe.Classes.Informacoes.Identificacao;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Informacoes.Observacoes;
using NFe.Classes.Informacoes.Pagamento;
using NFe.Utils;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {
        #region CAMINHO PADRÃO

        /// <summary>
        /// Root of every path below; each property is worked out again on every access, so a change
        /// in Config takes effect at once.
        /// </summary>
        private string DiretorioPrincipal => Config.GetDFeFileDirectories.Principal;

        #region Locais Padrões

        private string DiretorioSchemas => Path.Combine(DiretorioPrincipal, "SchemasNFe");
        private string DiretorioArquivos => Path.Combine(DiretorioPrincipal, "Arquivos");

        #endregion Locais Padrões

        #region Locais de Armazenamento

        /// <summary>
        /// The folder name ends with the document's model text, or "NFe" when no document is set,
        /// so each model writes its XML to its own temp folder.
        /// </summary>
        private string DiretorioTemp => Path.Combine(DiretorioArquivos, "temp" + (FiscalDocument?.ModeloExtenso ?? "NFe"));
        private string DiretorioGerados => Path.Combine(DiretorioArquivos, "Gerados");
        private string DiretorioAssinados => Path.Combine(DiretorioArquivos, "Assinados");
        /// <summary>
        /// Uses the same model suffix as the temp folder, with the same "NFe" fallback.
        /// </summary>
        private string DiretorioProc => Path.Combine(DiretorioArquivos, "proc" + (FiscalDocument?.ModeloExtenso ?? "NFe"));
        private string DiretorioPdf => Path.Combine(DiretorioArquivos, "PDF");
        #endregion Locais de Armazenamento

        #region Configurações

        /// <summary>
        /// Returns the filled singleton, or a new default ConfiguracaoServico when the certificate
        /// has expired, which is the only sign of that failure to callers.
        /// </summary>
        private ConfiguracaoServico CarregarConfiguracoes(GENOMA.Modelos.DataDFeLog dataLog = null)
        {
            // With no document, a placeholder with TipoEmissao 1 and the log's model is created
            // and stored in FiscalDocument, so the EhNFCe and EhNFe checks below have something to
            // read.
            dataLog ??= FiscalDocument?.DataLog;if (FiscalDocument == null)FiscalDocument = new GENOMA.Modelos.DocumentosFiscais { TipoEmissao = 1, Modelo = dataLog?.Modelo};
            var certificado = EmitentePadrao.Certificado;
            DFeEventHub.RaiseLogDFe(this, dataLog, "Lendo informações do Certificado Digital.");
            var arrayPfx = certificado.ObterCertificado();
            // TimeSpan.Days cuts toward zero, so expiring in 36 hours gives 1, and anything within
            // one day either side of expiry gives 0.
            var diasVencer = (Convert.ToDateTime(certificado.GetExpirationDateString()) - DateTime.Now).Days;
            if (diasVencer <= 0)
            {
                // Zero means the certificate lapses or lapsed within the last day; negative values
                // are reported as days since expiry.
                if (diasVencer == 0)
                    DFeEventHub.RaiseLogDFe(this, dataLog, "Certificado Digital vencido.");
                else
                    DFeEventHub.RaiseLogDFe(this, dataLog,
                        $"Certificado Digital vencido{(diasVencer <= 1 ? $" há {diasVencer * -1} dia{(diasVencer == -1 ? "" : "s")}" : "")}.");
                DFeEventHub.RaiseLogDFe(this, dataLog, "Entre em contato com o suporte técnico da Brivilia Sistemas.");
                DFeEventHub.RaiseLogDFe(this, dataLog, "Telefone ou WhatsApp (11) 5555 0100.");
                // Returns before the singleton is touched, so settings from an earlier call stay
                // in ConfiguracaoServico.Instancia.
                return new ConfiguracaoServico();
            }

            // From 1 to 30 days it logs a countdown warning with singular or plural wording, for
            // example "Faltam 12 dias"; above 30 it only confirms the certificate.
            if (diasVencer <= 30)
            {
                DFeEventHub.RaiseLogDFe(this, dataLog,
                    $"Falta{(diasVencer != 1 ? "m" : "")} {diasVencer} dia{(diasVencer == 1 ? "" : "s")} para expirar o certificado digital.");
            }
            else
            {
                DFeEventHub.RaiseLogDFe(this, dataLog, "Certificado Digital Ok!");
            }

            // Every line below writes to the shared singleton, so a later call from another
            // instance overwrites these values for all users.
            ConfiguracaoServico.Instancia.ProtocoloDeSeguranca = SecurityProtocolType.Tls12;
            ConfiguracaoServico.Instancia.DiretorioSchemas = DiretorioSchemas;
            ConfiguracaoServico.Instancia.SalvarXmlServicos = true;

            // XML saved by the service calls goes to the model-specific temp folder shown above.
            ConfiguracaoServico.Instancia.DiretorioSalvarXml = DiretorioTemp;
            ConfiguracaoServico.Instancia.ValidarCertificadoDoServidor = true;
            ConfiguracaoServico.Instancia.ValidarSchemas = true;
            ConfiguracaoServico.Instancia.RemoverAcentos = true;
            ConfiguracaoServico.Instancia.TimeOut = 20000;
            ConfiguracaoServico.Instancia.cUF = (Estado)EmitentePadrao.codEstado;
            // NFC-e takes its environment from the global NFC-e setting, and NF-e from the
            // issuer's own setting; only the value 1 selects production, and any other value
            // selects homologation.
            if (FiscalDocument?.EhNFCe == true)
                ConfiguracaoServico.Instancia.tpAmb = Config.nfceConfig.tpAmb == 1 ? TipoAmbiente.Producao : TipoAmbiente.Homologacao;
            else
                ConfiguracaoServico.Instancia.tpAmb = EmitentePadrao.nfeConfig.tpAmb == 1 ? TipoAmbiente.Producao : TipoAmbiente.Homologacao;
            ConfiguracaoServico.Instancia.tpEmis = (TipoEmissao)(FiscalDocument?.TipoEmissao ?? 1);
            // Anything not flagged as NF-e, including a document with neither flag set, is
            // configured as NFC-e.
            ConfiguracaoServico.Instancia.ModeloDocumento = FiscalDocument?.EhNFe == true ? ModeloDocumento.NFe : ModeloDocumento.NFCe;
            ConfiguracaoServico.Instancia.UnZip = true;
            ConfiguracaoServico.Instancia.VersaoNfeConsultaProtocolo = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeStatusServico = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNFeAutorizacao = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNFeRetAutorizacao = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNFeDistribuicaoDFe = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeConsultaDest = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeDownloadNF = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfceAministracaoCSC = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoConsultaGTIN = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeInutilizacao = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeConsultaCadastro = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeRecepcao = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoNfeRetRecepcao = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoLayout = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoCceCancelamento = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoEpec = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoInsucessoEntrega = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoComprovanteEntrega = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoConciliacaoFinanceira = VersaoServico.Versao400;
            ConfiguracaoServico.Instancia.VersaoRecepcaoEventoManifestacaoDestinatario = VersaoServico.Versao400;
            // If ObterCertificado returned no bytes, the certificate is looked up in the store by
            // serial number with no password; otherwise the bytes are used with the issuer's
            // password and no serial.
            ConfiguracaoServico.Instancia.Certificado = new ConfiguracaoCertificado
            {
                TipoCertificado = arrayPfx == null
                ? TipoCertificado.A1Repositorio
                : TipoCertificado.A1ByteArray,
                Senha = arrayPfx == null
                                ? string.Empty
                                : EmitentePadrao.SenhaCertificado,
                ArrayBytesArquivo = arrayPfx,
                ManterDadosEmCache = false,
                Serial = (arrayPfx == null
                    ? EmitentePadrao.NoSerieCertificado
                    : string.Empty)
            };
            return ConfiguracaoServico.Instancia;
        }

        #endregion Configurações

        #endregion CAMINHO PADRÃO

        #region CONSTRUTOR

        private GENOMA.Modelos.DocumentosFiscais FiscalDocument { get; set; }
        /// <summary>
        /// The buyer counts as a final consumer when the state registration has no digits left once
        /// cleaned, or when IndIEDest is 9; this reads FiscalDocument without a null check.
        /// </summary>
        private bool ConsumidorFinal => string.IsNullOrEmpty(FiscalDocument.IE.toNumeros()) || FiscalDocument.IndIEDest == 9;

        private string DigestValueRetorno { get; set; }
        private string DigestValueEnvio { get; set; }
        /// <summary>
        /// Compares the digest sent with the one returned; two null values also count as a match.
        /// </summary>
        private bool DigestValueConfere => DigestValueEnvio == DigestValueRetorno;

        private readonly BLLDocumentosFiscais ObjDF = new BLLDocumentosFiscais();
        private readonly GENOMA.BLL.BLLAtendimentos ObjAT =
            new GENOMA.BLL.BLLAtendimentos();

        /// <summary>
        /// The document is optional; when it is null, CarregarConfiguracoes creates a placeholder.
        /// </summary>
        public BriviliaNFeNFCe(GENOMA.Modelos.DocumentosFiscais nf = null)
        {FiscalDocument = nf;
        }

        #endregion CONSTRUTOR

        /// <summary>
        /// Builds one NFref for each referenced document through CriarReferenciaNF.
        /// </summary>
        private List<NFref> ObterRefNF => FiscalDocument.DFiscalRefNF.Select(CriarReferenciaNF).ToList();

        /// <summary>
        /// Joins the document's own authorized CPF/CNPJ list with the global list and returns null,
        /// not an empty list, when both are empty.
        /// </summary>
        private List<autXML> ObterAutXML()
        {
            var autorizados = new List<autXML>();
            if (FiscalDocument.NFeCNPJAutorizados?.Any() is true)
            {
                foreach (var cpfCnpj in FiscalDocument.NFeCNPJAutorizados)
                {
                    DFeEventHub.RaiseLogDFe(this,FiscalDocument.DataLog, $"Autorizando: {cpfCnpj}...");
                    // A value that passes neither the CPF check nor the CNPJ check yields an entry
                    // with both fields null.
                    autorizados.Add(new autXML
                    {
                        CPF = cpfCnpj.isCPF() ? cpfCnpj.toNumeros() : null,
                        CNPJ = cpfCnpj.isCNPJ() ? cpfCnpj.toSoLetrasNumeros() : null
                    });
                }
            }
            var consAut = BLLCPFCNPJAutorizado.Listar(true);
            if (consAut?.Any() is true)
            {
                foreach (var cpfCnpj in consAut)
                {
                    DFeEventHub.RaiseLogDFe(this,FiscalDocument.DataLog, $"Autorizando: {cpfCnpj}...");

                    autorizados.Add(new autXML
                    {
                        CPF = cpfCnpj.isCPF() ? cpfCnpj.toNumeros() : null,
                        CNPJ = cpfCnpj.isCNPJ() ? cpfCnpj.toSoLetrasNumeros() : null
                    });
                }
            }
            if (autorizados?.Any() is true)
            {
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Removendo autorizações duplicadas. Aguarde!");
                // Removes duplicates by CNPJ, or by CPF when there is no CNPJ, and keeps the first
                // entry, so document entries win over global ones. Entries with both fields null
                // share one key, and only one of them is kept.
                return autorizados.GroupBy(x => x.CNPJ ?? x.CPF).Select(g => g.First()).ToList();
            }
            return null;
        }

        /// <summary>
        /// Only items with a positive cProdANP get a fuel group; all other items return null.
        /// </summary>
        private List<ProdutoEspecifico> ObterProdEspecifico(GENOMA.Modelos.DocumentosFiscaisItens produto)
        {if (produto.cProdANP <= 0) return null;
            var prodEspec = new List<ProdutoEspecifico>();
            // Optional fuel fields are set to null when they are zero or empty, so they stay unset
            // instead of being sent as zeros.
            prodEspec.Add(new comb
            {
                cProdANP = produto.cProdANP.ToString(),
                CODIF = !string.IsNullOrEmpty(produto.CODIF) ? produto.CODIF : null,
                qTemp = produto.qTemp > 0 ? produto.qTemp : null,
                descANP = !string.IsNullOrEmpty(produto.DescANP.LimparTextoXml()) ? produto.DescANP.LimparTextoXml() : null,
                pGLP = produto.pGLP > 0 ? produto.pGLP : null,
                pGNn = produto.pGNn > 0 ? produto.pGNn : null,
                pGNi = produto.pGNi > 0 ? produto.pGNi : null,
                vPart = produto.cProdANP == 210203001 ? produto.vPart : null,
                UFCons = produto.UFCons,
                origComb = produto.indImport
                ? [
                    new origComb
                    {
                        // An imported fuel is given one origin covering 100 percent from cUFOrig,
                        // whose .Value throws when cUFOrig is empty.
                        indImport = 1,
                        cUFOrig = (Estado)produto.cUFOrig.Value,
                        pOrig = 100
                    }
                ]
                : null
            });
            return prodEspec;
        }

        /// <summary>
        /// Maps each item to a det through BuildItemDetail, in the order the items are stored.
        /// </summary>
        private List<det> ObterDet => FiscalDocument.Itens.Select(BuildItemDetail).ToList();

        /// <summary>
        /// Duplicates are sorted by due date before numbering, so nDup follows the due dates: the
        /// third earliest becomes "003". The result is null when the document has no duplicates.
        /// </summary>
        private List<dup> ObterDup =>
            this.FiscalDocument.Duplicatas?.OrderBy(x => x.Vencimento)?.Select(
                (itemDup, index) =>
                {
                                // Logs each duplicate as it is mapped, so the log lists them in
                                // due-date order.
                                DFeEventHub.RaiseLogDFe(this,FiscalDocument.DataLog,
                            $"Duplicata no valor de {itemDup.Valor:C2} com vencimento em {itemDup.Vencimento:d}...");
                                return new dup
                    {
                        nDup = (index + 1).ToString("D3"),
                        dVenc = itemDup.Vencimento,
                        vDup = itemDup.Valor
                    };
                })?.ToList();

        /// <summary>
        /// Null when the document has no payment details; each payment is converted by MapPayment.
        /// </summary>
        private List<detPag> ObterDetPag => FiscalDocument.DetalhesPagto?.Select(MapPayment).ToList();

        /// <summary>
        /// Special characters are removed before trimming, so spaces left at the ends after removal
        /// are trimmed too.
        /// </summary>
        private List<obsCont> ObterObsCont => FiscalDocument.DFiscalObs?.Select(obs => new obsCont
        {
            xCampo = obs.xCampo.toSemCaracterEspeciaisNFe().Trim(),
            xTexto = obs.xTexto.toSemCaracterEspeciaisNFe().Trim(),
        }).ToList();

        #region ReformaTributaria

        /// <summary>
        /// Returns null when the item has no tax-reform data; otherwise it builds the IBS/CBS group
        /// with state, municipal and CBS parts.
        /// </summary>
        private IBSCBS ObterIBSCBS(GENOMA.Modelos.DocumentosFiscaisItens dfi)
        {
            var r = dfi.ReformaTributaria;if (r == null) return null;

            // The rules for the reduction group differ: the state and CBS parts need a positive
            // rate plus either an effective rate or a reduction, while the municipal part needs
            // only pRedAliqIBS above zero. Each deferral amount is the tax value times pDif
            // divided by 100, so a vIBSUF of 50 with a pDifIBS of 40 gives a vDif of 20.
            return new IBSCBS()
            {
                CST = (CSTIBSCBS)r.cClassTrib.CST.CST,
                cClassTrib = r.cClassTrib.cClassTrib6,
                gIBSCBS = new gIBSCBS
                {
                    vBC = r.vBC,
                    gIBSUF = new gIBSUF
                    {
                        pIBSUF = r.pIBSUF,
                        gRed = r.pIBSUF > 0 && (r.pAliqEfetIBS > 0 || r.pRedAliqIBS > 0) ? new gRed()
                        {
                            pRedAliq = r.pRedAliqIBS,
                            pAliqEfet = r.pAliqEfetIBS_Estadual,
                        } : null,
                        vIBSUF = r.vIBSUF,
                        gDif = r.pIBSUF > 0 && r.pDifIBS > 0 ? new gDif()
                        {
                            pDif = r.pDifIBS,
                            vDif = r.vIBSUF * r.pDifIBS / 100,
                        }
                        : null,
                    },
                    gIBSMun = new gIBSMun
                    {
                        pIBSMun = r.pIBSMun,
                        gRed = r.pRedAliqIBS > 0 ? new gRed()
                        {
                            pRedAliq = r.pRedAliqIBS,
                            pAliqEfet = r.pAliqEfetIBS_Municipal,
                        } : null,
                        vIBSMun = r.vIBSMun,
                        gDif = r.pIBSMun > 0 && r.pDifIBS > 0 ? new gDif()
                        {
                            pDif = r.pDifIBS,
                            vDif = r.vIBSMun * r.pDifIBS / 100,
                        }
                        : null,
                    },
                    vIBS = r.vIBS,
                    gCBS = new gCBS
                    {
                        pCBS = r.pCBS,
                        gRed = r.pCBS > 0 && (r.pAliqEfetCBS > 0 || r.pRedAliqCBS > 0) ? new gRed()
                        {
                            pRedAliq = r.pRedAliqCBS,
                            pAliqEfet = r.pAliqEfetCBS,
                        } : null,
                        vCBS = r.vCBS,
                        gDif = r.pCBS > 0 && r.pDifCBS > 0 ? new gDif()
                        {
                            pDif = r.pDifCBS,
                            vDif = r.vCBS * r.pDifCBS / 100,
                        }
                        : null,
                    },
                }
            };
        }

        #endregion ReformaTributaria
    }
}
