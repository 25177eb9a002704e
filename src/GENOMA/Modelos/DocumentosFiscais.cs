/*
 * Models one NF-e or NFC-e: identification, authorization and cancellation protocols, recipient,
 * items, retentions, transport, billing, additional information and links to attendances, finance
 * and stock. No tax or value total is stored. Each one is recomputed on every read by passing
 * Itens through Soma, where items with Tipo 9 count as services and all others as products.
 * TotalNota then combines those sums. Flags such as EhNFe, Homolog, EhCpf, TemRetencao and
 * TemTransportadora are derived from the stored fields on each read, and DataLog builds a new
 * DataDFeLog every time it is accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auxiliar;
using GENOMA.Modelos.Base.Infraestructure.Extensions;
using GENOMA.Modelos.Enums;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Documento fiscal (NF-e modelo 55 ou NFC-e modelo 65).
    /// </summary>
    public class DocumentosFiscais
    {
        #region Identificação

        public int idDFiscal { get; set; }

        /// <summary>
        /// "55" NF-e; "65" NFC-e.
        /// </summary>
        public string Modelo { get; set; }
        /// <summary>
        /// Trim lets padded values such as "55 " still match. A null Modelo makes both EhNFe and
        /// EhNFCe false, because null is not equal to the literal.
        /// </summary>
        public bool EhNFe => Modelo?.Trim() == "55";
        public bool EhNFCe => Modelo?.Trim() == "65";
        /// <summary>
        /// Only "65" gives "NFCe"; "55", null or any other value gives "NFe".
        /// </summary>
        public string ModeloExtenso => EhNFCe ? "NFCe" : "NFe";
        public string Serie { get; set; }
        public int Numero { get; set; }
        public string cNF { get; set; }
        public string ChaveNFe { get; set; }
        public string Lote { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime? dhSaiEnt { get; set; }
        public string Natureza { get; set; }

        /// <summary>
        /// tpNF: 0 entrada; 1 saída.
        /// </summary>
        public int TipoOperacao { get; set; }
        public int idDest { get; set; }

        /// <summary>
        /// finNFe: 1 normal; 2 complementar; 3 ajuste; 4 devolução.
        /// </summary>
        public int Finalidade { get; set; }
        public int IndicPresenca { get; set; }

        /// <summary>
        /// tpEmis: 1 normal; 9 contingência off-line da NFC-e.
        /// </summary>
        public int TipoEmissao { get; set; }
        public DateTime? dhCont { get; set; }
        public string JustContingencia { get; set; }

        /// <summary>
        /// Ambiente: 1 produção; 2 homologação.
        /// </summary>
        public int tpAmb { get; set; }
        /// <summary>
        /// Only tpAmb 2 counts as homologation; 1 or any other value, including the default 0,
        /// reads as false.
        /// </summary>
        public bool Homolog => tpAmb == 2;

        /// <summary>
        /// Versão do leiaute (infNFe.versao e ide.verProc).
        /// </summary>
        public string vProc { get; set; }

        /// <summary>
        /// Versão do serviço (400).
        /// </summary>
        public int verProc { get; set; }

        /// <summary>
        /// Código da situação (ShortName de StatusNotasFiscais).
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Resolved again on every read from the Status text, matched against the ShortName codes
        /// declared in StatusNotasFiscais, so "AU" corresponds to Autorizada.
        /// </summary>
        public StatusNotasFiscais StatusWrapper => Status.GetEnumByShortName<StatusNotasFiscais>();

        /// <summary>
        /// Serie is text here, so it is parsed for the log: "001" gives 1, while null or
        /// non-numeric text gives 0. Modelo is trimmed to match EhNFe and EhNFCe.
        /// </summary>
        public DataDFeLog DataLog => new DataDFeLog
        {
            Numero = Numero,
            Serie = int.TryParse(Serie, out var serie) ? serie : 0,
            Emissao = Emissao,
            Modelo = Modelo?.Trim(),
            ModeloExtenso = ModeloExtenso
        };

        public List<DocumentosFiscaisRefNF> DFiscalRefNF { get; set; }
        public Cfop Cfop { get; set; }

        #endregion Identificação

        #region Protocolos

        public string ProtAutorizacao { get; set; }
        public DateTime? DataAutorizacao { get; set; }
        public string verAplic { get; set; }
        public string ProtCancelamento { get; set; }
        public DateTime? DataCancelamento { get; set; }
        public string JustCancelamento { get; set; }
        public string QRCode { get; set; }
        public string DigestValue { get; set; }

        #endregion Protocolos

        #region Destinatário

        public int idPessoa { get; set; }
        public string Nome { get; set; }
        public string CPFCNPJ { get; set; }
        /// <summary>
        /// The _SemFormatacao properties pass the raw text through toNumeros on each read. EhCpf
        /// and EhCnpj decide by the digit count of that result.
        /// </summary>
        public string CPFCNPJ_SemFormatacao => CPFCNPJ.toNumeros();
        /// <summary>
        /// 11 digits means CPF and 14 means CNPJ. Any other length, or a null result (handled by
        /// ?.), makes both flags false.
        /// </summary>
        public bool EhCpf => CPFCNPJ_SemFormatacao?.Length == 11;
        public bool EhCnpj => CPFCNPJ_SemFormatacao?.Length == 14;
        public string IE { get; set; }
        public string IE_SemFormatacao => IE.toNumeros();

        /// <summary>
        /// indIEDest: 1 contribuinte; 2 isento; 9 não contribuinte.
        /// </summary>
        public int IndIEDest { get; set; }
        public string IESubstituto { get; set; }
        public string IESubstituto_SemFormatacao => IESubstituto.toNumeros();
        public string IM { get; set; }
        public string codSuframa { get; set; }
        public string Logradouro { get; set; }
        public string NumEndereco { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public CodigoCidade codCidade { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public string Cep { get; set; }
        public int codPais { get; set; }
        public string Pais { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public LocalRetiradaEntrega Retirada { get; set; }
        public LocalRetiradaEntrega Entrega { get; set; }
        public List<string> NFeCNPJAutorizados { get; set; }

        #endregion Destinatário

        #region Itens e totais (somados dos itens)

        /// <summary>
        /// May be null. Soma then returns 0 for every total, and an empty list also sums to 0.
        /// </summary>
        public List<DocumentosFiscaisItens> Itens { get; set; }

        /// <summary>
        /// Applies the filter, then sums the selected value. The ?? 0 covers only a null Itens
        /// list.
        /// </summary>
        private decimal Soma(Func<DocumentosFiscaisItens, bool> filtro, Func<DocumentosFiscaisItens, decimal> valor) =>
            Itens?.Where(filtro).Sum(valor) ?? 0;
        /// <summary>
        /// Unfiltered overload: every item counts, whether product or service and whether or not
        /// CompoeTotalNF is set.
        /// </summary>
        private decimal Soma(Func<DocumentosFiscaisItens, decimal> valor) => Soma(i => true, valor);
        /// <summary>
        /// Produto and Servico are exact complements on Tipo, so each item falls into exactly one
        /// of them.
        /// </summary>
        private static bool Produto(DocumentosFiscaisItens i) => i.Tipo != 9;
        private static bool Servico(DocumentosFiscaisItens i) => i.Tipo == 9;

        /// <summary>
        /// The ICMS, FCP, ST, freight, insurance, discount, II, IPI and other-expense totals use
        /// the unfiltered Soma, so service items contribute to them as well.
        /// </summary>
        public decimal BaseCalculoICMS => Soma(i => i.BC_ICMS);
        public decimal TotalICMS => Soma(i => i.ICMS);
        public decimal vFCPUFDest => Soma(i => i.vFCPUFDest);
        public decimal vICMSUFDest => Soma(i => i.vICMSUFDest);
        public decimal vICMSUFRemet => Soma(i => i.vICMSUFRemet);
        public decimal vFCPTot => Soma(i => i.vFCP);
        public decimal BaseCalculoICMSST => Soma(i => i.BC_ICMS_ST);
        public decimal TotalICMSST => Soma(i => i.ICMS_ST);
        public decimal vFCPSTTot => Soma(i => i.vFCPST);
        public decimal vFCPSTRetTot => Soma(i => i.vFCPSTRet);
        /// <summary>
        /// Only product items with CompoeTotalNF true count here. An item with the flag false still
        /// contributes its frete, desconto and taxes to the other totals.
        /// </summary>
        public decimal TotalProdutos => Soma(i => Produto(i) && i.CompoeTotalNF, i => i.ValorTotal);
        public decimal TotalFrete => Soma(i => i.Frete);
        public decimal TotalSeguro => Soma(i => i.Seguro);
        public decimal TotalDesconto => Soma(i => i.DescontoTotal);
        public decimal TotalII => Soma(i => i.Valor_II);
        public decimal TotalIPI => Soma(i => i.IPI);
        public decimal vIPIDevolTot => Soma(i => i.vIPIDevol);
        /// <summary>
        /// PIS and COFINS here cover products only. Service items go to PISServico and
        /// COFINSServico.
        /// </summary>
        public decimal PIS => Soma(Produto, i => i.PIS);
        public decimal COFINS => Soma(Produto, i => i.COFINS);
        public decimal OutrasDespesas => Soma(i => i.Outros);
        public decimal vTotTrib => Soma(i => i.vTotTrib);

        /// <summary>
        /// vNF = produtos - descontos - ICMS desonerado + ICMS ST + FCP ST + frete + seguro + outras
        /// + II + IPI + IPI devolvido + serviços.
        /// </summary>
        public decimal TotalNota => TotalProdutos - TotalDesconto - Soma(i => i.ICMSDeson) + TotalICMSST + vFCPSTTot +
            TotalFrete + TotalSeguro + OutrasDespesas + TotalII + TotalIPI + vIPIDevolTot + TotalServicos;

        /// <summary>
        /// The service counterpart of TotalProdutos, and the last term of TotalNota. Example: a
        /// product with ValorTotal 100, DescontoTotal 10 and ICMS_ST 5, plus a service worth 50,
        /// with CompoeTotalNF set on both and all else 0, gives TotalNota = 100 - 10 + 5 + 50 =
        /// 145. ISS is not added.
        /// </summary>
        public decimal TotalServicos => Soma(i => Servico(i) && i.CompoeTotalNF, i => i.ValorTotal);
        /// <summary>
        /// The ISSQN totals filter on Tipo 9 alone and ignore CompoeTotalNF.
        /// </summary>
        public decimal BaseCalculoISS => Soma(Servico, i => i.BCISS);
        public decimal TotalISS => Soma(Servico, i => i.ValorISS);
        public decimal PISServico => Soma(Servico, i => i.PIS);
        public decimal COFINSServico => Soma(Servico, i => i.COFINS);
        public decimal ISSTotDeducoes => Soma(Servico, i => i.ISSValDeducoes);
        public decimal ISSTotOutros => Soma(Servico, i => i.ISSOutrasRetencoes);
        public decimal ISSTotDescIncond => Soma(Servico, i => i.ISSDescIncondic);
        public decimal ISSTotDescCond => Soma(Servico, i => i.ISSDescCondic);
        public decimal ISSTotRetencoes => Soma(Servico, i => i.ISSValRetencao);
        /// <summary>
        /// Unlike the ISS totals above, this value is stored on the document, not derived from
        /// items.
        /// </summary>
        public DateTime? ISSDataPrestacao { get; set; }

        /// <summary>
        /// cRegTrib do ISSQN (0 quando não há regime especial).
        /// </summary>
        public int ISSRegimeEspecial { get; set; }

        #endregion Itens e totais

        #region Retenções

        /// <summary>
        /// The retention values are set directly on the document and are not summed from Itens.
        /// </summary>
        public decimal ValorRetidoPIS { get; set; }
        public decimal ValorRetidoCOFINS { get; set; }
        public decimal ValorRetidoCSLL { get; set; }
        public decimal BaseCalculoIRRF { get; set; }
        public decimal ValorRetidoIRRF { get; set; }
        public decimal BCRetencaoPrevSocial { get; set; }
        public decimal RetencaoPrevSocial { get; set; }
        /// <summary>
        /// Only a positive retained value turns this on. The bases BaseCalculoIRRF and
        /// BCRetencaoPrevSocial are not checked.
        /// </summary>
        public bool TemRetencao => ValorRetidoPIS > 0 || ValorRetidoCOFINS > 0 || ValorRetidoCSLL > 0 ||
            ValorRetidoIRRF > 0 || RetencaoPrevSocial > 0;

        #endregion Retenções

        #region Transporte

        /// <summary>
        /// modFrete: 0 emitente; 1 destinatário; 2 terceiros; 9 sem frete.
        /// </summary>
        public int ModFrete { get; set; }
        public string TranspNome { get; set; }
        public string TranspCPFCNPJ { get; set; }
        public string TranspCPFCNPJ_SemFormatacao => TranspCPFCNPJ.toNumeros();
        public string TranspIE { get; set; }
        public string TranspIE_SemFormatacao => TranspIE.toNumeros();
        public string TranspLogradouro { get; set; }
        public string TranspCidade { get; set; }
        public string TranspUF { get; set; }
        /// <summary>
        /// True when either a non-blank carrier name or a CPF/CNPJ that has digits left after
        /// toNumeros is present. Either one is enough.
        /// </summary>
        public bool TemTransportadora => !string.IsNullOrWhiteSpace(TranspNome) || !string.IsNullOrEmpty(TranspCPFCNPJ_SemFormatacao);
        public decimal TranspValorServico { get; set; }
        public decimal TranspBaseCalculo { get; set; }
        public decimal TranspAliquota { get; set; }
        public decimal TranspICMSRetido { get; set; }
        /// <summary>
        /// Only a positive TranspICMSRetido counts; zero or a negative value gives false.
        /// </summary>
        public bool TemRetencaoTransporte => TranspICMSRetido > 0;
        public int TranspCFOP { get; set; }
        public int TranspCodCidade { get; set; }
        public string TranspVeiculoPlaca { get; set; }
        public string TranspVeiculoUF { get; set; }
        public string TranspVeiculoRNTC { get; set; }
        /// <summary>
        /// Volume data and weights are stored for the whole document and are not summed from Itens.
        /// </summary>
        public decimal Quantidade { get; set; }
        public string Especie { get; set; }
        public string Marca { get; set; }
        public string Numeracao { get; set; }
        public decimal PesoLiquido { get; set; }
        public decimal PesoBruto { get; set; }

        #endregion Transporte

        #region Cobrança e pagamento

        /// <summary>
        /// 0 à vista; 1 a prazo (gera a fatura); 2 outros.
        /// </summary>
        public int FormaPagamento { get; set; }
        /// <summary>
        /// The invoice values are stored as given. This class does not compute them from Duplicatas
        /// or from TotalNota.
        /// </summary>
        public string FaturaNumero { get; set; }
        public decimal FaturaValOriginal { get; set; }
        public decimal FaturaValDesconto { get; set; }
        public decimal DescFinanc { get; set; }
        public decimal FaturaValLiquido { get; set; }
        public List<Duplicata> Duplicatas { get; set; }
        public List<DetalhesPagto> DetalhesPagto { get; set; }

        #endregion Cobrança e pagamento

        #region Informações adicionais e exportação

        public string InfoAdicionais { get; set; }
        public string InfoContribuinte { get; set; }
        public List<DocumentoFiscalObs> DFiscalObs { get; set; }
        public string UFEmbarque { get; set; }
        public string LocalEmbarque { get; set; }
        public string LocalDespacho { get; set; }

        #endregion Informações adicionais e exportação

        #region Atendimento, financeiro e estoque

        /// <summary>
        /// Ids of the attendances linked to this document; null and an empty list are both
        /// possible.
        /// </summary>
        public List<int> IdAtendDocFiscal { get; set; }

        /// <summary>
        /// Algum atendimento do documento já gerou o próprio financeiro.
        /// </summary>
        public bool TemAtendimentoFaturado { get; set; }
        public bool AtendimentosDoTipoBonificacao { get; set; }
        public bool NaoMovEstoque { get; set; }
        public int IdCentroDeCusto { get; set; }
        public int IdContaCaixa { get; set; }
        public Caixa Caixa { get; set; }

        #endregion Atendimento, financeiro e estoque
    }
}
