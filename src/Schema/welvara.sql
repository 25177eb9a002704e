-- WelvaRa: tabelas e colunas que GENOMA.BLL lê e grava (PostgreSQL 15).
-- As colunas têm o nome das propriedades dos modelos (o PostgreSQL as guarda em minúsculas).

CREATE TABLE documentosfiscais (
    idDFiscal serial PRIMARY KEY,
    Modelo text, Serie text, Numero integer, cNF text, ChaveNFe text, Lote text,
    Emissao timestamp, dhSaiEnt timestamp, Natureza text, TipoOperacao integer, idDest integer,
    Finalidade integer, IndicPresenca integer, TipoEmissao integer, dhCont timestamp, JustContingencia text,
    tpAmb integer, vProc text, verProc integer,
    Cfop integer,                      -- cfop.CFOP
    Status text, MensagemSEFAZ text, ProtAutorizacao text, DataAutorizacao timestamp, verAplic text,
    ProtCancelamento text, DataCancelamento timestamp, JustCancelamento text,
    QRCode text, DigestValue text, ArquivoXML text,
    idPessoa integer, Nome text, CPFCNPJ text, IE text, IndIEDest integer, IESubstituto text,
    IM text, codSuframa text, Logradouro text, NumEndereco text, Complemento text, Bairro text,
    CodigoIBGE bigint, Cidade text, UF text, Cep text, codPais integer, Pais text, Telefone text, Email text,
    ISSDataPrestacao timestamp, ISSRegimeEspecial integer,
    ValorRetidoPIS numeric, ValorRetidoCOFINS numeric, ValorRetidoCSLL numeric,
    BaseCalculoIRRF numeric, ValorRetidoIRRF numeric, BCRetencaoPrevSocial numeric, RetencaoPrevSocial numeric,
    ModFrete integer, TranspNome text, TranspCPFCNPJ text, TranspIE text, TranspLogradouro text,
    TranspCidade text, TranspUF text, TranspValorServico numeric, TranspBaseCalculo numeric,
    TranspAliquota numeric, TranspICMSRetido numeric, TranspCFOP integer, TranspCodCidade integer,
    TranspVeiculoPlaca text, TranspVeiculoUF text, TranspVeiculoRNTC text, Quantidade numeric, Especie text,
    Marca text, Numeracao text, PesoLiquido numeric, PesoBruto numeric,
    FormaPagamento integer, FaturaNumero text, FaturaValOriginal numeric, FaturaValDesconto numeric,
    DescFinanc numeric, FaturaValLiquido numeric,
    InfoAdicionais text, InfoContribuinte text, UFEmbarque text, LocalEmbarque text, LocalDespacho text,
    TemAtendimentoFaturado boolean, AtendimentosDoTipoBonificacao boolean, NaoMovEstoque boolean,
    IdCentroDeCusto integer, IdContaCaixa integer, idCaixa integer
);

CREATE TABLE documentosfiscaisitens (
    idDFiscalItem serial PRIMARY KEY,
    idDFiscal integer NOT NULL,
    idItem integer, idCodBarras integer, cProd text, Descricao text, Tipo integer, NCM integer, CEST integer,
    ExTIPI text, CFOP integer, EAN_XmlComercial text, UnidComercial text, QtdeComercial numeric,
    VUnitComercial numeric, ValorTotal numeric, EAN_XmlTributavel text, UnidTributavel text,
    QtdeTributavel numeric, VUnitTributavel numeric, Frete numeric, Seguro numeric, DescontoTotal numeric,
    Outros numeric, CompoeTotalNF boolean, PedidoCompra text, NumItemPedidoCompra text, vTotTrib numeric,
    InfoAdicional text, xEstoque boolean,
    cProdANP integer, CODIF text, qTemp numeric, DescANP text, pGLP numeric, pGNn numeric, pGNi numeric,
    vPart numeric, UFCons text, indImport boolean, cUFOrig integer,
    BCISS numeric, ALIQT_ISS numeric, ValorISS numeric, CodCidadeISS integer, ListaServico integer,
    ISSValDeducoes numeric, ISSOutrasRetencoes numeric, ISSDescIncondic numeric, ISSDescCondic numeric,
    ISSValRetencao numeric, ISSExigibilidade integer, ISSCodCidadeIncid integer, ISSNumProcesso text,
    ISSIncFiscal boolean,
    idTabelaA text, idTabelaB text, COM_PART_ICMS_INTER_UF boolean, ICMSST_DEVID_UF boolean,
    MOD_BC_ICMS integer, BC_ICMS numeric, ALIQT_ICMS numeric, ICMS numeric, P_RED_BC_ICMS numeric,
    vBCFCP numeric, pFCP numeric, vFCP numeric, ICMSDeson numeric, MOTIVO_DESON_ICMS integer,
    MOD_BC_ICMS_ST integer, BC_ICMS_ST numeric, ALIQT_ICMS_ST numeric, ICMS_ST numeric, P_RED_BC_ICMS_ST numeric,
    P_MARG_VAL_ADIC_ICMS_ST numeric, vBCFCPST numeric, pFCPST numeric, vFCPST numeric, vICMSSubstituto numeric,
    DifICMS numeric, DifPercentual numeric, ICMSOp numeric, vBCFCPSTRet numeric, pFCPSTRet numeric,
    vFCPSTRet numeric, pST numeric, ICMS_ST_RETIDO_ANTERIORMENTE numeric, BC_ICMS_ST_RETIDO_ANTERIORMENTE numeric,
    pICMSEfet numeric, vICMSEfet numeric, vBCEfet numeric, pRedBCEfet numeric, ALIQT_APLIC_CALC_CREDITO numeric,
    CREDITO_ICMS_APROVEITADO numeric, BC_ICMS_ST_UF_DESTINO numeric, ICMS_ST_UF_DESTINO numeric,
    UF_ICMS_ST_DEVID_OPER text, P_BC_OPE_PRO numeric,
    qBCMono text, adRemICMS text, vICMSMono text, qBCMonoReten text, adRemICMSReten text, vICMSMonoReten text,
    pRedAdRem text, motRedAdRem integer, qBCMonoDif text, adRemICMSDif text, vICMSMonoOp text, pDif text,
    vICMSMonoDif text, qBCMonoRet text, adRemICMSRet text, vICMSMonoRet text,
    vBCUFDest numeric, vBCFCPUFDest numeric, pFCPUFDest numeric, pICMSUFDest numeric, pICMSInter numeric,
    pICMSInterPart numeric, vFCPUFDest numeric, vICMSUFDest numeric, vICMSUFRemet numeric,
    SITTRIBIPI text, CodEnquadIPI text, CNPJProdutor text, CodSeloControleIPI text, QtdSeloControleIPI integer,
    BCIPI numeric, AliquotaIPI numeric, QuantUnidIPI numeric, ValUnidIPI numeric, IPI numeric,
    pDevol numeric, vIPIDevol numeric,
    BC_II numeric, DespAduaneiras_II numeric, Valor_II numeric, ValorIOF_II numeric,
    SITTRIBPIS smallint, TipoCalculoPIS text, BCPIS numeric, PISAliquota_P numeric, PISQtdVendida numeric,
    PISAliquota_V numeric, PIS numeric, BCPISST numeric, PISSTAliquota_P numeric, PISSTQtdVendida numeric,
    PISSTAliquota_V numeric, PISST numeric,
    SITTRIBCOFINS smallint, TipoCalculoCOFINS text, BCCOFINS numeric, COFINSAliquota_P numeric,
    COFINSQtdVendida numeric, COFINSAliquota_V numeric, COFINS numeric, BCCOFINSST numeric,
    COFINSSTAliquota_P numeric, COFINSSTQtdVendida numeric, COFINSSTAliquota_V numeric, COFINSST numeric
);

-- Reforma tributária (IBS/CBS) do item
CREATE TABLE documentosfiscaisitensrt (
    idDFiscalItem integer PRIMARY KEY,
    CST integer, cClassTrib integer, indDoacao boolean, vBC numeric,
    pIBSUF numeric, pIBSMun numeric, pDifIBS numeric, pRedAliqIBS numeric, pAliqEfetIBS numeric,
    vIBSUF numeric, vIBSMun numeric, vIBS numeric,
    pCBS numeric, pDifCBS numeric, pRedAliqCBS numeric, pAliqEfetCBS numeric, vCBS numeric
);

CREATE TABLE cfop (
    CFOP integer PRIMARY KEY,
    Tipo char(1),                      -- E entrada; S saída
    xFinanceiro boolean, xEstoque boolean
);

CREATE TABLE dfiscalrefnf (
    idDFiscalRefNF serial PRIMARY KEY,
    idDFiscal integer NOT NULL,
    TipoDoc integer,                   -- TipoDFiscalRefNF
    ChaveNFe text, CodUF integer, AnoMes integer, Modelo integer, Serie integer, NumNF integer,
    CPFCNPJ text, IE text
);

CREATE TABLE dfiscalobs (
    idDFiscalObs serial PRIMARY KEY,
    idDFiscal integer NOT NULL,
    xCampo text, xTexto text
);

CREATE TABLE duplicatas (
    idDFiscal integer NOT NULL,
    Vencimento date, Valor numeric
);

-- CPF/CNPJ autorizados a obter o XML de um documento
CREATE TABLE nfecnpjautorizados (
    idDFiscal integer NOT NULL,
    CPFCNPJ text NOT NULL
);

-- CPF/CNPJ autorizados a obter o XML de todos os documentos
CREATE TABLE cpfcnpjautorizado (
    CPFCNPJ text PRIMARY KEY,
    Ativo boolean NOT NULL DEFAULT true
);

-- Locais de retirada (Tipo R) e de entrega (Tipo E)
CREATE TABLE localretiradaentrega (
    idDFiscal integer NOT NULL,
    Tipo char(1) NOT NULL,
    xNome text, CPFCNPJ text, IE text, xLgr text, nro text, xCpl text, xBairro text, CEP text, fone text, email text,
    CodigoIBGE bigint, Descricao text,  -- cidade
    idEstado text, codEstado integer,   -- UF
    PRIMARY KEY (idDFiscal, Tipo)
);

CREATE TABLE atendimentos (
    idAtendimento serial PRIMARY KEY,
    NumeroNF integer
);

CREATE TABLE atenddocfiscal (
    idAtendimento integer NOT NULL,
    idDFiscal integer NOT NULL,
    PRIMARY KEY (idAtendimento, idDFiscal)
);

CREATE TABLE cartoes (
    idCartao serial PRIMARY KEY,
    Descricao text, Tarifa numeric, idConta integer
);

-- Formas de pagamento de um documento (idDFiscal) ou de um atendimento (idAtendimento)
CREATE TABLE detalhespagto (
    idDetalhePagto serial PRIMARY KEY,
    idDFiscal integer, idAtendimento integer,
    tPag integer, vPag numeric, Troco numeric, Vencimento timestamp, qtdParcelas integer,
    Documento text, Portador text, idGFinanceiro integer, idCCP integer,
    ckNumero text, ckidBanco integer, ckTitular text, ckCPFCNPJ text, ckAgencia text, ckNumConta text,
    idCartao integer, CNPJ_Opc text, tBand_Opc integer, cAut_Opc text
);

CREATE TABLE lancamentos (
    idLancamento serial PRIMARY KEY,
    idEmitente integer, idDFiscal integer, idAtendimento integer, idPessoa integer, idCentro integer,
    idConta integer, idCaixa integer, idGFinanceiro integer,
    DataLancamento timestamp, DataCompensado timestamp, DataOcorrencia timestamp, DataVencimento timestamp,
    Documento text, Historico text, NumControle text, Valor numeric, Obs text
);

CREATE TABLE titulos (
    idTitulo serial PRIMARY KEY,
    idEmitente integer, RP char(1), idDFiscal integer, idAtendimento integer, idPessoa integer,
    idCentro integer, idGFinanceiro integer, idContaPrevista integer,
    Documento text, Historico text, NumControle text, BoletoNumeroDocumento text,
    Emissao timestamp, Vencimento timestamp, Portador text, Valor numeric, Total numeric, Obs text,
    Saldo numeric, Parcela integer,
    Cheque boolean, CkNumero text, CkidBanco integer, CkTitular text, CkCPFCNPJ text, ckAgencia text,
    ckNumConta text, CkTroco numeric,
    Cartao boolean, idCartao integer, TarifaCartao numeric
);

-- Estoque por item e código de barras
CREATE TABLE estoque (
    idItem integer NOT NULL,
    idCodBarras integer NOT NULL,
    Quantidade numeric NOT NULL DEFAULT 0,
    PRIMARY KEY (idItem, idCodBarras)
);

-- Cartas de correção
CREATE TABLE cce (
    idDFiscal integer NOT NULL,
    Sequencia smallint NOT NULL,
    Correcao text, Protocolo text, dhRegEvento text,
    ArquivoXML text,                   -- procEventoNFe
    PRIMARY KEY (idDFiscal, Sequencia)
);

CREATE TABLE nfeinutilizacao (
    idNFeInutilizacao serial PRIMARY KEY,
    idEmitente integer, Ano integer, Modelo text, Serie text, NumInicial integer, NumFinal integer,
    Justificativa text, Protocolo text, Homolog boolean, dhRecbto text,
    retInutNFe text                    -- retorno completo da SEFAZ
);

-- XML procMDFe dos MDF-e
CREATE TABLE mdfe (
    idMDFe serial PRIMARY KEY,
    ArquivoXML text
);
