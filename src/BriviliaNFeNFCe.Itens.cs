/*
 * Builds the det element for one line of an NF-e or NFC-e from a DocumentosFiscaisItens record,
 * mostly in one object initializer. The prod group gets codes, text, quantities and values. The
 * imposto group gets ISSQN, ICMS, IPI, II, PIS, COFINS, their ST groups, ICMSUFDest and the IBSCBS
 * group from ObterIBSCBS. The ICMS form is picked by the idTabelaB code, and two flags on the item
 * can send some codes to ICMSPart or ICMSST instead. The instance members FiscalDocument and
 * ConsumidorFinal are read, so they must be set before the call; the returned-tax group and the
 * additional text are added after the initializer.
 */
using System;
using System.Globalization;
using System.Linq;
using DFe.Utils;
using GENOMA.Modelos;
using NFe.Classes;
using NFe.Classes.Informacoes.Detalhe;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.Tipos;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos;
using NFe.Utils;

namespace WelvaRa
{
    #region NFeNFCe
    public partial class BriviliaNFeNFCe
       {
        #region Métodos privados
        /// <summary>
        /// Monta o detalhe do item (produto e impostos) do documento fiscal.
        /// </summary>
        /// <param name="itemProd">Item do documento fiscal</param>
        /// <param name="index">Posição do item no documento</param>
        /// <returns>Retorna o detalhe do item</returns>
        private det BuildItemDetail(DocumentosFiscaisItens itemProd, int index)
        {
           // Logs the item's description against FiscalDocument.DataLog before any field is read.
           // If a parse or null error is thrown while the item is built, the last logged line
           // therefore names the item that failed. The message joins a fixed prefix, the Descricao
           // and an ellipsis; a null Descricao gives an empty name here, because String.Concat
           // treats null as empty.
           DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, String.Concat("Obtendo informações do item: ", itemProd.Descricao, "..."), false);
           // nItem is one-based, so index 0 gives 1. An empty cProd is rebuilt from idItem, with
           // "-" and idCodBarras added only when idCodBarras exceeds 1: 42 and 3 give "42-3", and
           // 42 and 1 give "42". In homologation only the first item's xProd is replaced by the
           // fixed notice. NCM and CEST are zero-padded to 8 and 7 digits; NCM is null when Tipo
           // is 9, which is also the only case that builds ISSQN. uTrib falls back to
           // UnidComercial, upper-cased. Freight, insurance, discount and other charges stay null
           // unless positive. nItemPed uses int.Parse, so a non-numeric NumItemPedidoCompra throws
           // FormatException.
           det item = new det
           {
                nItem = index + 1,
                prod = new NFe.Classes.Informacoes.Detalhe.prod
                {
                      cProd = (!String.IsNullOrEmpty(itemProd.cProd) ? itemProd.cProd : String.Concat(itemProd.idItem.ToString(), (itemProd.idCodBarras > 1) ? String.Concat("-", itemProd.idCodBarras.ToString()) : String.Empty)),
                      xProd = (((FiscalDocument.Homolog) && (index == 0)) ?
                                "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" :
                                     Utils.CortaTexto(Utils.LimparTextoXml(itemProd.Descricao.Replace("–", "-"), 0, true), 120).Trim()),
                      NCM = ((itemProd.Tipo != 9) ? itemProd.NCM.ToString("D8") : null),
                      CEST = itemProd.CEST > 0 ? itemProd.CEST.ToString("D7") : null,
                      EXTIPI = (!String.IsNullOrEmpty(itemProd.ExTIPI) ? itemProd.ExTIPI : null),
                      CFOP = itemProd.CFOP,
                      cEAN = itemProd.EAN_XmlComercial,
                      uCom = itemProd.UnidComercial.Trim(),
                      qCom = itemProd.QtdeComercial,
                      vUnCom = itemProd.VUnitComercial,
                      vProd = (itemProd.ValorTotal),
                      cEANTrib = itemProd.EAN_XmlTributavel,
                      uTrib = (!String.IsNullOrEmpty(itemProd.UnidTributavel) ? itemProd.UnidTributavel.ToUpper().Trim() : itemProd.UnidComercial.ToUpper().Trim()),
                      qTrib = itemProd.QtdeTributavel,
                      vUnTrib = itemProd.VUnitTributavel,
                      vFrete = itemProd.Frete > 0 ? (decimal?)itemProd.Frete : null,
                      vSeg = itemProd.Seguro > 0 ? (decimal?)itemProd.Seguro : null,
                      vDesc = itemProd.DescontoTotal > 0 ? (decimal?)itemProd.DescontoTotal : null,
                      vOutro = itemProd.Outros > 0 ? (decimal?)itemProd.Outros : null,
                      indTot = itemProd.CompoeTotalNF ? IndicadorTotal.ValorDoItemCompoeTotalNF : IndicadorTotal.ValorDoItemNaoCompoeTotalNF,
                      xPed = !(string.IsNullOrEmpty(itemProd.PedidoCompra)) ? itemProd.PedidoCompra : null,
                      nItemPed = (string.IsNullOrEmpty(itemProd.NumItemPedidoCompra)) ? (int?)null : int.Parse(itemProd.NumItemPedidoCompra),
                      ProdutoEspecifico = ObterProdEspecifico(itemProd)
                },
                imposto = new NFe.Classes.Informacoes.Detalhe.Tributacao.imposto
                {
                      vTotTrib = (itemProd.vTotTrib > 0 ? (decimal?)itemProd.vTotTrib : null),

                      ISSQN = (itemProd.Tipo != 9) ? null : new NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal.ISSQN
                      {
                            vBC = itemProd.BCISS,
                            vAliq = itemProd.ALIQT_ISS,
                            vISSQN = itemProd.ValorISS,
                            cMunFG =  itemProd.CodCidadeISS,
                            cListServ = itemProd.ListaServico.ToString("D4"),
                            vDeducao = (itemProd.ISSValDeducoes > 0 ? (decimal?)itemProd.ISSValDeducoes : null),
                            vOutro = (itemProd.ISSOutrasRetencoes > 0 ? (decimal?)itemProd.ISSOutrasRetencoes : null),
                            vDescIncond = (itemProd.ISSDescIncondic > 0 ? (decimal?)itemProd.ISSDescIncondic : null),
                            vDescCond = (itemProd.ISSDescCondic > 0 ? (decimal?)itemProd.ISSDescCondic : null),
                            vISSRet = (itemProd.ISSValRetencao > 0 ? (decimal?)itemProd.ISSValRetencao : null),
                            indISS = (NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal.IndicadorISS)itemProd.ISSExigibilidade,
                            cMun = itemProd.ISSCodCidadeIncid <= 0 ? (long?) null : itemProd.ISSCodCidadeIncid,
                            nProcesso = (!String.IsNullOrEmpty(itemProd.ISSNumProcesso) ? itemProd.ISSNumProcesso : null),
                            indIncentivo = (itemProd.ISSIncFiscal ? NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal.indIncentivo.iiSim : NFe.Classes.Informacoes.Detalhe.Tributacao.Municipal.indIncentivo.iiNao)
                      },

                      ICMS = new NFe.Classes.Informacoes.Detalhe.Tributacao.Estadual.ICMS
                      {
                            TipoICMS =
                             !new[] { "10", "90" }.Contains(itemProd.idTabelaB) || !itemProd.COM_PART_ICMS_INTER_UF ?
                            (
                                !new[] { "41", "60" }.Contains(itemProd.idTabelaB) || !itemProd.ICMSST_DEVID_UF ?
                                (
                                    itemProd.idTabelaB == "00" ?
                                        (ICMSBasico)new ICMS00
                                        {
                                            // The ICMS form comes from a nested conditional. Codes
                                            // "10" and "90" go to ICMSPart when
                                            // COM_PART_ICMS_INTER_UF is set. Otherwise, codes "41"
                                            // and "60" go to ICMSST when ICMSST_DEVID_UF is set.
                                            // Every other case walks the exact-match chain below,
                                            // which starts here with "00". Each branch casts
                                            // int.Parse(idTabelaA) to OrigemMercadoria, so a
                                            // non-numeric origin throws FormatException whichever
                                            // branch is taken. In this branch the base, rate and
                                            // value are copied even when zero, while the FCP pair
                                            // is null unless positive.
                                            CST = Csticms.Cst00,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            modBC = ((DeterminacaoBaseIcms)itemProd.MOD_BC_ICMS),
                                            vBC = itemProd.BC_ICMS,
                                            pICMS = itemProd.ALIQT_ICMS,
                                            vICMS = itemProd.ICMS,
                                            pFCP = (itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null),
                                            vFCP = (itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null),
                                        } :
                                    itemProd.idTabelaB == "02" ?
                                        (ICMSBasico)new ICMS02
                                        {
                                            // Code "02" reads its monophase values from strings
                                            // parsed with InvariantCulture, so a dot is the
                                            // decimal separator: "1.25" gives 1.25, and a
                                            // comma-grouped "1,250" parses as 1250. qBCMono
                                            // becomes null when empty. adRemICMS and vICMSMono are
                                            // parsed unconditionally, so an empty string throws
                                            // FormatException and a null one throws
                                            // ArgumentNullException.
                                            CST = Csticms.Cst02,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            qBCMono = string.IsNullOrEmpty(itemProd.qBCMono) ? (decimal?)null : decimal.Parse(itemProd.qBCMono, CultureInfo.InvariantCulture),
                                            adRemICMS = decimal.Parse(itemProd.adRemICMS, CultureInfo.InvariantCulture),
                                            vICMSMono = decimal.Parse(itemProd.vICMSMono, CultureInfo.InvariantCulture),
                                        } :
                                    itemProd.idTabelaB == "10" ?
                                        (ICMSBasico)new ICMS10
                                        {
                                            // Code "10" lands here only when
                                            // COM_PART_ICMS_INTER_UF is false, because the outer
                                            // test sends the other case to ICMSPart. The own and
                                            // ST base, rate and value are copied even when zero;
                                            // the reduction, margin and FCP fields are null unless
                                            // positive. motDesICMSST and vICMSSTDeson are tested
                                            // separately, against MOTIVO_DESON_ICMS above zero and
                                            // ICMSDeson above zero, so either can be set without
                                            // the other. modBCST and modBC are plain casts of the
                                            // stored numbers.
                                            CST = Csticms.Cst10,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vFCP = (itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null),
                                            vFCPST = (itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null),
                                            pFCPST = (itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null),
                                            vBCFCPST = (itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null),
                                            vICMSST = itemProd.ICMS_ST,
                                            pICMSST = itemProd.ALIQT_ICMS_ST,
                                            vBCST = itemProd.BC_ICMS_ST,
                                            pRedBCST = (itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null),
                                            pMVAST = (itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null),
                                            modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                            motDesICMSST = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcmsSt?)null : (MotivoDesoneracaoIcmsSt)itemProd.MOTIVO_DESON_ICMS,
                                            pFCP = (itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null),
                                            vBCFCP = (itemProd.vBCFCP > 0 ? (decimal?)itemProd.vBCFCP : null),
                                            vICMS = itemProd.ICMS,
                                            pICMS = itemProd.ALIQT_ICMS,
                                            vBC = itemProd.BC_ICMS,
                                            modBC = ((DeterminacaoBaseIcms)itemProd.MOD_BC_ICMS),
                                            vICMSSTDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                        } :
                                    itemProd.idTabelaB == "15" ?
                                        (ICMSBasico)new ICMS15
                                        {
                                            // Code "15" parses like "02" and adds the retained
                                            // monophase group. qBCMono, qBCMonoReten and pRedAdRem
                                            // become null when empty. adRemICMS, vICMSMono,
                                            // adRemICMSReten and vICMSMonoReten are always parsed,
                                            // so each of those four must hold a number in
                                            // invariant form or the whole item fails. motRedAdRem
                                            // is null unless above zero.
                                            CST = Csticms.Cst15,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            qBCMono = string.IsNullOrEmpty(itemProd.qBCMono) ? (decimal?)null : decimal.Parse(itemProd.qBCMono, CultureInfo.InvariantCulture),
                                            adRemICMS = decimal.Parse(itemProd.adRemICMS, CultureInfo.InvariantCulture),
                                            vICMSMono = decimal.Parse(itemProd.vICMSMono, CultureInfo.InvariantCulture),
                                            qBCMonoReten = string.IsNullOrEmpty(itemProd.qBCMonoReten) ? (decimal?)null : decimal.Parse(itemProd.qBCMonoReten, CultureInfo.InvariantCulture),
                                            adRemICMSReten = decimal.Parse(itemProd.adRemICMSReten, CultureInfo.InvariantCulture),
                                            vICMSMonoReten = decimal.Parse(itemProd.vICMSMonoReten, CultureInfo.InvariantCulture),
                                            pRedAdRem = string.IsNullOrEmpty(itemProd.pRedAdRem) ? (decimal?)null : decimal.Parse(itemProd.pRedAdRem, CultureInfo.InvariantCulture),
                                            motRedAdRem = itemProd.motRedAdRem <= 0 ? (int?)null : itemProd.motRedAdRem,
                                        } :
                                    itemProd.idTabelaB == "20" ?
                                        (ICMSBasico)new ICMS20
                                        {
                                            // For code "20", the deduction indicator follows a
                                            // rule shared by the ICMS30, ICMS40, ICMS70 and ICMS90
                                            // forms. A motive above zero gives Sim; no motive but
                                            // ICMSDeson above zero gives Nao; neither gives null.
                                            // For example, motive 1 with 12.50 relieved gives Sim,
                                            // motive 0 with 12.50 gives Nao, and 0 with 0 gives
                                            // null. Here motDesICMS is gated by ICMSDeson, not by
                                            // the motive, so in the second case it carries the
                                            // cast of 0. pRedBC is copied even when zero.
                                            CST = Csticms.Cst20,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            pICMS = itemProd.ALIQT_ICMS,
                                            motDesICMS = (itemProd.ICMSDeson > 0 ? (MotivoDesoneracaoIcms?)itemProd.MOTIVO_DESON_ICMS : (MotivoDesoneracaoIcms?)null),
                                            vICMSDeson = (itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null),

                                            indDeduzDeson = (itemProd.MOTIVO_DESON_ICMS <= 0) ? (itemProd.ICMSDeson > 0 ? (DeduzDesoneracaoNoProduto?)DeduzDesoneracaoNoProduto.Nao : (DeduzDesoneracaoNoProduto?)null) : DeduzDesoneracaoNoProduto.Sim,

                                            vFCP = (itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null),
                                            vBCFCP = (itemProd.vBCFCP > 0 ? (decimal?)itemProd.vBCFCP : null),
                                            pFCP = (itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null),
                                            vICMS = itemProd.ICMS,
                                            vBC = itemProd.BC_ICMS,
                                            pRedBC = itemProd.P_RED_BC_ICMS,
                                            modBC = (DeterminacaoBaseIcms)itemProd.MOD_BC_ICMS,
                                        } :
                                    itemProd.idTabelaB == "30" ?
                                        (ICMSBasico)new ICMS30
                                        {
                                            // Code "30" carries no own-operation ICMS, only ST,
                                            // FCP-ST and relief fields. Unlike "20", motDesICMS
                                            // here is null whenever MOTIVO_DESON_ICMS is zero or
                                            // negative, even when ICMSDeson is positive.
                                            // vICMSDeson still depends only on ICMSDeson, so
                                            // motive 0 with 12.50 relieved gives the value, no
                                            // motive, and indDeduzDeson Nao. modBCST is a plain
                                            // cast; the margin, reduction and FCP-ST fields are
                                            // null unless positive.
                                            CST = Csticms.Cst30,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                            pMVAST = (itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null),
                                            pRedBCST = (itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null),
                                            vBCST = itemProd.BC_ICMS_ST,
                                            pICMSST = itemProd.ALIQT_ICMS_ST,
                                            vICMSST = itemProd.ICMS_ST,
                                            motDesICMS = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcms?)null : (MotivoDesoneracaoIcms?)itemProd.MOTIVO_DESON_ICMS,
                                            vICMSDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,

                                            indDeduzDeson = itemProd.MOTIVO_DESON_ICMS <= 0 ? (itemProd.ICMSDeson > 0 ? DeduzDesoneracaoNoProduto.Nao : (DeduzDesoneracaoNoProduto?)null) : DeduzDesoneracaoNoProduto.Sim,
                                            vFCPST = (itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null),
                                            pFCPST = (itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null),
                                            vBCFCPST = (itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null),
                                        } :
                                    new[] { "40", "41", "50" }.Contains(itemProd.idTabelaB) ?
                                        (ICMSBasico)new ICMS40
                                        {
                                            // Codes "40", "41" and "50" share ICMS40, and a second
                                            // test picks the CST. "40" and "41" map to their own
                                            // members, and anything else that reaches here, which
                                            // can only be "50", maps to Cst50. "41" arrives here
                                            // only when ICMSST_DEVID_UF is false. The form holds
                                            // only origin and relief data, with the motive-gated
                                            // motDesICMS and the shared deduction rule.
                                            CST = itemProd.idTabelaB == "40" ? Csticms.Cst40 : itemProd.idTabelaB == "41" ? Csticms.Cst41 : Csticms.Cst50,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            motDesICMS = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcms?)null : (MotivoDesoneracaoIcms?)itemProd.MOTIVO_DESON_ICMS,
                                            vICMSDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                            indDeduzDeson = itemProd.MOTIVO_DESON_ICMS <= 0 ? (itemProd.ICMSDeson > 0 ? (DeduzDesoneracaoNoProduto?)DeduzDesoneracaoNoProduto.Nao : (DeduzDesoneracaoNoProduto?)null) : DeduzDesoneracaoNoProduto.Sim
                                        } :
                                    itemProd.idTabelaB == "51" ?
                                        (ICMSBasico)new ICMS51
                                        {
                                            // Code "51" makes every numeric field optional: each
                                            // is null unless above zero, so a fully deferred item
                                            // can leave base, rate and value out. modBC is null
                                            // when BC_ICMS is not positive or MOD_BC_ICMS is
                                            // negative, so a mode of 0 is kept when a base exists.
                                            // Base 100 with mode 0 gives modBC from 0; base 0 with
                                            // mode 3 gives null. cBenefRBC, vFCPEfet and vFCPDif
                                            // are always null.
                                            CST = Csticms.Cst51,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            pRedBC = itemProd.P_RED_BC_ICMS > 0 ? (decimal?)itemProd.P_RED_BC_ICMS : null,
                                            vFCP = itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null,
                                            pFCP = itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null,
                                            vBCFCP = itemProd.vBCFCP > 0 ? (decimal?)itemProd.vBCFCP : null,
                                            vICMS = itemProd.ICMS > 0 ? (decimal?)itemProd.ICMS : null,
                                            vICMSDif = itemProd.DifICMS > 0 ? (decimal?)itemProd.DifICMS : null,
                                            pDif = itemProd.DifPercentual > 0 ? (decimal?)itemProd.DifPercentual : null,
                                            vICMSOp = itemProd.ICMSOp > 0 ? (decimal?)itemProd.ICMSOp : null,
                                            pICMS = itemProd.ALIQT_ICMS > 0 ? (decimal?)itemProd.ALIQT_ICMS : null,
                                            vBC = itemProd.BC_ICMS > 0 ? (decimal?)itemProd.BC_ICMS : null,
                                            cBenefRBC = null,
                                            vFCPEfet  = null,
                                            modBC = itemProd.BC_ICMS <= 0 || itemProd.MOD_BC_ICMS < 0 ? (DeterminacaoBaseIcms?)null : (DeterminacaoBaseIcms?)itemProd.MOD_BC_ICMS,
                                            vFCPDif = null
                                        } :
                                    itemProd.idTabelaB == "53" ?
                                        (ICMSBasico)new ICMS53
                                        {
                                            // Code "53" parses all eight monophase values from
                                            // invariant-culture strings and turns each empty or
                                            // null string into null. Unlike "02" and "15", no
                                            // field here throws when a value is absent. A
                                            // non-empty string that is not a number still throws
                                            // FormatException.
                                            CST = Csticms.Cst53,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vICMSMono = string.IsNullOrEmpty(itemProd.vICMSMono) ? (decimal?)null : decimal.Parse(itemProd.vICMSMono, CultureInfo.InvariantCulture),
                                            vICMSMonoDif = string.IsNullOrEmpty(itemProd.vICMSMonoDif) ? (decimal?)null : decimal.Parse(itemProd.vICMSMonoDif, CultureInfo.InvariantCulture),
                                            pDif = string.IsNullOrEmpty(itemProd.pDif) ? (decimal?)null : decimal.Parse(itemProd.pDif, CultureInfo.InvariantCulture),
                                            vICMSMonoOp = string.IsNullOrEmpty(itemProd.vICMSMonoOp) ? (decimal?)null : decimal.Parse(itemProd.vICMSMonoOp, CultureInfo.InvariantCulture),
                                            adRemICMS = string.IsNullOrEmpty(itemProd.adRemICMS) ? (decimal?)null : decimal.Parse(itemProd.adRemICMS, CultureInfo.InvariantCulture),
                                            qBCMono = string.IsNullOrEmpty(itemProd.qBCMono) ? (decimal?)null : decimal.Parse(itemProd.qBCMono, CultureInfo.InvariantCulture),
                                            adRemICMSDif = string.IsNullOrEmpty(itemProd.adRemICMSDif) ? (decimal?)null : decimal.Parse(itemProd.adRemICMSDif, CultureInfo.InvariantCulture),
                                            qBCMonoDif = string.IsNullOrEmpty(itemProd.qBCMonoDif) ? (decimal?)null : decimal.Parse(itemProd.qBCMonoDif, CultureInfo.InvariantCulture),
                                        } :
                                    itemProd.idTabelaB == "60" ?
                                        (ICMSBasico)new ICMS60
                                        {
                                            // Code "60" reaches here only when ICMSST_DEVID_UF is
                                            // false; otherwise it becomes ICMSST. pST, vICMSSTRet,
                                            // vBCSTRet and vICMSSubstituto are copied even when
                                            // zero. The retained FCP-ST trio and the effective
                                            // base, reduction, rate and value are null unless
                                            // positive. CSOSN 500, by contrast, nulls the first
                                            // four only for a final consumer.
                                            CST = Csticms.Cst60,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vBCFCPSTRet = (itemProd.vBCFCPSTRet > 0 ? (decimal?)itemProd.vBCFCPSTRet : null),
                                            pFCPSTRet = (itemProd.pFCPSTRet > 0 ? (decimal?)itemProd.pFCPSTRet : null),
                                            vFCPSTRet = (itemProd.vFCPSTRet > 0 ? (decimal?)itemProd.vFCPSTRet : null),
                                            pST = itemProd.pST,
                                            vICMSSTRet = itemProd.ICMS_ST_RETIDO_ANTERIORMENTE,
                                            vBCSTRet = itemProd.BC_ICMS_ST_RETIDO_ANTERIORMENTE,
                                            pICMSEfet = (itemProd.pICMSEfet > 0 ? (decimal?)itemProd.pICMSEfet : null),
                                            vICMSSubstituto = itemProd.vICMSSubstituto,
                                            vICMSEfet = (itemProd.vICMSEfet > 0 ? (decimal?)itemProd.vICMSEfet : null),
                                            vBCEfet = (itemProd.vBCEfet > 0 ? (decimal?)itemProd.vBCEfet : null),
                                            pRedBCEfet = (itemProd.pRedBCEfet > 0 ? (decimal?)itemProd.pRedBCEfet : null),

                                        } :
                                    itemProd.idTabelaB == "61" ?
                                        (ICMSBasico)new ICMS61
                                        {
                                            // Code "61" parses its three retained monophase values
                                            // with InvariantCulture, each null when its string is
                                            // empty or null. As in the other monophase branches, a
                                            // non-empty value must use a dot decimal separator, or
                                            // it is misread or throws FormatException.
                                            CST = Csticms.Cst61,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            qBCMonoRet = (string.IsNullOrEmpty(itemProd.qBCMonoRet) ? (decimal?)null : decimal.Parse(itemProd.qBCMonoRet, CultureInfo.InvariantCulture)),
                                            adRemICMSRet = (string.IsNullOrEmpty(itemProd.adRemICMSRet) ? (decimal?)null : decimal.Parse(itemProd.adRemICMSRet, CultureInfo.InvariantCulture)),
                                            vICMSMonoRet = (string.IsNullOrEmpty(itemProd.vICMSMonoRet) ? (decimal?)null : decimal.Parse(itemProd.vICMSMonoRet, CultureInfo.InvariantCulture)),
                                        } :
                                    itemProd.idTabelaB == "70" ?
                                        (ICMSBasico)new ICMS70
                                        {
                                            // Code "70" holds both the own-operation and the ST
                                            // groups. vICMSDeson and vICMSSTDeson both come from
                                            // ICMSDeson, and motDesICMS and motDesICMSST both come
                                            // from MOTIVO_DESON_ICMS, so one stored relief fills
                                            // both pairs. For example, ICMSDeson 8.00 with motive
                                            // 1 sets 8.00 twice and both motives from 1. modBC,
                                            // pRedBC, pICMS, vICMS and vBC are copied even when
                                            // zero; the margin, ST reduction and FCP fields are
                                            // null unless positive.
                                            CST = Csticms.Cst70,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                            pMVAST = itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null,
                                            pRedBCST = itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null,
                                            vBCST = itemProd.BC_ICMS_ST,
                                            pICMSST = itemProd.ALIQT_ICMS_ST,
                                            vICMSST = itemProd.ICMS_ST,
                                            vBCFCPST = itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null,
                                            pFCPST = itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null,
                                            vFCPST = itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null,
                                            vICMSDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                            motDesICMS = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcms?)null : (MotivoDesoneracaoIcms?)itemProd.MOTIVO_DESON_ICMS,
                                            indDeduzDeson = itemProd.MOTIVO_DESON_ICMS <= 0 ? (itemProd.ICMSDeson > 0 ? (DeduzDesoneracaoNoProduto?)DeduzDesoneracaoNoProduto.Nao : (DeduzDesoneracaoNoProduto?)null) : DeduzDesoneracaoNoProduto.Sim,
                                            vFCP = itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null,
                                            motDesICMSST = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcmsSt?)null : (MotivoDesoneracaoIcmsSt?)itemProd.MOTIVO_DESON_ICMS,
                                            pFCP = itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null,
                                            vICMSSTDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                            modBC = (DeterminacaoBaseIcms)itemProd.MOD_BC_ICMS,
                                            pRedBC = itemProd.P_RED_BC_ICMS,
                                            pICMS = itemProd.ALIQT_ICMS,
                                            vICMS = itemProd.ICMS,
                                            vBCFCP = itemProd.vBCFCP > 0 ? (decimal?)itemProd.vBCFCP : null,
                                            vBC = itemProd.BC_ICMS,
                                        } :
                                    itemProd.idTabelaB == "90" ?
                                        (ICMSBasico)new ICMS90
                                        {
                                            // Code "90" reaches ICMS90 only when
                                            // COM_PART_ICMS_INTER_UF is false. Every value is
                                            // optional: zero or negative amounts become null. Each
                                            // mode is null when its base is not positive or the
                                            // stored mode is negative, so an item with only a
                                            // relieved amount emits just the CST, origin and
                                            // relief data. Relief values fill both the own and the
                                            // ST pairs, as in "70".
                                            CST = Csticms.Cst90,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vICMS = itemProd.ICMS > 0 ? (decimal?)itemProd.ICMS : null,
                                            pFCP = itemProd.pFCP > 0 ? (decimal?)itemProd.pFCP : null,
                                            vFCP = itemProd.vFCP > 0 ? (decimal?)itemProd.vFCP : null,
                                            modBCST = itemProd.BC_ICMS_ST <= 0 || itemProd.MOD_BC_ICMS_ST < 0 ? (DeterminacaoBaseIcmsSt?)null : (DeterminacaoBaseIcmsSt?)itemProd.MOD_BC_ICMS_ST,
                                            pMVAST = itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null,
                                            pRedBCST = itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null,
                                            vBCST = itemProd.BC_ICMS_ST > 0 ? (decimal?)itemProd.BC_ICMS_ST : null,
                                            pICMSST = itemProd.ALIQT_ICMS_ST > 0 ? (decimal?)itemProd.ALIQT_ICMS_ST : null,
                                            vBCFCPST = itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null,
                                            pFCPST = itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null,
                                            vFCPST = itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null,
                                            vICMSST = itemProd.ICMS_ST > 0 ? (decimal?)itemProd.ICMS_ST : null,
                                            vBCFCP = itemProd.vBCFCP > 0 ? (decimal?)itemProd.vBCFCP : null,
                                            pRedBC = itemProd.P_RED_BC_ICMS > 0 ? (decimal?)itemProd.P_RED_BC_ICMS : null,
                                            modBC = itemProd.BC_ICMS <= 0 || itemProd.MOD_BC_ICMS < 0 ? (DeterminacaoBaseIcms?)null : (DeterminacaoBaseIcms?)itemProd.MOD_BC_ICMS,
                                            pICMS = itemProd.ALIQT_ICMS > 0 ? (decimal?)itemProd.ALIQT_ICMS : null,
                                            vBC = itemProd.BC_ICMS > 0 ? (decimal?)itemProd.BC_ICMS : null,
                                            motDesICMS = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcms?)null : (MotivoDesoneracaoIcms?)itemProd.MOTIVO_DESON_ICMS,
                                            motDesICMSST = itemProd.MOTIVO_DESON_ICMS <= 0 ? (MotivoDesoneracaoIcmsSt?)null : (MotivoDesoneracaoIcmsSt?)itemProd.MOTIVO_DESON_ICMS,
                                            vICMSDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                            vICMSSTDeson = itemProd.ICMSDeson > 0 ? (decimal?)itemProd.ICMSDeson : null,
                                            indDeduzDeson = itemProd.MOTIVO_DESON_ICMS <= 0 ? (itemProd.ICMSDeson > 0 ? (DeduzDesoneracaoNoProduto?)DeduzDesoneracaoNoProduto.Nao : (DeduzDesoneracaoNoProduto?)null) : DeduzDesoneracaoNoProduto.Sim,
                                        } :

                                    //Simples Nacional
                                    itemProd.idTabelaB == "101" ?
                                        (ICMSBasico)new ICMSSN101
                                        {
                                            // Codes of three characters take the CSOSN member
                                            // instead of CST and start the Simples Nacional part
                                            // of the chain. For "101" the credit rate and the
                                            // credit value are copied as they are, zero included.
                                            CSOSN = Csosnicms.Csosn101,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            pCredSN = itemProd.ALIQT_APLIC_CALC_CREDITO,
                                            vCredICMSSN = itemProd.CREDITO_ICMS_APROVEITADO,
                                        } :
                                    new[] { "102", "103", "300", "400" }.Contains(itemProd.idTabelaB) ?
                                        (ICMSBasico)new ICMSSN102
                                        {
                                            // Four codes share ICMSSN102, which holds only the
                                            // origin. The CSOSN test checks "102", "103" and "300"
                                            // and sends the rest to Csosn400. The Contains gate
                                            // admits only these four strings, so only "400"
                                            // reaches that fallback.
                                            CSOSN = itemProd.idTabelaB == "102" ? Csosnicms.Csosn102 : itemProd.idTabelaB == "103" ? Csosnicms.Csosn103 : itemProd.idTabelaB == "300" ? Csosnicms.Csosn300 : Csosnicms.Csosn400,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                        } :
                                    itemProd.idTabelaB == "201" ?
                                        (ICMSBasico)new ICMSSN201
                                        {
                                            // For "201", the ST base, rate and value and both
                                            // credit fields are copied even when zero. The margin,
                                            // ST reduction and FCP-ST fields are null unless
                                            // positive. modBCST is a plain cast of MOD_BC_ICMS_ST,
                                            // with no test on its value.
                                            CSOSN = Csosnicms.Csosn201,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            pICMSST = itemProd.ALIQT_ICMS_ST,
                                            vFCPST = (itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null),
                                            pFCPST = (itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null),
                                            vBCFCPST = (itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null),
                                            vICMSST = itemProd.ICMS_ST,
                                            vCredICMSSN = itemProd.CREDITO_ICMS_APROVEITADO,
                                            vBCST = itemProd.BC_ICMS_ST,
                                            pRedBCST = (itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null),
                                            pMVAST = (itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null),
                                            modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                            pCredSN = itemProd.ALIQT_APLIC_CALC_CREDITO,
                                        } :
                                    new[] { "202", "203" }.Contains(itemProd.idTabelaB) ?
                                        (ICMSBasico)new ICMSSN202
                                        {
                                            // Codes "202" and "203" share ICMSSN202, and one test
                                            // picks the CSOSN, with "203" as the fallback. Unlike
                                            // "201", this form has no credit fields. The ST base,
                                            // rate and value are copied as they are, and the
                                            // optional ST fields are null unless positive.
                                            CSOSN = itemProd.idTabelaB == "202" ? Csosnicms.Csosn202 : Csosnicms.Csosn203,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vBCST = itemProd.BC_ICMS_ST,
                                            pFCPST = (itemProd.pFCPST > 0 ? (decimal?)itemProd.pFCPST : null),
                                            vBCFCPST = (itemProd.vBCFCPST > 0 ? (decimal?)itemProd.vBCFCPST : null),
                                            vICMSST = itemProd.ICMS_ST,
                                            pICMSST = itemProd.ALIQT_ICMS_ST,
                                            pRedBCST = (itemProd.P_RED_BC_ICMS_ST > 0 ? (decimal?)itemProd.P_RED_BC_ICMS_ST : null),
                                            pMVAST = (itemProd.P_MARG_VAL_ADIC_ICMS_ST > 0 ? (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST : null),
                                            modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                            vFCPST = (itemProd.vFCPST > 0 ? (decimal?)itemProd.vFCPST : null),
                                        } :
                                    itemProd.idTabelaB == "500" ?
                                        (ICMSBasico)new ICMSSN500
                                        {
                                            // For "500", the four fields vICMSSTRet,
                                            // vICMSSubstituto, pST and vBCSTRet are null only when
                                            // the instance member ConsumidorFinal is true and the
                                            // value is not positive; otherwise they are emitted
                                            // even at zero. With pST 0, ConsumidorFinal true gives
                                            // null and false gives 0. The retained FCP-ST fields
                                            // and the effective fields are null whenever they are
                                            // not positive, whatever ConsumidorFinal holds.
                                            CSOSN = Csosnicms.Csosn500,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vBCEfet = itemProd.vBCEfet <= 0 ? (decimal?)null : (decimal?)itemProd.vBCEfet,
                                            pRedBCEfet = itemProd.pRedBCEfet <= 0 ? (decimal?)null : (decimal?)itemProd.pRedBCEfet,
                                            vFCPSTRet = itemProd.vFCPSTRet <= 0 ? (decimal?)null : (decimal?)itemProd.vFCPSTRet,
                                            pFCPSTRet = itemProd.pFCPSTRet <= 0 ? (decimal?)null : (decimal?)itemProd.pFCPSTRet,
                                            vBCFCPSTRet = itemProd.vBCFCPSTRet <= 0 ? (decimal?)null : (decimal?)itemProd.vBCFCPSTRet,
                                            vICMSSTRet = ConsumidorFinal && itemProd.ICMS_ST_RETIDO_ANTERIORMENTE <= 0 ? (decimal?)null : (decimal?)itemProd.ICMS_ST_RETIDO_ANTERIORMENTE,
                                            vICMSSubstituto = ConsumidorFinal && itemProd.vICMSSubstituto <= 0 ? (decimal?)null : (decimal?)itemProd.vICMSSubstituto,
                                            vICMSEfet = itemProd.vICMSEfet <= 0 ? (decimal?)null : (decimal?)itemProd.vICMSEfet,
                                            pST = ConsumidorFinal && itemProd.pST <= 0 ? (decimal?)null : (decimal?)itemProd.pST,
                                            vBCSTRet = ConsumidorFinal && itemProd.BC_ICMS_ST_RETIDO_ANTERIORMENTE <= 0 ? (decimal?)null : (decimal?)itemProd.BC_ICMS_ST_RETIDO_ANTERIORMENTE,
                                            pICMSEfet = itemProd.pICMSEfet <= 0 ? (decimal?)null : (decimal?)itemProd.pICMSEfet,
                                        } :
                                    itemProd.idTabelaB == "900" ?
                                        (ICMSBasico)new ICMSSN900
                                        {
                                            // For "900" every value is optional and null when not
                                            // positive, and both modes are null when their base is
                                            // not positive or the mode is negative. Any idTabelaB
                                            // outside the listed codes falls past this branch to
                                            // the final null and leaves TipoICMS null. That
                                            // includes a value with spaces or of another length,
                                            // such as "0".
                                            CSOSN = Csosnicms.Csosn900,
                                            orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                            vBC = itemProd.BC_ICMS <= 0 ? (decimal?)null : (decimal?)itemProd.BC_ICMS,
                                            vICMS = itemProd.ICMS <= 0 ? (decimal?)null : (decimal?)itemProd.ICMS,
                                            modBCST = itemProd.BC_ICMS_ST <= 0 || itemProd.MOD_BC_ICMS_ST < 0 ? (DeterminacaoBaseIcmsSt?)null : (DeterminacaoBaseIcmsSt?)itemProd.MOD_BC_ICMS_ST,
                                            pMVAST = itemProd.P_MARG_VAL_ADIC_ICMS_ST <= 0 ? (decimal?)null : (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST,
                                            pRedBCST = itemProd.P_RED_BC_ICMS_ST <= 0 ? (decimal?)null : (decimal?)itemProd.P_RED_BC_ICMS_ST,
                                            vBCST = itemProd.BC_ICMS_ST <= 0 ? (decimal?)null : (decimal?)itemProd.BC_ICMS_ST,
                                            pICMS = itemProd.ALIQT_ICMS <= 0 ? (decimal?)null : (decimal?)itemProd.ALIQT_ICMS,
                                            pICMSST = itemProd.ALIQT_ICMS_ST <= 0 ? (decimal?)null : (decimal?)itemProd.ALIQT_ICMS_ST,
                                            vBCFCPST = itemProd.vBCFCPST <= 0 ? (decimal?)null : (decimal?)itemProd.vBCFCPST,
                                            pFCPST = itemProd.pFCPST <= 0 ? (decimal?)null : (decimal?)itemProd.pFCPST,
                                            vFCPST = itemProd.vFCPST <= 0 ? (decimal?)null : (decimal?)itemProd.vFCPST,
                                            vICMSST = itemProd.ICMS_ST <= 0 ? (decimal?)null : (decimal?)itemProd.ICMS_ST,
                                            pRedBC = itemProd.P_RED_BC_ICMS <= 0 ? (decimal?)null : (decimal?)itemProd.P_RED_BC_ICMS,
                                            vCredICMSSN = itemProd.CREDITO_ICMS_APROVEITADO <= 0 ? (decimal?)null : (decimal?)itemProd.CREDITO_ICMS_APROVEITADO,
                                            modBC = itemProd.BC_ICMS <= 0 || itemProd.MOD_BC_ICMS < 0 ? (DeterminacaoBaseIcms?)null : (DeterminacaoBaseIcms?)itemProd.MOD_BC_ICMS,
                                            pCredSN = itemProd.ALIQT_APLIC_CALC_CREDITO <= 0 ? (decimal?)null : (decimal?)itemProd.ALIQT_APLIC_CALC_CREDITO,
                                        } :
                                    null
                                ) :

                                (ICMSBasico)new ICMSST
                                {
                                   // ICMSST is chosen when idTabelaB is "41" or "60" and
                                   // ICMSST_DEVID_UF is set. The CST is CstRep41 for "41" and
                                   // CstRep60 otherwise, which only "60" can reach. The retained
                                   // base and value and the destination-state ST base and value
                                   // are copied even when zero. The rate, substitute value, FCP-ST
                                   // and effective fields are null unless positive.
                                   CST = (itemProd.idTabelaB == "41" ? Csticms.CstRep41 : Csticms.CstRep60),
                                   orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                   vBCSTRet = itemProd.BC_ICMS_ST_RETIDO_ANTERIORMENTE,
                                   pST = itemProd.pST <= 0 ? null : (decimal?)itemProd.pST,
                                   vICMSSubstituto = itemProd.vICMSSubstituto <= 0 ? null : (decimal?)itemProd.vICMSSubstituto,
                                   vICMSSTRet = itemProd.ICMS_ST_RETIDO_ANTERIORMENTE,
                                   vBCSTDest = itemProd.BC_ICMS_ST_UF_DESTINO,
                                   vICMSSTDest = itemProd.ICMS_ST_UF_DESTINO,
                                   pFCPSTRet = itemProd.pFCPSTRet <= 0 ? null : (decimal?)itemProd.pFCPSTRet,
                                   pRedBCEfet = itemProd.pRedBCEfet <= 0 ? null : (decimal?)itemProd.pRedBCEfet,
                                   vBCEfet = itemProd.vBCEfet <= 0 ? null : (decimal?)itemProd.vBCEfet,
                                   pICMSEfet = itemProd.pICMSEfet <= 0 ? null : (decimal?)itemProd.pICMSEfet,
                                   vICMSEfet = itemProd.vICMSEfet <= 0 ? null : (decimal?)itemProd.vICMSEfet,
                                   vFCPSTRet = itemProd.vFCPSTRet <= 0 ? null : (decimal?)itemProd.vFCPSTRet,
                                   vBCFCPSTRet = itemProd.vBCFCPSTRet <= 0 ? null : (decimal?)itemProd.vBCFCPSTRet
                                }
                            ) :

                                (ICMSBasico)new ICMSPart
                                {
                                   // ICMSPart is chosen when idTabelaB is "10" or "90" and
                                   // COM_PART_ICMS_INTER_UF is set; this test runs before every
                                   // other ICMS test. The CST is CstPart10 for "10" and CstPart90
                                   // otherwise. UFST comes from UF_ICMS_ST_DEVID_OPER and pBCOp
                                   // from P_BC_OPE_PRO, both copied as they are. The own and ST
                                   // base, rate and value are copied even when zero; the
                                   // reduction, margin and FCP-ST fields are null unless positive.
                                   CST = itemProd.idTabelaB == "10" ? Csticms.CstPart10 : Csticms.CstPart90,
                                   orig = (OrigemMercadoria)int.Parse(itemProd.idTabelaA),
                                   pICMS = itemProd.ALIQT_ICMS,
                                   vFCPST = itemProd.vFCPST <= 0 ? null : (decimal?)itemProd.vFCPST,
                                   pFCPST = itemProd.pFCPST <= 0 ? null : (decimal?)itemProd.pFCPST,
                                   vBCFCPST = itemProd.vBCFCPST <= 0 ? null : (decimal?)itemProd.vBCFCPST,
                                   vICMSST = itemProd.ICMS_ST,
                                   pICMSST = itemProd.ALIQT_ICMS_ST,
                                   vBCST = itemProd.BC_ICMS_ST,
                                   pRedBCST = itemProd.P_RED_BC_ICMS_ST <= 0 ? null : (decimal?)itemProd.P_RED_BC_ICMS_ST,
                                   pMVAST = itemProd.P_MARG_VAL_ADIC_ICMS_ST <= 0 ? null : (decimal?)itemProd.P_MARG_VAL_ADIC_ICMS_ST,
                                   modBCST = (DeterminacaoBaseIcmsSt)itemProd.MOD_BC_ICMS_ST,
                                   vICMS = itemProd.ICMS,
                                   UFST = itemProd.UF_ICMS_ST_DEVID_OPER,
                                   pRedBC = itemProd.P_RED_BC_ICMS <= 0 ? null : (decimal?)itemProd.P_RED_BC_ICMS,
                                   vBC = itemProd.BC_ICMS,
                                   modBC = (DeterminacaoBaseIcms)itemProd.MOD_BC_ICMS,
                                   pBCOp = itemProd.P_BC_OPE_PRO
                                }
                      },

                                IPI = (itemProd.AliquotaIPI != 0) || (itemProd.IPI != 0) ? new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.IPI
                                {
                                   CNPJProd = !string.IsNullOrEmpty(Auxiliar.Converter.toSoLetrasNumeros(itemProd.CNPJProdutor)) ? Auxiliar.Converter.toSoLetrasNumeros(itemProd.CNPJProdutor) : null,
                                   cSelo = !String.IsNullOrEmpty(itemProd.CodSeloControleIPI.Trim()) ? itemProd.CodSeloControleIPI.Trim() : null,
                                   qSelo = itemProd.QtdSeloControleIPI == 0 ? (int?)null : itemProd.QtdSeloControleIPI,
                                   cEnq = Auxiliar.Verificar.isNumero(itemProd.CodEnquadIPI) ? int.Parse(itemProd.CodEnquadIPI) : 0,
                                   TipoIPI =
                                    new[]
                                    {
                                        "00",
                                        "49",
                                        "50",
                                        "99"
                                    }.Contains(itemProd.SITTRIBIPI.Trim())
                               ? (NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.IPIBasico)new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.IPITrib
                               {
                                   // The IPI group exists only when AliquotaIPI or IPI is
                                   // non-zero, and II exists only when Valor_II is non-zero. A
                                   // trimmed SITTRIBIPI of "00", "49", "50" or "99" gives IPITrib;
                                   // any other gives IPINT, and both take their CST from
                                   // Utils.CstIPI. In IPITrib, QuantUnidIPI above zero selects the
                                   // per-unit pair, and otherwise the base and rate. For example,
                                   // QuantUnidIPI 10 with ValUnidIPI 0.50 sets qUnid 10 and vUnid
                                   // 0.50 and leaves vBC and pIPI null. cEnq is 0 unless
                                   // Verificar.isNumero accepts CodEnquadIPI. CodSeloControleIPI
                                   // is trimmed, so it must not be null.
                                   CST = (Utils.CstIPI(itemProd.SITTRIBIPI)),
                                   vUnid = itemProd.QuantUnidIPI > 0 ? (decimal?)itemProd.ValUnidIPI : null,
                                   qUnid = itemProd.QuantUnidIPI > 0 ? (decimal?)itemProd.QuantUnidIPI : null,
                                   vBC = itemProd.QuantUnidIPI <= 0 ? (decimal?)itemProd.BCIPI : null,
                                   pIPI = itemProd.QuantUnidIPI <= 0 ? (decimal?)itemProd.AliquotaIPI : null,
                                   vIPI = itemProd.IPI,
                               }
                               : new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.IPINT
                               {
                                   CST = (Utils.CstIPI(itemProd.SITTRIBIPI))
                               }
                                } : null,
                                II = itemProd.Valor_II != 0 ? new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.II
                                {
                                   vBC = itemProd.BC_II,
                                   vDespAdu = itemProd.DespAduaneiras_II,
                                   vII = itemProd.Valor_II,
                                   vIOF = itemProd.ValorIOF_II
                                } : null,
                                PIS = new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.PIS
                                {
                                //01,02
                                TipoPIS =
                                new short[] { 1, 2 }.Contains(itemProd.SITTRIBPIS)
                                ? (PISBasico)new PISAliq
                                {
                                // SITTRIBPIS is a short, and each PIS form casts it straight to
                                // CSTPIS, so the member whose number equals it is used. Codes 1
                                // and 2 give PISAliq, with base, percentage rate and value copied
                                // as they are, zero included.
                                CST = (CSTPIS)itemProd.SITTRIBPIS,
                                vBC = itemProd.BCPIS,
                                pPIS = itemProd.PISAliquota_P,
                                vPIS = itemProd.PIS
                                }
                                //03
                                    : itemProd.SITTRIBPIS == 3
                                    ? (PISBasico)new PISQtde
                                    {
                                // Code 3 gives PISQtde, with quantity sold, per-unit rate and
                                // value copied without checks; no base or percentage is sent in
                                // this form.
                                CST = (CSTPIS)itemProd.SITTRIBPIS,
                                qBCProd = itemProd.PISQtdVendida,
                                vAliqProd = itemProd.PISAliquota_V,
                                vPIS = itemProd.PIS,
                                    }
                                    //04,05,06,07,08,09
                                    : new short[] { 4, 5, 6, 7, 8, 9 }.Contains(itemProd.SITTRIBPIS)
                                    ? (PISBasico)new PISNT
                                    {
                                    // Codes 4 to 9 give PISNT, which holds only the CST. Every
                                    // other code, such as 0, 49 or 99, gives PISOutr. There,
                                    // TipoCalculoPIS equal to "Percentual", compared
                                    // case-sensitively, fills the base and percentage; any other
                                    // value, null included, fills the quantity and per-unit rate.
                                    // vPIS is always copied. The PISST group exists only when
                                    // PISST is non-zero; its fields are null unless positive, and
                                    // indSomaPISST is always Somar.
                                    CST = (CSTPIS)itemProd.SITTRIBPIS
                                    }
                                    : new PISOutr
                                    {
                                    CST = (CSTPIS)itemProd.SITTRIBPIS,
                                    vBC = (itemProd.TipoCalculoPIS == "Percentual" ? (decimal?)itemProd.BCPIS : null),
                                    pPIS = (itemProd.TipoCalculoPIS == "Percentual" ? (decimal?)itemProd.PISAliquota_P : null),
                                    qBCProd = (itemProd.TipoCalculoPIS != "Percentual" ? (decimal?)itemProd.PISQtdVendida : null),
                                    vAliqProd = (itemProd.TipoCalculoPIS != "Percentual" ? (decimal?)itemProd.PISAliquota_V : null),
                                    vPIS = itemProd.PIS
                                    }
                                },

                                PISST = itemProd.PISST != 0 ? new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.PISST
                                {
                                vBC = itemProd.BCPISST > 0 ? (decimal?)itemProd.BCPISST : null,
                                pPIS = itemProd.PISSTAliquota_P > 0 ? (decimal?)itemProd.PISSTAliquota_P : null,
                                qBCProd = itemProd.PISSTQtdVendida > 0 ? (decimal?)itemProd.PISSTQtdVendida : null,
                                vAliqProd = itemProd.PISSTAliquota_V > 0 ? (decimal?)itemProd.PISSTAliquota_V : null,
                                vPIS = (itemProd.PISST > 0 ? (decimal?)itemProd.PISST : null),
                                indSomaPISST = IndSomaPISST.Somar,
                                } : null,

                                COFINS = new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.COFINS
                                {
                                TipoCOFINS =
                                new short[] { 1, 2 }.Contains(itemProd.SITTRIBCOFINS)
                                ? (NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.COFINSBasico)new COFINSAliq
                                {
                                // COFINS follows the PIS layout, driven by SITTRIBCOFINS. Codes 1
                                // and 2 give COFINSAliq, with base, percentage rate and value
                                // copied as they are, and the short is cast straight to CSTCOFINS.
                                CST = (CSTCOFINS)itemProd.SITTRIBCOFINS,
                                vBC = itemProd.BCCOFINS,
                                pCOFINS = itemProd.COFINSAliquota_P,
                                vCOFINS = itemProd.COFINS
                                }
                                    : itemProd.SITTRIBCOFINS == 3
                                    ? (NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.COFINSBasico)new COFINSQtde
                                    {
                                // Code 3 gives COFINSQtde, with quantity sold, per-unit rate and
                                // value copied without checks, as in the PIS quantity form.
                                CST = (CSTCOFINS)itemProd.SITTRIBCOFINS,
                                qBCProd = itemProd.COFINSQtdVendida,
                                vAliqProd = itemProd.COFINSAliquota_V,
                                vCOFINS = itemProd.COFINS,
                                }
                                    : new short[] { 4, 5, 6, 7, 8, 9 }.Contains(itemProd.SITTRIBCOFINS)
                                    ? (NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos.COFINSBasico)new COFINSNT
                                    {
                                    // Codes 4 to 9 give COFINSNT; the rest give COFINSOutr, split
                                    // on TipoCalculoCOFINS equal to "Percentual". COFINSST exists
                                    // only when COFINSST is non-zero, and indSomaCOFINSST is
                                    // always Somar. ICMSUFDest exists only when TemICMSUFDest is
                                    // true. In that group the bases, rates and the two state
                                    // shares are copied as they are, and only the FCP base, rate
                                    // and value are null unless positive. IBSCBS is whatever
                                    // ObterIBSCBS returns for the item.
                                    CST = (CSTCOFINS)itemProd.SITTRIBCOFINS
                                    }
                                    : new COFINSOutr
                                    {
                                    CST = (CSTCOFINS)itemProd.SITTRIBCOFINS,
                                    vBC = (itemProd.TipoCalculoCOFINS == "Percentual" ? (decimal?)itemProd.BCCOFINS : null),
                                    pCOFINS = (itemProd.TipoCalculoCOFINS == "Percentual" ? (decimal?)itemProd.COFINSAliquota_P : null),
                                    qBCProd = (itemProd.TipoCalculoCOFINS != "Percentual" ? (decimal?)itemProd.COFINSQtdVendida : null),
                                    vAliqProd = (itemProd.TipoCalculoCOFINS != "Percentual" ? (decimal?)itemProd.COFINSAliquota_V : null),
                                    vCOFINS = itemProd.COFINS
                                    }
                                },

                                COFINSST = itemProd.COFINSST != 0 ? new NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.COFINSST
                                {
                                vBC = itemProd.BCCOFINSST > 0 ? (decimal?)itemProd.BCCOFINSST : null,
                                pCOFINS = itemProd.COFINSSTAliquota_P > 0 ? (decimal?)itemProd.COFINSSTAliquota_P : null,
                                qBCProd = itemProd.COFINSSTQtdVendida > 0 ? (decimal?)itemProd.COFINSSTQtdVendida : null,
                                vAliqProd = itemProd.COFINSSTAliquota_V > 0 ? (decimal?)itemProd.COFINSSTAliquota_V : null,
                                vCOFINS = itemProd.COFINSST > 0 ? (decimal?)itemProd.COFINSST : null,
                                indSomaCOFINSST = IndSomaCOFINSST.Somar,
                                } : null,

                                ICMSUFDest = (itemProd.TemICMSUFDest ? new ICMSUFDest
                                {
                                vBCUFDest = itemProd.vBCUFDest,
                                vBCFCPUFDest = itemProd.vBCFCPUFDest > 0 ? (decimal?)itemProd.vBCFCPUFDest : null,
                                pFCPUFDest = itemProd.pFCPUFDest > 0 ? (decimal?)itemProd.pFCPUFDest : null,
                                pICMSUFDest = itemProd.pICMSUFDest,
                                pICMSInter = itemProd.pICMSInter,
                                pICMSInterPart = itemProd.pICMSInterPart,
                                vFCPUFDest = itemProd.vFCPUFDest > 0 ? (decimal?)itemProd.vFCPUFDest : null,
                                vICMSUFDest = itemProd.vICMSUFDest,
                                vICMSUFRemet = itemProd.vICMSUFRemet
                                } : null),

                                IBSCBS = ObterIBSCBS(itemProd)
                }
            };
           // The returned-tax group is set after the initializer, and only when pDevol or
           // vIPIDevol is positive. Both values are then copied as they are, so pDevol 100 with
           // vIPIDevol 0 still writes an IPI block holding 0. When neither is positive,
           // impostoDevol is not assigned here.
           if ((itemProd.pDevol > 0) || (itemProd.vIPIDevol > 0)) {
              item.impostoDevol = new impostoDevol()
              {
                pDevol = itemProd.pDevol,
                IPI = new IPIDevolvido() { vIPIDevol = itemProd.vIPIDevol }
              };
           }

           // infAdProd gets the same cleanup as the item name: en dash to hyphen, then
           // LimparTextoXml and CortaTexto. It uses 500 instead of 120 and skips the final Trim. A
           // null or empty InfoAdicional leaves it null.
           item.infAdProd = !string.IsNullOrEmpty(itemProd.InfoAdicional) ? Utils.CortaTexto(Utils.LimparTextoXml(itemProd.InfoAdicional.Replace("–", "-"), 0, true), 500) : null;
           // The built det is returned without this method storing it anywhere. nItem, taken from
           // index, is its only tie to a position in the document.
           return item;
        }
        #endregion
    }
       #endregion
}
