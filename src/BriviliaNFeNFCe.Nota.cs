/*
 * Builds an NF-e or NFC-e document from the shared FiscalDocument and the default issuer in
 * Util.EmitentePadrao, then writes, signs, checks and returns it. ObterNota maps every field into
 * the NFe object and saves the unsigned XML to DiretorioGerados. It then signs the object and
 * saves it again to DiretorioAssinados. For model NFCe it adds the query URL and QR code, and it
 * checks the whole object against the schemas. Progress and errors go out through DFeEventHub. A
 * signing or schema failure is reported as a DFeRetorno and ends the method with null. On success
 * the signature digest is copied into FiscalDocument.DigestValue and DigestValueEnvio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using System.Linq;

using NFe.Utils;
using NFe.Utils.InformacoesSuplementares;

using GENOMA.Modelos;
using Util = GENOMA.Modelos.Util;
using GENOMA.Modelos.Util;

using NFe.Classes;
using NfeClasses = NFe.Classes;
using NFe.Classes.Informacoes;
using Shared.NFe.Classes.Informacoes.InfRespTec;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Informacoes.Destinatario;
using NFeDetalheClasses = NFe.Classes.Informacoes.Detalhe;

using NFe.Servicos;
using NFe.Servicos.Retorno;
using Auxiliar;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {



        /// <summary>
        /// Returns the signed and checked NFe, or null when signing or validation throws;
        /// exceptions from building the object or writing the files are not caught here. In ide,
        /// Modelo "65" selects NFCe and any other value selects NFe, which also decides tpImp and
        /// whether dhSaiEnt is filled. cDV is the last character of ChaveNFe parsed as a digit; for
        /// a key ending in "7", cDV is 7. tpAmb is Producao only when FiscalDocument.tpAmb is 1 and
        /// Homologacao for any other value. NFref is built only when DFiscalRefNF has at least one
        /// entry.
        /// </summary>
        private NFe.Classes.NFe ObterNota()
        {
            // ObterDet is read once and kept, so det and the IBS/CBS totals are taken from the
            // same list of item objects. IBSCBSTot is created only when at least one item has
            // imposto.IBSCBS.gIBSCBS. Each total is the sum over all items, and an item missing
            // any part of the chain counts as 0. For example, two items with vCBS 1.20 and 0.80
            // give vCBS 2.00. vDevTrib is always 0 in both the UF and municipal groups.
            var Dets = ObterDet;

            // The object is filled in a single initializer; text fields are cleaned with
            // LimparTextoXml and cut to 60 characters where shown. dest is null when the recipient
            // CPF/CNPJ is blank; in homologation its name is replaced by a fixed text. IE is left
            // out when IndIEDest is 2. retirada and entrega are built only when their source
            // objects are not null, and their CEP goes through Int64.Parse, so it must hold digits
            // only. For the carrier, an 11-character document goes to CPF and any other non-empty
            // one to CNPJ. cobr exists only for an NF-e with FormaPagamento 1 and FaturaValLiquido
            // above 0. exporta is left out when ModFrete is 9 or either embarkation field is
            // empty.
            var nfe = new NFe.Classes.NFe
            {

                infNFe = new NfeClasses.Informacoes.infNFe
                {
                    Id = "NFe" + FiscalDocument.ChaveNFe,
                    versao = FiscalDocument.vProc,


                    ide = new NfeClasses.Informacoes.Identificacao.ide
                    {
                        cUF = (DFe.Classes.Entidades.Estado)Util.EmitentePadrao.codEstado,
                        cNF = FiscalDocument.cNF,
                        natOp = FiscalDocument.Natureza,
                        mod = FiscalDocument.Modelo != "65" ? DFe.Classes.Flags.ModeloDocumento.NFe : DFe.Classes.Flags.ModeloDocumento.NFCe,
                        serie = int.Parse(FiscalDocument.Serie),
                        nNF = FiscalDocument.Numero,
                        dhEmi = FiscalDocument.Emissao,
                        dhSaiEnt = (FiscalDocument.Modelo != "65") ? (DateTimeOffset?)FiscalDocument.dhSaiEnt : null,
                        tpNF = (TipoNFe)FiscalDocument.TipoOperacao,
                        idDest = (DestinoOperacao)FiscalDocument.idDest,
                        cMunFG = Util.EmitentePadrao.CodCidade.CodigoIBGE,
                        tpImp = FiscalDocument.Modelo != "65" ? TipoImpressao.Retrato : TipoImpressao.NFCe,
                        tpEmis = (NfeClasses.Informacoes.Identificacao.Tipos.TipoEmissao)FiscalDocument.TipoEmissao,
                        cDV = int.Parse(FiscalDocument.ChaveNFe.Last().ToString()),
                        tpAmb = FiscalDocument.tpAmb == 1 ? DFe.Classes.Flags.TipoAmbiente.Producao : DFe.Classes.Flags.TipoAmbiente.Homologacao,
                        finNFe = (NfeClasses.Informacoes.Identificacao.Tipos.FinalidadeNFe)FiscalDocument.Finalidade,
                        indFinal = ConsumidorFinal ? NfeClasses.Informacoes.Identificacao.Tipos.ConsumidorFinal.Consumidor : NfeClasses.Informacoes.Identificacao.Tipos.ConsumidorFinal.Normal,
                        indPres = (PresencaComprador)FiscalDocument.IndicPresenca,
                        procEmi = NfeClasses.Informacoes.Identificacao.Tipos.ProcessoEmissao.AplicativoContribuinte,
                        verProc = FiscalDocument.vProc,
                        NFref = FiscalDocument.DFiscalRefNF?.Any() == true ? ObterRefNF : null,//Referências de outros documentos fiscais

                    },
                    emit = new NfeClasses.Informacoes.Emitente.emit
                    {
                        CNPJ = Util.EmitentePadrao.CNPJ_SemFormatacao,
                        xNome = Utils.CortaTexto(Utils.LimparTextoXml(Util.EmitentePadrao.RazaoSocial, 0), 60).TrimEnd(),
                        xFant = Utils.CortaTexto(Utils.LimparTextoXml(Util.EmitentePadrao.NomeFantasia, 0),60).TrimEnd(),
                        enderEmit = new NfeClasses.Informacoes.Emitente.enderEmit
                        {
                            xLgr = Utils.CortaTexto(Utils.LimparTextoXml(Util.EmitentePadrao.Logradouro, 0), 60),
                            nro = string.IsNullOrEmpty(Util.EmitentePadrao.Numero)?"0" : Util.EmitentePadrao.Numero,
                            xCpl = string.IsNullOrEmpty(Util.EmitentePadrao.Complemento) ? null : Util.EmitentePadrao.Complemento,
                            xBairro = Utils.CortaTexto(Utils.LimparTextoXml(Util.EmitentePadrao.Bairro, 0), 60),
                            cMun = Util.EmitentePadrao.CodCidade.CodigoIBGE,
                            xMun = Utils.CortaTexto(Utils.LimparTextoXml(Util.EmitentePadrao.Cidade, 0), 60),
                            UF = (DFe.Classes.Entidades.Estado)Util.EmitentePadrao.codEstado,
                            CEP = Converter.toNumeros(Util.EmitentePadrao.CEP),
                            cPais = Util.EmitentePadrao.codPais,
                            xPais = "BRASIL",
                            fone = string.IsNullOrEmpty(Util.EmitentePadrao.Fone)? null: (long?)Convert.ToInt64(Converter.toNumeros(Util.EmitentePadrao.Fone)),
                        },
                        IE = Util.EmitentePadrao.IE_SemFormatacao,
                        IEST = string.IsNullOrEmpty(FiscalDocument.IESubstituto_SemFormatacao)?null: Converter.toNumeros(FiscalDocument.IESubstituto_SemFormatacao),
                        IM = string.IsNullOrEmpty(Util.EmitentePadrao.InscMunicipal) ? null : Converter.toNumeros(Util.EmitentePadrao.InscMunicipal),
                        CNAE = (string.IsNullOrEmpty(Util.EmitentePadrao.InscMunicipal) || string.IsNullOrEmpty(Util.EmitentePadrao.CNAE)) ? null : Converter.toNumeros(Util.EmitentePadrao.CNAE),
                        CRT = Util.EmitentePadrao.RegimeTributario
                    },
                    dest = string.IsNullOrWhiteSpace(FiscalDocument.CPFCNPJ_SemFormatacao) ? null : new NfeClasses.Informacoes.Destinatario.dest((DFe.Classes.Flags.VersaoServico)FiscalDocument.verProc)
                    {
                        CNPJ = FiscalDocument.EhCnpj   ? FiscalDocument.CPFCNPJ_SemFormatacao : null,
                        CPF =  FiscalDocument.EhCpf    ? FiscalDocument.CPFCNPJ_SemFormatacao : null, //Informar CPF OU CNPJ

                        xNome = FiscalDocument.Homolog? "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL" : Utils.CortaTexto(Utils.LimparTextoXml(FiscalDocument.Nome, 0), 60),//Obrigatorio em NFe mas não em NFCe
                        enderDest = new NfeClasses.Informacoes.Destinatario.enderDest
                        {





                            xLgr = Utils.CortaTexto(Utils.LimparTextoXml(FiscalDocument.Logradouro, 0), 60),
                            nro = string.IsNullOrEmpty(FiscalDocument.NumEndereco) ? "0" : FiscalDocument.NumEndereco,
                            xCpl = string.IsNullOrEmpty(FiscalDocument.Complemento) ? null : Utils.CortaTexto(Utils.LimparTextoXml(FiscalDocument.Complemento, 0), 60),
                            xBairro = Utils.CortaTexto(Utils.LimparTextoXml(FiscalDocument.Bairro, 0), 60),

                            cMun = FiscalDocument.codCidade.CodigoIBGE,
                            xMun = FiscalDocument.Cidade,
                            UF = FiscalDocument.UF,

                            CEP = string.IsNullOrEmpty(FiscalDocument.Cep) ? null : Converter.toNumeros(FiscalDocument.Cep),
                            cPais = FiscalDocument.codPais,
                            xPais = FiscalDocument.Pais,
                            fone = string.IsNullOrEmpty(FiscalDocument.Telefone)? null : (long?)Convert.ToInt64(Converter.toNumeros(FiscalDocument.Telefone))
                        },

                        indIEDest = (NfeClasses.Informacoes.Destinatario.indIEDest)FiscalDocument.IndIEDest,
                        IE = string.IsNullOrEmpty(FiscalDocument.IE_SemFormatacao) || FiscalDocument.IndIEDest == 2 ? null : Converter.toNumeros(FiscalDocument.IE_SemFormatacao),
                        ISUF = string.IsNullOrEmpty(FiscalDocument.codSuframa) ? null : Converter.toNumeros(FiscalDocument.codSuframa),
                        IM = string.IsNullOrEmpty(FiscalDocument.IM) ? null : Utils.LimparTextoXml(FiscalDocument.IM, 0),
                        email = string.IsNullOrEmpty(FiscalDocument.Email) ? null : Utils.CortaTexto(FiscalDocument.Email, 60),
                    },
                    retirada = FiscalDocument.Retirada == null ? null : new NfeClasses.Informacoes.retirada
                    {
                        fone = !String.IsNullOrEmpty(FiscalDocument.Retirada.fone) ? FiscalDocument.Retirada.fone : null,
                        xPais = "BRASIL",
                        cPais = 1058,
                        CEP = Int64.Parse(FiscalDocument.Retirada.CEP),
                        UF = FiscalDocument.Retirada.Cidade.Estado.idEstado,
                        email = !String.IsNullOrEmpty(FiscalDocument.Retirada.email) ? FiscalDocument.Retirada.email : null,
                        xMun = FiscalDocument.Retirada.Cidade.Descricao,
                        xBairro = !String.IsNullOrEmpty(FiscalDocument.Retirada.xBairro) ? FiscalDocument.Retirada.xBairro : null,
                        xCpl = !String.IsNullOrEmpty(FiscalDocument.Retirada.xCpl) ? FiscalDocument.Retirada.xCpl : null,
                        nro = !String.IsNullOrEmpty(FiscalDocument.Retirada.nro) ? FiscalDocument.Retirada.nro : null,
                        xLgr = !String.IsNullOrEmpty(FiscalDocument.Retirada.xLgr) ? FiscalDocument.Retirada.xLgr : null,
                        xNome = !String.IsNullOrEmpty(FiscalDocument.Retirada.xNome) ? FiscalDocument.Retirada.xNome : null,
                        CPF = FiscalDocument.Retirada.EhCpf ? FiscalDocument.Retirada.CPFCNPJ_SemFormatacao : null,
                        CNPJ = FiscalDocument.Retirada.EhCnpj ? FiscalDocument.Retirada.CPFCNPJ_SemFormatacao : null,
                        cMun = FiscalDocument.Retirada.Cidade.codCidade.CodigoIBGE,
                        IE = !String.IsNullOrEmpty(FiscalDocument.Retirada.IE_SemFormatacao) ? FiscalDocument.Retirada.IE_SemFormatacao : null,
                    },
                    entrega = FiscalDocument.Entrega == null ? null : new NfeClasses.Informacoes.entrega
                    {
                        fone = !String.IsNullOrEmpty(FiscalDocument.Entrega.fone) ? FiscalDocument.Entrega.fone : null,
                        xPais = "BRASIL",
                        cPais = 1058,
                        CEP = Int64.Parse(FiscalDocument.Entrega.CEP),
                        UF = FiscalDocument.Entrega.Cidade.Estado.idEstado,
                        email = !String.IsNullOrEmpty(FiscalDocument.Entrega.email) ? FiscalDocument.Entrega.email : null,
                        xMun = FiscalDocument.Entrega.Cidade.Descricao,
                        xBairro = !String.IsNullOrEmpty(FiscalDocument.Entrega.xBairro) ? FiscalDocument.Entrega.xBairro : null,
                        xCpl = !String.IsNullOrEmpty(FiscalDocument.Entrega.xCpl) ? FiscalDocument.Entrega.xCpl : null,
                        nro = !String.IsNullOrEmpty(FiscalDocument.Entrega.nro) ? FiscalDocument.Entrega.nro : null,
                        xLgr = !String.IsNullOrEmpty(FiscalDocument.Entrega.xLgr) ? FiscalDocument.Entrega.xLgr : null,
                        xNome = !String.IsNullOrEmpty(FiscalDocument.Entrega.xNome) ? FiscalDocument.Entrega.xNome : null,
                        CPF = FiscalDocument.Entrega.EhCpf ? FiscalDocument.Entrega.CPFCNPJ_SemFormatacao : null,
                        CNPJ = FiscalDocument.Entrega.EhCnpj ? FiscalDocument.Entrega.CPFCNPJ_SemFormatacao : null,
                        cMun = FiscalDocument.Entrega.Cidade.codCidade.CodigoIBGE,
                        IE = !String.IsNullOrEmpty(FiscalDocument.Entrega.IE_SemFormatacao) ? FiscalDocument.Entrega.IE_SemFormatacao : null,
                    },
                    autXML = ObterAutXML(),
                    det = Dets,

                    total = new NfeClasses.Informacoes.Total.total
                    {
                        ICMSTot = new NfeClasses.Informacoes.Total.ICMSTot //Totalizador do ICMS
                        {
                            vBC = FiscalDocument.BaseCalculoICMS,//Base de Cálculo do ICMS
                            vICMS = FiscalDocument.TotalICMS,//Valor Total do ICMS
                            vICMSDeson = FiscalDocument.Itens.Sum(item => item.ICMSDeson),
                            vFCPUFDest = FiscalDocument.vFCPUFDest > 0 ? FiscalDocument.vFCPUFDest : (decimal?)null,
                            vICMSUFDest = FiscalDocument.vICMSUFDest > 0 ? FiscalDocument.vICMSUFDest : (decimal?)null,
                            vICMSUFRemet = FiscalDocument.vICMSUFRemet > 0 ? FiscalDocument.vICMSUFRemet : (decimal?)null,

                            vFCP = FiscalDocument.vFCPTot,
                            vBCST = FiscalDocument.BaseCalculoICMSST,//Base de Cálculo do ICMS ST
                            vST = FiscalDocument.TotalICMSST,//Valor Total do ICMS ST

                            vFCPST = FiscalDocument.vFCPSTTot,
                            vFCPSTRet = FiscalDocument.vFCPSTRetTot,

                            vProd = FiscalDocument.TotalProdutos,//Valor Total de Produtos
                            vFrete = FiscalDocument.TotalFrete,//Valor Total de Frete
                            vSeg = FiscalDocument.TotalSeguro,//Valor Total de Seguro Geral
                            vDesc = FiscalDocument.TotalDesconto,//Valor Total de Desconto
                            vII = FiscalDocument.TotalII,//Valor Total do Imposto de Importação

                            vIPI = FiscalDocument.TotalIPI,//Valor Total de IPI
                            vIPIDevol = FiscalDocument.vIPIDevolTot,
                            vPIS = FiscalDocument.PIS,//Valor Total de PIS
                            vCOFINS = FiscalDocument.COFINS,//Valor Total de COFINS
                            vOutro = FiscalDocument.OutrasDespesas,//Valor Total de Outras Despesas
                            vNF = FiscalDocument.TotalNota,//Valor Total Geral da NFe

                            vTotTrib = FiscalDocument.vTotTrib > 0 ? FiscalDocument.vTotTrib : (decimal?)null
                        },
                        ISSQNtot = FiscalDocument.TotalServicos <= 0 ? null : new NfeClasses.Informacoes.Total.ISSQNtot
                        {
                            vServ = FiscalDocument.TotalServicos,
                            vBC = FiscalDocument.BaseCalculoISS > 0 ? FiscalDocument.BaseCalculoISS : (decimal?)null,
                            vISS = FiscalDocument.TotalISS > 0 ? FiscalDocument.TotalISS : (decimal?)null,
                            vPIS = FiscalDocument.PISServico > 0 ? FiscalDocument.PISServico : (decimal?)null,
                            vCOFINS = FiscalDocument.COFINSServico > 0 ? FiscalDocument.COFINSServico : (decimal?)null,
                            dCompet = FiscalDocument.ISSDataPrestacao == null ? null : FiscalDocument.ISSDataPrestacao.ToString(),
                            vDeducao = FiscalDocument.ISSTotDeducoes > 0 ? FiscalDocument.ISSTotDeducoes : (decimal?)null,
                            vOutro = FiscalDocument.ISSTotOutros > 0 ? FiscalDocument.ISSTotOutros : (decimal?)null,
                            vDescIncond = FiscalDocument.ISSTotDescIncond > 0 ? FiscalDocument.ISSTotDescIncond : (decimal?)null,
                            vDescCond = FiscalDocument.ISSTotDescCond > 0 ? FiscalDocument.ISSTotDescCond : (decimal?)null,
                            vISSRet = FiscalDocument.ISSTotRetencoes > 0 ? FiscalDocument.ISSTotRetencoes : (decimal?)null,
                            cRegTrib = (NfeClasses.Informacoes.Total.RegTribISSQN)(FiscalDocument.ISSRegimeEspecial <= 0 ? 0 : FiscalDocument.ISSRegimeEspecial)
                        },
                        retTrib = !FiscalDocument.TemRetencao ? null : new NfeClasses.Informacoes.Total.retTrib
                        {
                            vRetPIS = FiscalDocument.ValorRetidoPIS > 0 ? FiscalDocument.ValorRetidoPIS : (decimal?)null,
                            vRetCOFINS = FiscalDocument.ValorRetidoCOFINS > 0 ? FiscalDocument.ValorRetidoCOFINS : (decimal?)null,
                            vRetCSLL = FiscalDocument.ValorRetidoCSLL > 0 ? FiscalDocument.ValorRetidoCSLL : (decimal?)null,
                            vBCIRRF = FiscalDocument.BaseCalculoIRRF > 0 ? FiscalDocument.BaseCalculoIRRF : (decimal?)null,
                            vIRRF = FiscalDocument.ValorRetidoIRRF > 0 ? FiscalDocument.ValorRetidoIRRF : (decimal?)null,
                            vBCRetPrev = FiscalDocument.BCRetencaoPrevSocial > 0 ? FiscalDocument.BCRetencaoPrevSocial : (decimal?)null,
                            vRetPrev = FiscalDocument.RetencaoPrevSocial > 0 ? FiscalDocument.RetencaoPrevSocial : (decimal?)null,
                        },
                        IBSCBSTot = !Dets.Exists(x => x.imposto?.IBSCBS?.gIBSCBS != null) ? null : new NfeClasses.Informacoes.Total.IBSCBSTot()
                        {
                            vBCIBSCBS = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.vBC ?? 0),

                            gIBS = new NfeClasses.Informacoes.Total.gIBSTotal
                            {
                                vIBS = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.vIBS ?? 0),
                                gIBSUF = new NfeClasses.Informacoes.Total.gIBSUFTotal
                                {
                                    vDif = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.gIBSUF?.gDif?.vDif ?? 0),    // deixei ?? 0 para manter assinatura segura
                                    vDevTrib = 0,
                                    vIBSUF = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.gIBSUF?.vIBSUF ?? 0)
                                },
                                gIBSMun = new NfeClasses.Informacoes.Total.gIBSMunTotal
                                {
                                    vDif = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.gIBSMun?.gDif?.vDif ?? 0),   // deixei ?? 0 para manter assinatura segura
                                    vDevTrib = 0,
                                    vIBSMun = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.gIBSMun?.vIBSMun ?? 0)
                                }
                            },
                            gCBS = new NfeClasses.Informacoes.Total.gCBSTotal
                            {
                                vCBS = Dets.Sum(x => x.imposto?.IBSCBS?.gIBSCBS?.gCBS?.vCBS ?? 0)
                            }
                        }
                    },

                    transp = new NfeClasses.Informacoes.Transporte.transp
                    {
                        modFrete = (NfeClasses.Informacoes.Transporte.ModalidadeFrete)FiscalDocument.ModFrete,
                        transporta = !FiscalDocument.TemTransportadora ? null : new NfeClasses.Informacoes.Transporte.transporta
                        {
                            xNome = !String.IsNullOrEmpty(FiscalDocument.TranspNome) ? Utils.CortaTexto(Utils.LimparTextoXml(FiscalDocument.TranspNome, 0), 60) : null,
                            CNPJ = !String.IsNullOrEmpty(FiscalDocument.TranspCPFCNPJ_SemFormatacao) && FiscalDocument.TranspCPFCNPJ_SemFormatacao.Length != 11 ? FiscalDocument.TranspCPFCNPJ_SemFormatacao : null,
                            CPF = FiscalDocument.TranspCPFCNPJ_SemFormatacao?.Length == 11 ? FiscalDocument.TranspCPFCNPJ_SemFormatacao : null,
                            IE = !String.IsNullOrEmpty(FiscalDocument.TranspIE_SemFormatacao) ? Converter.toNumeros(FiscalDocument.TranspIE_SemFormatacao) : null,
                            xEnder = !String.IsNullOrEmpty(FiscalDocument.TranspLogradouro) ? Utils.LimparTextoXml(FiscalDocument.TranspLogradouro, 0) : null,
                            xMun = !String.IsNullOrEmpty(FiscalDocument.TranspCidade) ? Utils.LimparTextoXml(FiscalDocument.TranspCidade, 0) : null,
                            UF = !String.IsNullOrEmpty(FiscalDocument.TranspUF) ? FiscalDocument.TranspUF : null
                        },
                        retTransp = !FiscalDocument.TemRetencaoTransporte ? null : new NfeClasses.Informacoes.Transporte.retTransp
                        {
                            vServ = FiscalDocument.TranspValorServico,
                            vBCRet = FiscalDocument.TranspBaseCalculo,
                            pICMSRet = FiscalDocument.TranspAliquota,
                            vICMSRet = FiscalDocument.TranspICMSRetido,
                            CFOP = FiscalDocument.TranspCFOP,
                            cMunFG = FiscalDocument.TranspCodCidade
                        },
                        veicTransp = String.IsNullOrEmpty(FiscalDocument.TranspVeiculoPlaca) ? null : new NfeClasses.Informacoes.Transporte.veicTransp
                        {
                            placa = Utils.LimparTextoXml(FiscalDocument.TranspVeiculoPlaca, 0),
                            UF = FiscalDocument.TranspVeiculoUF,
                            RNTC = !String.IsNullOrEmpty(FiscalDocument.TranspVeiculoRNTC) ? FiscalDocument.TranspVeiculoRNTC : null
                        },
                        vol = new List<NfeClasses.Informacoes.Transporte.vol>
                        {
                            new NfeClasses.Informacoes.Transporte.vol
                            {
                                // The list always holds exactly one vol entry, even when every
                                // field ends up null. A Quantidade or weight of 0 or less becomes
                                // null so the element is omitted; for example, Quantidade 0 gives
                                // no qVol, while PesoBruto 12.5 is written as is. Especie and
                                // Marca are cut to 60 characters.
                                qVol =  FiscalDocument.Quantidade <= 0 ? null :  (int?)FiscalDocument.Quantidade,
                                esp = !string.IsNullOrEmpty(FiscalDocument.Especie) ? Utils.CortaTexto(FiscalDocument.Especie, 60) : null,
                                marca = !string.IsNullOrEmpty(FiscalDocument.Marca) ? Utils.CortaTexto(FiscalDocument.Marca, 60) : null,
                                nVol = !string.IsNullOrEmpty(FiscalDocument.Numeracao) ? FiscalDocument.Numeracao : null,
                                pesoL = FiscalDocument.PesoLiquido > 0 ? FiscalDocument.PesoLiquido : (decimal?)null,
                                pesoB = FiscalDocument.PesoBruto >0 ? FiscalDocument.PesoBruto : (decimal?)null
                            }
                        }
                    },

                    cobr = FiscalDocument.EhNFe == false || FiscalDocument.FormaPagamento != 1 || FiscalDocument.FaturaValLiquido <= 0 ? null : new NfeClasses.Informacoes.Cobranca.cobr
                    {
                        fat = string.IsNullOrEmpty(FiscalDocument.FaturaNumero) || FiscalDocument.FaturaValOriginal <= 0 || FiscalDocument.FaturaValLiquido <= 0 ? null : new NfeClasses.Informacoes.Cobranca.fat
                        {
                            nFat = FiscalDocument.FaturaNumero,
                            vOrig = FiscalDocument.FaturaValOriginal,
                            vDesc = FiscalDocument.FaturaValDesconto + FiscalDocument.DescFinanc,
                            vLiq = FiscalDocument.FaturaValLiquido
                        },
                        dup = ObterDup
                    },
                    pag = FiscalDocument.Finalidade == 3 || FiscalDocument.Finalidade == 4 || !(FiscalDocument.DetalhesPagto?.Any() == true && FiscalDocument.FaturaValLiquido == FiscalDocument.DetalhesPagto.Sum(x => x.vPagFinal)) ? new List<NfeClasses.Informacoes.Pagamento.pag>
                    {
                        new NfeClasses.Informacoes.Pagamento.pag
                        {
                            // This placeholder payment is used when Finalidade is 3 or 4, when
                            // DetalhesPagto is null or empty, or when the vPagFinal values do not
                            // add up exactly to FaturaValLiquido. For example, with
                            // FaturaValLiquido 100, details of 60 and 40 take the other branch
                            // through ObterDetPag, while 60 and 30 (sum 90) fall back to this
                            // single detPag.
                            detPag = new List<NfeClasses.Informacoes.Pagamento.detPag>
                            {
                                new NfeClasses.Informacoes.Pagamento.detPag
                                {
                                    // For NFC-e the single entry is fpOutro with the text "Outros"
                                    // and the full TotalNota as the amount. For NF-e it is
                                    // fpSemPagamento with amount 0 and no xPag.
                                    tPag  =  FiscalDocument.EhNFCe == true ? NfeClasses.Informacoes.Pagamento.FormaPagamento.fpOutro : NfeClasses.Informacoes.Pagamento.FormaPagamento.fpSemPagamento,
                                    xPag = FiscalDocument.EhNFCe == true ? "Outros" : null,
                                    vPag = FiscalDocument.EhNFCe == true ? FiscalDocument.TotalNota : 0
                                }
                            }
                        }
                    } : new List<NfeClasses.Informacoes.Pagamento.pag>
                    {
                        new NfeClasses.Informacoes.Pagamento.pag {
                           // This branch is reached only when DetalhesPagto has entries whose
                           // vPagFinal adds up to FaturaValLiquido, so the list is not null here.
                           // vTroco is the sum of Troco over all details; for example, change of 5
                           // and 0 gives 5.
                           detPag = ObterDetPag, vTroco =  FiscalDocument.DetalhesPagto?.Sum(x => x.Troco) }
                    },

                    infAdic = new NfeClasses.Informacoes.Observacoes.infAdic
                    {
                        infAdFisco = !string.IsNullOrEmpty(FiscalDocument.InfoAdicionais) ? Utils.CortaTexto(Converter.toSemCaracterEspeciaisNFe(FiscalDocument.InfoAdicionais.Trim()), 250) : null,
                        infCpl = !string.IsNullOrEmpty(FiscalDocument.InfoContribuinte) ? Utils.CortaTexto(Converter.toSemCaracterEspeciaisNFe(FiscalDocument.InfoContribuinte.Trim()), 5000) : null,
                        obsCont = ObterObsCont
                    },

                    exporta = FiscalDocument.ModFrete == 9 || string.IsNullOrEmpty(FiscalDocument.LocalEmbarque) || string.IsNullOrEmpty(FiscalDocument.UFEmbarque) ? null : new NfeClasses.Informacoes.exporta
                    {
                        UFSaidaPais = FiscalDocument.UFEmbarque,
                        xLocExporta = FiscalDocument.LocalEmbarque,
                        xLocDespacho = !string.IsNullOrEmpty(FiscalDocument.LocalDespacho) ? FiscalDocument.LocalDespacho : null
                    },
                    infRespTec = new Shared.NFe.Classes.Informacoes.InfRespTec.infRespTec
                    {
                        CNPJ = "00000000000000",
                        xContato = "FULANO DE TAL",
                        email = "contato@fornecedor.example",
                        fone = "1100000000"
                    }
                }
            };

            // Any emission type other than teNormal is treated as contingency and needs a
            // contingency time and justification. Reading dhCont.Value throws
            // InvalidOperationException when FiscalDocument.dhCont has no value, so callers must
            // set it before requesting a contingency note.
            if (nfe.infNFe.ide.tpEmis != NfeClasses.Informacoes.Identificacao.Tipos.TipoEmissao.teNormal)
            {
                nfe.infNFe.ide.dhCont = FiscalDocument.dhCont.Value;
                nfe.infNFe.ide.xJust = FiscalDocument.JustContingencia;
            }

            // Diretorio onde foi gravado o arquivo XML
            var arquivoXml = Path.Combine(DiretorioGerados, ($"{FiscalDocument.ChaveNFe}.xml"));

            // The unsigned XML is saved under DiretorioGerados with the access key as the file
            // name, for example "<key>.xml". A file of the same name is replaced.
            DFe.Utils.FuncoesXml.ClasseParaArquivoXml(nfe, arquivoXml);

            // The logged text is the XML read back from the file just written, so the log matches
            // what is on disk.
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, Utils.ObterXml(arquivoXml), true);

            // Signing failures are caught here so they can be logged and reported as a DFeRetorno
            // instead of reaching the caller.
            try
            {
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Assinando o XML da " + FiscalDocument.ModeloExtenso + ". Aguarde!");
                // The return value of Assina is discarded; the Signature read at the end of the
                // method is taken from this same nfe object.
                NFe.Utils.NFe.ExtNFe.Assina(nfe);//Assina o XML
                // The path is reused for the signed copy. It has the same file name but sits in
                // DiretorioAssinados, so the unsigned file in DiretorioGerados stays as written.
                arquivoXml = Path.Combine(DiretorioAssinados, ($"{FiscalDocument.ChaveNFe}.xml"));
                // This file is written before infNFeSupl is set, so for NFC-e the saved signed XML
                // has no QR code block.
                DFe.Utils.FuncoesXml.ClasseParaArquivoXml(nfe, arquivoXml);
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, Utils.ObterXml(arquivoXml), true);
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Assinatura Ok!");
            }
            catch (Exception ex1)
            {
                // The exception message goes both to the log and, with a "Falha na assinatura"
                // prefix, into the DFeRetorno sent through RaiseRetDFe. Returning null skips the
                // QR code, validation and digest steps, so DigestValue and DigestValueEnvio keep
                // their earlier values.
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex1.Message);
                DFeEventHub.RaiseRetDFe(this, new DFeRetorno { NF = FiscalDocument, Motivo = "Falha na assinatura: " + ex1.Message });
                return null;
            }


            // Only NFC-e carries infNFeSupl. It is added after signing and before validation, so
            // the schema check covers it too.
            if(nfe.infNFe.ide.mod == DFe.Classes.Flags.ModeloDocumento.NFCe)
            {
                // The configured text "1" selects Versao1 and "2" selects Versao2. Any other
                // value, including null or "3", selects Versao3S.
                var versaoQrCode = Util.Config.nfceConfig.vQRCode == "1" ? VersaoQrCode.Versao1 : Util.Config.nfceConfig.vQRCode == "2" ? VersaoQrCode.Versao2 : VersaoQrCode.Versao3S;
                // infNFeSupl is created empty first because both helper calls below take it as an
                // argument.
                nfe.infNFeSupl = new infNFeSupl();
                // urlChave is computed before qrCode; the QR code call also receives the CSC id
                // and token from the NFC-e configuration.
                nfe.infNFeSupl.urlChave = ExtinfNFeSupl.ObterUrlConsulta(nfe.infNFeSupl, nfe, versaoQrCode);
                nfe.infNFeSupl.qrCode = ExtinfNFeSupl.ObterUrlQrCode(nfe.infNFeSupl, nfe, versaoQrCode, Util.Config.nfceConfig.IdCSC, Util.Config.nfceConfig.CSC);
                // The QR code string is copied onto FiscalDocument so it is available from there
                // after the method returns.
                FiscalDocument.QRCode = nfe.infNFeSupl.qrCode;
            }


            // Schema errors are caught in the same way as signing errors and end the method with
            // null.
            try
            {
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Validando o XML da " + FiscalDocument.ModeloExtenso + " de acordo com os Schemas da SEFAZ. Aguarde!");
                // Valida receives the object with its signature and, for NFC-e, infNFeSupl, so
                // every element built above is checked.
                NFe.Utils.NFe.ExtNFe.Valida(nfe);//Valida o XML contra o Schema da SEFAZ
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, "Validação Ok!");
            }
            catch (Exception ex2)
            {
                // The message is logged and reported with a "Falha na validação" prefix. The
                // signed file already written to DiretorioAssinados is left in place when this
                // path returns null.
                DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, ex2.Message);
                DFeEventHub.RaiseRetDFe(this, new DFeRetorno { NF = FiscalDocument, Motivo = "Falha na validação: " + ex2.Message });
                return null;
            }
            // Each step of the signature chain is null-checked; if any part is missing,
            // DigestValue becomes an empty string rather than null.
            FiscalDocument.DigestValue = nfe.Signature?.SignedInfo?.Reference?.DigestValue ?? string.Empty;
            // The digest is also kept in DigestValueEnvio, a member shared with the rest of this
            // partial class.
            DigestValueEnvio = FiscalDocument.DigestValue;

            // The returned object is the same instance that was signed, extended with infNFeSupl
            // for NFC-e and checked above.
            return nfe;
        }
    }
}
