// WelvaRa's example: prepares the XML folder, sets the ERP's settings, puts a document in the database with its own SQL,
// emits its NF-e and prints the log and SEFAZ's answer.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.Util;
using WelvaRa;

/// <summary>
/// Runs one NF-e emission end to end. The database comes from WELVARA_CONEXAO and the certificate
/// file emitente.pfx from the folder in WELVARA_CERTIFICADOS.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Inserts CFOP 5102 as an outgoing ('S') operation that moves both finance and stock. ON
    /// CONFLICT DO NOTHING lets the program run again once the row exists.
    /// </summary>
    private const string SqlCfop = "INSERT INTO cfop (cfop, tipo, xfinanceiro, xestoque) VALUES (5102, 'S', true, true) ON CONFLICT DO NOTHING";

    /// <summary>
    /// One statement with three data-modifying CTEs. The document row is inserted first, and its
    /// generated iddfiscal feeds the item and payment rows and is returned as the scalar. The
    /// amounts agree: 3 units at 50 give 150 for the item, faturavalliquido and vpag, and ICMS at
    /// 18% on 150 is 27.
    /// </summary>
    private const string SqlDocumento = @"
WITH doc AS (
    INSERT INTO documentosfiscais (modelo, serie, numero, cnf, chavenfe, lote, emissao, dhsaient, natureza, tipooperacao, iddest,
        finalidade, indicpresenca, tipoemissao, tpamb, vproc, verproc, cfop, status, idpessoa, nome, cpfcnpj, ie, indiedest,
        logradouro, numendereco, bairro, codigoibge, cidade, uf, cep, codpais, pais, modfrete, formapagamento, faturavalliquido,
        infoadicionais, infocontribuinte, tematendimentofaturado, idcentrodecusto, idcontacaixa)
    VALUES ('55', '1', ?, ?, ?, '1', ?, ?, 'VENDA DE MERCADORIA', 1, 1, 1, 1, 1, 2, '4.00', 400, 5102, 'NF', 1, 'CLIENTE DO EXEMPLO',
        '529.982.247-25', '', 9, 'AVENIDA PAULISTA', '1000', 'BELA VISTA', 3550308, 'SAO PAULO', 'SP', '01310-100', 1058, 'BRASIL',
        9, 0, 150, '', '', false, 1, 1)
    RETURNING iddfiscal),
item AS (
    INSERT INTO documentosfiscaisitens (iddfiscal, iditem, idcodbarras, cprod, descricao, tipo, ncm, cest, extipi, cfop,
        ean_xmlcomercial, unidcomercial, qtdecomercial, vunitcomercial, valortotal, ean_xmltributavel, unidtributavel,
        qtdetributavel, vunittributavel, compoetotalnf, pedidocompra, numitempedidocompra, xestoque, idtabelaa, idtabelab,
        mod_bc_icms, bc_icms, aliqt_icms, icms, sittribipi, codenquadipi, codselocontroleipi, cnpjprodutor, sittribpis, sittribcofins)
    SELECT iddfiscal, 1, 1, 'CAD-01', 'CADERNO UNIVERSITARIO', 0, 48202000, 0, '', 5102, 'SEM GTIN', 'UN', 3, 50, 150, 'SEM GTIN', 'UN',
        3, 50, true, '', '', true, '0', '00', 3, 150, 18, 27, '53', '999', '', '', 7, 7 FROM doc),
pagto AS (
    INSERT INTO detalhespagto (iddfiscal, tpag, vpag, troco, vencimento, qtdparcelas)
    SELECT iddfiscal, 1, 150, 0, now(), 1 FROM doc)
SELECT iddfiscal FROM doc;";

    private static void Main()
    {
        // Sets pt-BR for the current thread and as the default for other threads, so
        // culture-dependent formatting follows Brazilian conventions.
        CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        Config.StringConexao = Environment.GetEnvironmentVariable("WELVARA_CONEXAO");
        Config.PastaXML = Path.Combine(Path.GetTempPath(), "welvara-exemplo");
        EmitentePadrao.RazaoSocial = "EMPRESA EXEMPLO LTDA";
        EmitentePadrao.CNPJ = "11.222.333/0001-81";
        EmitentePadrao.IE = "111.111.111.111";
        EmitentePadrao.RegimeTributario = 3;
        EmitentePadrao.Logradouro = "RUA DAS FLORES";
        EmitentePadrao.Numero = "100";
        EmitentePadrao.Bairro = "CENTRO";
        EmitentePadrao.CodCidade = new CodigoCidade { CodigoIBGE = 3550308 };
        EmitentePadrao.Cidade = "SAO PAULO";
        EmitentePadrao.codEstado = 35;
        EmitentePadrao.CEP = "01001000";
        // tpAmb 2 is the NF-e homologation environment, the same tpamb that SqlDocumento writes.
        EmitentePadrao.nfeConfig = new DFeConfig { tpAmb = 2 };
        EmitentePadrao.SenhaCertificado = "1234";
        // Exportable lets Extensoes.ObterCertificado export the key again as PFX with this
        // password. That method returns null when the export fails.
        EmitentePadrao.Certificado = new X509Certificate2(Path.Combine(Environment.GetEnvironmentVariable("WELVARA_CERTIFICADOS"), "emitente.pfx"),
            EmitentePadrao.SenhaCertificado, X509KeyStorageFlags.Exportable);

        Utils.CaminhoPadrao(false);
        // Overwrites any earlier copy. File.Copy does not create folders, so SchemasNFe must
        // already exist under the principal directory.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas", "nfe_v4.00.xsd"),
            Path.Combine(Config.GetDFeFileDirectories.Principal, "SchemasNFe", "nfe_v4.00.xsd"), true);

        // The handlers are attached before EmitirNF so that its log lines and SEFAZ's answer reach
        // the console.
        DFeEventHub.OnLogDFe += (s, mensagem) => Console.WriteLine(mensagem);
        DFeEventHub.OnRetDFe += (s, retorno) => Console.WriteLine($"SEFAZ: {retorno} | Protocolo: {retorno.Protocolo}");

        // Drops the sub-second ticks, so the stored emission time has whole seconds.
        var emissao = DateTime.Now.AddTicks(-(DateTime.Now.Ticks % TimeSpan.TicksPerSecond));
        // Unix seconds kept below 10^9 so the number fits nine digits. For example, 1712345678
        // gives 712345678.
        var numero = (int)(DateTimeOffset.Now.ToUnixTimeSeconds() % 1000000000);
        // cNF is the last eight digits of the number: 712345678 gives 12345678.
        var codigo = numero % 100000000;
        // These are 43 of the 44 key digits: UF 35, AAMM, the emitter's CNPJ digits, model 55,
        // series 001, the number, emission type 1 and cNF.
        var chave = $"35{emissao:yyMM}1122233300018155001{numero:D9}1{codigo:D8}";
        // Module-11 weights run 2 to 9 from the rightmost digit and then restart, the same rule as
        // Verificar.DigitoMod11.
        int soma = 0, peso = 2;
        for (int i = chave.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
            soma += (chave[i] - '0') * peso;
        // A remainder of 0 or 1 gives 0; otherwise the digit is 11 minus the remainder. A sum of
        // 105 leaves 6, so the digit is 5.
        chave += soma % 11 < 2 ? 0 : 11 - soma % 11;

        // BLLDocumentosFiscais.Exibir fills Cfop from this table and leaves it null when the row
        // is missing.
        Banco.Executar(SqlCfop);
        // The arguments bind by position to the five ? in SqlDocumento. The emission time fills
        // both emission and exit date.
        var id = Convert.ToInt32(Banco.Escalar(SqlDocumento, numero, codigo.ToString("D8"), chave, emissao, emissao));
        new BriviliaNFeNFCe(new DocumentosFiscais { idDFiscal = id }).EmitirNF();
    }
}
