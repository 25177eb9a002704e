/*
 * Holds one line of a fiscal document, either a product or a service, together with its fuel,
 * ISSQN, ICMS, FCP, monophase ICMS, interstate destination ICMS, IPI, II, PIS, COFINS and
 * tax-reform data. DocumentosFiscais reads these fields through its Soma totals. Tipo 9 sends an
 * item to the service sums, and any other value sends it to the product sums. CompoeTotalNF
 * decides whether ValorTotal reaches TotalProdutos or TotalServicos. The only computed members are
 * TemICMSUFDest and TotalFinal, and every other value must be filled by the caller.
 */
using GENOMA.Modelos.ReformaTributaria;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Item (produto ou serviço) de um documento fiscal.
    /// </summary>
    public class DocumentosFiscaisItens
    {
        #region Produto

        public int idItem { get; set; }
        public int idCodBarras { get; set; }
        public string cProd { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// 9 serviço (ISSQN); outro valor produto.
        /// </summary>
        public int Tipo { get; set; }
        /// <summary>
        /// NCM and CEST are ints, so leading zeros are lost. A fixed-width format such as
        /// ToString("D8") is needed to rebuild the code text.
        /// </summary>
        public int NCM { get; set; }
        public int CEST { get; set; }
        public string ExTIPI { get; set; }
        public int CFOP { get; set; }
        public string EAN_XmlComercial { get; set; }
        public string UnidComercial { get; set; }
        public decimal QtdeComercial { get; set; }
        public decimal VUnitComercial { get; set; }
        /// <summary>
        /// Feeds TotalProdutos or TotalServicos, chosen by Tipo, and only when CompoeTotalNF is
        /// true.
        /// </summary>
        public decimal ValorTotal { get; set; }
        public string EAN_XmlTributavel { get; set; }
        public string UnidTributavel { get; set; }
        public decimal QtdeTributavel { get; set; }
        public decimal VUnitTributavel { get; set; }
        /// <summary>
        /// Frete, Seguro, DescontoTotal and Outros enter the document totals for every item,
        /// regardless of Tipo or CompoeTotalNF.
        /// </summary>
        public decimal Frete { get; set; }
        public decimal Seguro { get; set; }
        /// <summary>
        /// Subtracted in TotalFinal. For example, ValorTotal 100 + Frete 10 + Seguro 2 + Outros 3 -
        /// DescontoTotal 5 = 110.
        /// </summary>
        public decimal DescontoTotal { get; set; }
        public decimal Outros { get; set; }
        /// <summary>
        /// Gates only the ValorTotal sums. Taxes and charges of an item with this false still reach
        /// the document totals.
        /// </summary>
        public bool CompoeTotalNF { get; set; }
        public string PedidoCompra { get; set; }
        public string NumItemPedidoCompra { get; set; }
        public decimal vTotTrib { get; set; }
        public string InfoAdicional { get; set; }
        public bool xEstoque { get; set; }

        #endregion Produto

        #region Combustível

        /// <summary>
        /// None of the shown totals read the fuel fields. They travel with the item as given.
        /// </summary>
        public int cProdANP { get; set; }
        public string CODIF { get; set; }
        public decimal qTemp { get; set; }
        public string DescANP { get; set; }
        public decimal pGLP { get; set; }
        public decimal pGNn { get; set; }
        public decimal pGNi { get; set; }
        public decimal vPart { get; set; }
        public string UFCons { get; set; }
        public bool indImport { get; set; }
        public int? cUFOrig { get; set; }

        #endregion Combustível

        #region ISSQN

        /// <summary>
        /// The ISSQN fields are summed into the document only for items with Tipo 9.
        /// </summary>
        public decimal BCISS { get; set; }
        public decimal ALIQT_ISS { get; set; }
        public decimal ValorISS { get; set; }
        public int CodCidadeISS { get; set; }
        public int ListaServico { get; set; }
        public decimal ISSValDeducoes { get; set; }
        public decimal ISSOutrasRetencoes { get; set; }
        public decimal ISSDescIncondic { get; set; }
        public decimal ISSDescCondic { get; set; }
        public decimal ISSValRetencao { get; set; }
        public int ISSExigibilidade { get; set; }
        public int ISSCodCidadeIncid { get; set; }
        public string ISSNumProcesso { get; set; }
        public bool ISSIncFiscal { get; set; }

        #endregion ISSQN

        #region ICMS

        /// <summary>
        /// Origem da mercadoria.
        /// </summary>
        public string idTabelaA { get; set; }
        /// <summary>
        /// CST do ICMS ("00", "10", ...) ou CSOSN.
        /// </summary>
        public string idTabelaB { get; set; }
        public bool COM_PART_ICMS_INTER_UF { get; set; }
        public bool ICMSST_DEVID_UF { get; set; }
        public int MOD_BC_ICMS { get; set; }
        /// <summary>
        /// BC_ICMS and ICMS are summed over all items into BaseCalculoICMS and TotalICMS.
        /// </summary>
        public decimal BC_ICMS { get; set; }
        public decimal ALIQT_ICMS { get; set; }
        public decimal ICMS { get; set; }
        public decimal P_RED_BC_ICMS { get; set; }
        public decimal vBCFCP { get; set; }
        public decimal pFCP { get; set; }
        public decimal vFCP { get; set; }
        /// <summary>
        /// Subtracted from the document's TotalNota, so a desonerated amount lowers the invoice
        /// value.
        /// </summary>
        public decimal ICMSDeson { get; set; }
        public int MOTIVO_DESON_ICMS { get; set; }
        public int MOD_BC_ICMS_ST { get; set; }
        public decimal BC_ICMS_ST { get; set; }
        public decimal ALIQT_ICMS_ST { get; set; }
        /// <summary>
        /// ICMS_ST and vFCPST are added into TotalNota through TotalICMSST and vFCPSTTot.
        /// </summary>
        public decimal ICMS_ST { get; set; }
        public decimal P_RED_BC_ICMS_ST { get; set; }
        public decimal P_MARG_VAL_ADIC_ICMS_ST { get; set; }
        public decimal vBCFCPST { get; set; }
        public decimal pFCPST { get; set; }
        public decimal vFCPST { get; set; }
        public decimal vICMSSubstituto { get; set; }
        public decimal DifICMS { get; set; }
        public decimal DifPercentual { get; set; }
        public decimal ICMSOp { get; set; }
        public decimal vBCFCPSTRet { get; set; }
        public decimal pFCPSTRet { get; set; }
        /// <summary>
        /// Summed into vFCPSTRetTot but not into TotalNota.
        /// </summary>
        public decimal vFCPSTRet { get; set; }
        public decimal pST { get; set; }
        public decimal ICMS_ST_RETIDO_ANTERIORMENTE { get; set; }
        public decimal BC_ICMS_ST_RETIDO_ANTERIORMENTE { get; set; }
        public decimal pICMSEfet { get; set; }
        public decimal vICMSEfet { get; set; }
        public decimal vBCEfet { get; set; }
        public decimal pRedBCEfet { get; set; }
        public decimal ALIQT_APLIC_CALC_CREDITO { get; set; }
        public decimal CREDITO_ICMS_APROVEITADO { get; set; }
        public decimal BC_ICMS_ST_UF_DESTINO { get; set; }
        public decimal ICMS_ST_UF_DESTINO { get; set; }
        public string UF_ICMS_ST_DEVID_OPER { get; set; }
        public decimal P_BC_OPE_PRO { get; set; }

        #endregion ICMS

        #region ICMS monofásico (combustíveis)

        /// <summary>
        /// Valores em texto com ponto decimal (cultura invariante).
        /// </summary>
        public string qBCMono { get; set; }
        /// <summary>
        /// Because these are strings, the document sums none of the monophase values. Any
        /// arithmetic requires parsing them with the invariant culture.
        /// </summary>
        public string adRemICMS { get; set; }
        public string vICMSMono { get; set; }
        public string qBCMonoReten { get; set; }
        public string adRemICMSReten { get; set; }
        public string vICMSMonoReten { get; set; }
        public string pRedAdRem { get; set; }
        public int motRedAdRem { get; set; }
        public string qBCMonoDif { get; set; }
        public string adRemICMSDif { get; set; }
        public string vICMSMonoOp { get; set; }
        public string pDif { get; set; }
        public string vICMSMonoDif { get; set; }
        public string qBCMonoRet { get; set; }
        public string adRemICMSRet { get; set; }
        public string vICMSMonoRet { get; set; }

        #endregion ICMS monofásico (combustíveis)

        #region ICMS para a UF de destino

        public decimal vBCUFDest { get; set; }
        public decimal vBCFCPUFDest { get; set; }
        public decimal pFCPUFDest { get; set; }
        public decimal pICMSUFDest { get; set; }
        public decimal pICMSInter { get; set; }
        public decimal pICMSInterPart { get; set; }
        public decimal vFCPUFDest { get; set; }
        public decimal vICMSUFDest { get; set; }
        public decimal vICMSUFRemet { get; set; }
        /// <summary>
        /// Decided only by vBCUFDest. A zero or negative base gives false even if the rates or
        /// values are filled.
        /// </summary>
        public bool TemICMSUFDest => vBCUFDest > 0;

        #endregion ICMS para a UF de destino

        #region IPI

        public string SITTRIBIPI { get; set; }
        public string CodEnquadIPI { get; set; }
        public string CNPJProdutor { get; set; }
        public string CodSeloControleIPI { get; set; }
        public int QtdSeloControleIPI { get; set; }
        public decimal BCIPI { get; set; }
        public decimal AliquotaIPI { get; set; }
        public decimal QuantUnidIPI { get; set; }
        public decimal ValUnidIPI { get; set; }
        /// <summary>
        /// IPI and vIPIDevol are both added into TotalNota through TotalIPI and vIPIDevolTot.
        /// </summary>
        public decimal IPI { get; set; }
        public decimal pDevol { get; set; }
        public decimal vIPIDevol { get; set; }

        #endregion IPI

        #region II

        public decimal BC_II { get; set; }
        public decimal DespAduaneiras_II { get; set; }
        /// <summary>
        /// Summed into TotalII and added into TotalNota. BC_II, DespAduaneiras_II and ValorIOF_II
        /// are not summed.
        /// </summary>
        public decimal Valor_II { get; set; }
        public decimal ValorIOF_II { get; set; }

        #endregion II

        #region PIS

        public short SITTRIBPIS { get; set; }
        /// <summary>
        /// "Percentual" ou por quantidade.
        /// </summary>
        public string TipoCalculoPIS { get; set; }
        public decimal BCPIS { get; set; }
        public decimal PISAliquota_P { get; set; }
        public decimal PISQtdVendida { get; set; }
        public decimal PISAliquota_V { get; set; }
        /// <summary>
        /// For products this value goes to DocumentosFiscais.PIS, and for Tipo 9 items it goes to
        /// PISServico. PISST is not summed by the document.
        /// </summary>
        public decimal PIS { get; set; }
        public decimal BCPISST { get; set; }
        public decimal PISSTAliquota_P { get; set; }
        public decimal PISSTQtdVendida { get; set; }
        public decimal PISSTAliquota_V { get; set; }
        public decimal PISST { get; set; }

        #endregion PIS

        #region COFINS

        public short SITTRIBCOFINS { get; set; }
        /// <summary>
        /// "Percentual" ou por quantidade.
        /// </summary>
        public string TipoCalculoCOFINS { get; set; }
        public decimal BCCOFINS { get; set; }
        public decimal COFINSAliquota_P { get; set; }
        public decimal COFINSQtdVendida { get; set; }
        public decimal COFINSAliquota_V { get; set; }
        /// <summary>
        /// Split like PIS: products go to DocumentosFiscais.COFINS and Tipo 9 items go to
        /// COFINSServico. COFINSST is not summed.
        /// </summary>
        public decimal COFINS { get; set; }
        public decimal BCCOFINSST { get; set; }
        public decimal COFINSSTAliquota_P { get; set; }
        public decimal COFINSSTQtdVendida { get; set; }
        public decimal COFINSSTAliquota_V { get; set; }
        public decimal COFINSST { get; set; }

        #endregion COFINS

        #region Reforma tributária

        /// <summary>
        /// Held as a separate object, and none of the shown totals read it.
        /// </summary>
        public DocumentosFiscaisItensRT ReformaTributaria { get; set; }

        #endregion Reforma tributária

        /// <summary>
        /// Valor do item com frete, seguro e outras despesas, menos o desconto.
        /// </summary>
        public decimal TotalFinal => ValorTotal + Frete + Seguro + Outros - DescontoTotal;
    }
}
