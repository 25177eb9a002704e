using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.Util;
using WelvaRa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelvaRa.Tests
{
    /// <summary>
    /// As configurações que o ERP faz no login, uma pasta de XMLs e um registro da SEFAZ novos por execução,
    /// e os dados de teste gravados na base.
    /// </summary>
    public static class Ambiente
    {
        /// <summary>
        /// Uses WELVARA_CERTIFICADOS if it is set. Otherwise it climbs four folders up from the
        /// output directory into obj/certificados.
        /// </summary>
        public static readonly string Certificados = Environment.GetEnvironmentVariable("WELVARA_CERTIFICADOS")
            ?? Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../obj/certificados"));
        /// <summary>
        /// Uses an AppDomain value "pasta" if one is given. Otherwise it makes a new temp folder
        /// named with a GUID, so each run starts with empty XML and SEFAZ record folders.
        /// </summary>
        public static readonly string Pasta = AppDomain.CurrentDomain.GetData("pasta") as string
            ?? Path.Combine(Path.GetTempPath(), "welvara-testes-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Starts at a random value from 1000 to 899999, so runs that share one database begin
        /// numbering at different points. NovoNumero advances it by one each call.
        /// </summary>
        private static int numero = new Random().Next(1000, 900000);

        /// <summary>
        /// Logs and Retornos are filled only by the DFeEventHub handlers added in the static
        /// constructor and emptied by Preparar. Tests read them with Single, Last or an index, so
        /// they must hold only the current test's output.
        /// </summary>
        public static readonly List<string> Logs = new();
        public static readonly List<DFeRetorno> Retornos = new();

        static Ambiente()
        {
            Environment.SetEnvironmentVariable("WELVARA_SEFAZ_DIR", Path.Combine(Pasta, "sefaz"));
            // Falls back to a local PostgreSQL database when WELVARA_CONEXAO is absent.
            Config.StringConexao = Environment.GetEnvironmentVariable("WELVARA_CONEXAO")
                ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=welvara;Uid=welvara;Pwd=welvara;";
            Config.PastaXML = Path.Combine(Pasta, "xml");
            Config.nfceConfig = new NFCeConfig { tpAmb = 2, vQRCode = "2", IdCSC = "000001", CSC = "CSC-DE-TESTE-0123456789" };
            Config.idContaCaixaPadrao = 1;
            Config.Cheque = 3;
            Config.cCredito = 2;
            Config.cDebito = 3;
            EmitentePadrao.idEmitente = 1;
            EmitentePadrao.RazaoSocial = "EMPRESA EXEMPLO LTDA";
            EmitentePadrao.NomeFantasia = "EXEMPLO";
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
            EmitentePadrao.Fone = "(11) 3333-4444";
            EmitentePadrao.Email = "fiscal@exemplo.com.br";
            EmitentePadrao.nfeConfig = new DFeConfig { tpAmb = 2 };
            EmitentePadrao.mdfeConfig = new DFeConfig { tpAmb = 2 };
            UsarCertificado("emitente.pfx");
            // ON CONFLICT DO NOTHING lets later runs against the same database skip rows that
            // already exist instead of failing.
            Banco.Executar("INSERT INTO cfop (cfop, tipo, xfinanceiro, xestoque) VALUES (5102, 'S', true, true) ON CONFLICT DO NOTHING");
            Banco.Executar("INSERT INTO cartoes (idcartao, descricao, tarifa, idconta) VALUES (1, 'CARTAO DE TESTE', 2.5, 7) ON CONFLICT DO NOTHING");
            DFeEventHub.OnLogDFe += (s, m) => Logs.Add(m);
            DFeEventHub.OnRetDFe += (s, r) => Retornos.Add(r);
            Utils.CaminhoPadrao(false);
            var schemas = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas");
            // File.Copy does not create folders, so SchemasNFe and SchemasMDFe must already exist
            // under PastaXML at this point. Overwrite is on, so a Pasta reused from an earlier run
            // does not make the copy throw.
            File.Copy(Path.Combine(schemas, "nfe_v4.00.xsd"), Path.Combine(Config.PastaXML, "SchemasNFe", "nfe_v4.00.xsd"), true);
            File.Copy(Path.Combine(schemas, "mdfe_v3.00.xsd"), Path.Combine(Config.PastaXML, "SchemasMDFe", "mdfe_v3.00.xsd"), true);
        }

        public static void Preparar()
        {
            // Sets pt-BR both for this thread and as the default for threads created later. Number
            // and date text then uses Brazilian formatting, such as a decimal comma.
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            Logs.Clear();
            Retornos.Clear();
        }

        public static void UsarCertificado(string arquivo)
        {
            // Every test certificate is opened with the password "1234". The Exportable flag
            // allows the private key to be exported from the loaded certificate.
            EmitentePadrao.Certificado = new X509Certificate2(Path.Combine(Certificados, arquivo), "1234", X509KeyStorageFlags.Exportable);
            EmitentePadrao.SenhaCertificado = "1234";
        }

        /// <summary>
        /// The increment is atomic and returns the new value, so no two calls get the same number.
        /// </summary>
        public static int NovoNumero() => Interlocked.Increment(ref numero);

        /// <summary>Chave de acesso de 44 dígitos: UF, AAMM, CNPJ, modelo, série, número, tpEmis, código e DV módulo 11.</summary>
        public static string Chave(int modelo, int serie, int numero, DateTime emissao, int tpEmis, int codigo)
        {
            // Builds the first 43 digits: UF 35, yyMM of the emission, the emitter's CNPJ digits,
            // then modelo, serie, numero, tpEmis and codigo zero-padded to 2, 3, 9, 1 and 8
            // digits. Padding never truncates, so a numero over nine digits or a codigo over eight
            // would make the key longer.
            var chave = $"35{emissao:yyMM}11222333000181{modelo:D2}{serie:D3}{numero:D9}{tpEmis}{codigo:D8}";
            int soma = 0, peso = 2;
            // Weights run 2, 3, …, 9 from the rightmost digit and then start again at 2.
            for (int i = chave.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave[i] - '0') * peso;
            // Check digit: a remainder of 0 or 1 gives 0; otherwise it is 11 minus the remainder,
            // so a remainder of 5 gives 6.
            return chave + (soma % 11 < 2 ? 0 : 11 - soma % 11);
        }

        public static int Inserir(string tabela, string colunaId, IDictionary<string, object> valores)
        {
            // Column names come from the dictionary keys, with one positional "?" per value. A
            // Dictionary enumerates Keys and Values in the same order, so each value matches its
            // column.
            var sql = $"INSERT INTO {tabela} ({string.Join(", ", valores.Keys)}) VALUES ({string.Join(", ", valores.Keys.Select(_ => "?"))})";
            // With no id column, this returns whatever Banco.Executar returns. Otherwise
            // PostgreSQL's RETURNING gives back the new row's id.
            if (colunaId == null)
                return Banco.Executar(sql, valores.Values.ToArray());
            return Convert.ToInt32(Banco.Escalar(sql + " RETURNING " + colunaId, valores.Values.ToArray()));
        }

        /// <summary>
        /// Grava um documento (NF-e "55" ou NFC-e "65") de um item de R$ 100,00 (2 x 50,00, CST 00, ICMS 18 %) pago
        /// conforme <paramref name="pagamentos"/> (tPag, valor); <paramref name="item"/> e <paramref name="documento"/> mudam colunas.
        /// </summary>
        public static DocumentosFiscais NovoDocumento(string modelo = "55", int tpEmis = 1, (int tPag, decimal valor)[] pagamentos = null,
            Action<Dictionary<string, object>> documento = null, Action<Dictionary<string, object>> item = null, bool comItem = true)
        {
            // Emission is one minute before now with the fraction of a second removed, so
            // 10:15:42.731 becomes 10:15:42.
            var emissao = DateTime.Now.AddMinutes(-1);
            emissao = emissao.AddTicks(-(emissao.Ticks % TimeSpan.TicksPerSecond));
            var numeroNF = NovoNumero();
            // For numbers below 99999999 this equals the number itself; 123456 becomes cNF
            // "00123456".
            var codigo = numeroNF % 99999999;
            var doc = new Dictionary<string, object>
            {
                ["Modelo"] = modelo, ["Serie"] = "1", ["Numero"] = numeroNF, ["cNF"] = codigo.ToString("D8"),
                ["ChaveNFe"] = Chave(int.Parse(modelo), 1, numeroNF, emissao, tpEmis, codigo), ["Lote"] = "1",
                ["Emissao"] = emissao, ["dhSaiEnt"] = emissao, ["Natureza"] = "VENDA DE MERCADORIA", ["TipoOperacao"] = 1,
                ["idDest"] = 1, ["Finalidade"] = 1, ["IndicPresenca"] = 1, ["TipoEmissao"] = tpEmis, ["tpAmb"] = 2,
                ["vProc"] = "4.00", ["verProc"] = 400, ["Cfop"] = 5102, ["Status"] = "NF", ["idPessoa"] = 1,
                ["Nome"] = "CLIENTE DE TESTE", ["CPFCNPJ"] = "529.982.247-25", ["IE"] = "", ["IndIEDest"] = 9,
                ["Logradouro"] = "AVENIDA PAULISTA", ["NumEndereco"] = "1000", ["Bairro"] = "BELA VISTA", ["CodigoIBGE"] = 3550308L,
                ["Cidade"] = "SAO PAULO", ["UF"] = "SP", ["Cep"] = "01310-100", ["codPais"] = 1058, ["Pais"] = "BRASIL",
                ["ModFrete"] = 9, ["FormaPagamento"] = 0, ["FaturaValLiquido"] = 100m, ["InfoAdicionais"] = "", ["InfoContribuinte"] = "",
                ["TemAtendimentoFaturado"] = false, ["AtendimentosDoTipoBonificacao"] = false, ["NaoMovEstoque"] = false,
                ["IdCentroDeCusto"] = 1, ["IdContaCaixa"] = 1
            };
            // Emission type 9 (offline contingency) also needs the contingency time and a
            // justification.
            if (tpEmis == 9) { doc["dhCont"] = emissao; doc["JustContingencia"] = "SEM COMUNICACAO COM A SEFAZ AUTORIZADORA"; }
            // Runs after the defaults are filled, so the caller can overwrite or add columns
            // before the insert; the item callback works the same way.
            documento?.Invoke(doc);
            var id = Inserir("documentosfiscais", "iddfiscal", doc);
            if (comItem)
            {
                var itm = new Dictionary<string, object>
                {
                    ["idDFiscal"] = id, ["idItem"] = numeroNF, ["idCodBarras"] = 1, ["cProd"] = "P" + numeroNF, ["Descricao"] = "PRODUTO DE TESTE",
                    ["Tipo"] = 0, ["NCM"] = 84713012, ["CEST"] = 0, ["ExTIPI"] = "", ["CFOP"] = 5102, ["EAN_XmlComercial"] = "SEM GTIN",
                    ["UnidComercial"] = "UN", ["QtdeComercial"] = 2m, ["VUnitComercial"] = 50m, ["ValorTotal"] = 100m,
                    ["EAN_XmlTributavel"] = "SEM GTIN", ["UnidTributavel"] = "UN", ["QtdeTributavel"] = 2m, ["VUnitTributavel"] = 50m,
                    ["CompoeTotalNF"] = true, ["PedidoCompra"] = "", ["NumItemPedidoCompra"] = "", ["xEstoque"] = true,
                    ["idTabelaA"] = "0", ["idTabelaB"] = "00", ["MOD_BC_ICMS"] = 3, ["BC_ICMS"] = 100m, ["ALIQT_ICMS"] = 18m, ["ICMS"] = 18m,
                    ["SITTRIBIPI"] = "53", ["CodEnquadIPI"] = "999", ["CodSeloControleIPI"] = "", ["CNPJProdutor"] = "",
                    ["SITTRIBPIS"] = 7, ["SITTRIBCOFINS"] = 7
                };
                item?.Invoke(itm);
                Inserir("documentosfiscaisitens", "iddfiscalitem", itm);
                // Each new item gets its own stock row of 10 units under bar code 1, which Estoque
                // reads.
                Banco.Executar("INSERT INTO estoque (iditem, idcodbarras, quantidade) VALUES (?, 1, 10)", numeroNF);
            }
            // With no payments given, the document gets one payment of tPag 1 for 100,00, matching
            // the item total.
            foreach (var (tPag, valor) in pagamentos ?? [(1, 100m)])
                Inserir("detalhespagto", "iddetalhepagto", new Dictionary<string, object>
                {
                    ["idDFiscal"] = id, ["tPag"] = tPag, ["vPag"] = valor, ["Troco"] = 0m, ["Vencimento"] = emissao.Date.AddDays(30),
                    ["qtdParcelas"] = 1, ["idCartao"] = 1, ["idGFinanceiro"] = 1, ["idCCP"] = 1,
                    ["CNPJ_Opc"] = "11.222.333/0001-81", ["tBand_Opc"] = 1, ["cAut_Opc"] = "123456", ["ckNumero"] = "000123"
                });
            // Returns the document loaded by BLLDocumentosFiscais.Exibir from the rows just
            // written, not the dictionaries.
            return new GENOMA.BLL.BLLDocumentosFiscais().Exibir(id, true);
        }

        /// <summary>
        /// Reads only the row for bar code 1, the one NovoDocumento creates.
        /// </summary>
        public static decimal Estoque(int idItem) => Convert.ToDecimal(Banco.Escalar("SELECT quantidade FROM estoque WHERE iditem = ? AND idcodbarras = 1", idItem));
    }
}
