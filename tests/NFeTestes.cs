/*
 * Tests for issuing, querying, cancelling, correcting and voiding NF-e and NFC-e documents through
 * BriviliaNFeNFCe. Each test builds a document with Ambiente.NovoDocumento and runs the operation.
 * It then checks three things: the return objects collected in Ambiente.Retornos, the rows in the
 * database (read through Banco), and the XML files written under Config.PastaXML. The static
 * helpers of NFeTestes are also used by NFeRegrasTestes. Most of them follow one pattern: issue
 * with Emitida, reload with Carregar, then read single columns with Coluna or count rows with
 * Contar.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using DFe.Utils;
using GENOMA.BLL;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.Util;
using Xunit;

namespace WelvaRa.Tests
{
    public class NFeTestes
    {
        /// <summary>
        /// Every lookup in generated or returned XML is qualified with this namespace; an
        /// unqualified Element call would find nothing and return null.
        /// </summary>
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// xUnit creates a new instance for each test, so Preparar runs before every test, not once
        /// per class.
        /// </summary>
        public NFeTestes() => Ambiente.Preparar();

        /// <summary>
        /// Used as the failure message of assertions, so a failed issue shows every log line that
        /// was collected.
        /// </summary>
        internal static string Log => string.Join("\n", Ambiente.Logs);

        /// <summary>
        /// The column name is spliced into the SQL and the id is bound as a parameter. DBNull is
        /// turned into null so that Assert.Null and tuple comparisons against null work.
        /// </summary>
        internal static object Coluna(string coluna, int idDFiscal) =>
            Banco.Escalar($"SELECT {coluna} FROM documentosfiscais WHERE iddfiscal = ?", idDFiscal) is var v && v is DBNull ? null : v;

        /// <summary>
        /// Reloads the document from the database so that fields written during an operation, such
        /// as status and protocols, are visible to the test.
        /// </summary>
        internal static DocumentosFiscais Carregar(int idDFiscal) => new BLLDocumentosFiscais().Exibir(idDFiscal, true);

        /// <summary>
        /// An empty name yields the folder path itself, which the status test uses to list files.
        /// </summary>
        internal static string Arquivo(string pasta, string nome) => Path.Combine(Config.PastaXML, "Arquivos", pasta, nome);

        /// <summary>
        /// Issues the document and requires code 100 on the last return, then returns a fresh copy
        /// from the database rather than the object that was passed in.
        /// </summary>
        internal static DocumentosFiscais Emitida(DocumentosFiscais doc)
        {
            new BriviliaNFeNFCe(doc).EmitirNF();
            Assert.True(Ambiente.Retornos.Last()?.Codigo == 100, Log);
            return Carregar(doc.idDFiscal);
        }

        internal static void Cancelar(DocumentosFiscais nf, string protocolo = null)
        {
            // Sets a justification before cancelling. A protocol argument replaces the stored
            // authorization protocol, which lets a test cancel with a wrong one; null keeps the
            // stored protocol.
            nf.JustCancelamento = "DESISTENCIA DO COMPRADOR APOS A EMISSAO";
            nf.ProtAutorizacao = protocolo ?? nf.ProtAutorizacao;
            new BriviliaNFeNFCe(nf).Cancelar();
        }

        internal static int Contar(string tabela, int idDFiscal) =>
            Convert.ToInt32(Banco.Escalar($"SELECT COUNT(*) FROM {tabela} WHERE iddfiscal = ?", idDFiscal));

        [Fact]
        public void ConsultarStatusServicoRecebe107()
        {
            // Takes a snapshot of the existing -sta-ret.xml files, so that the file written by
            // this call is the only new one and Single finds it.
            var temp = Arquivo("tempNFe", "");
            var antes = Directory.GetFiles(temp, "*-sta-ret.xml");
            new BriviliaNFeNFCe().ConsultarStatusServico();
            var retorno = XDocument.Load(Directory.GetFiles(temp, "*-sta-ret.xml").Except(antes).Single());
            Assert.Equal("107", retorno.Root.Element(Nfe + "cStat").Value);

            // Queries again with a model 65 document and expects the NFC-e path to report the
            // service status through the log.
            new BriviliaNFeNFCe(Ambiente.NovoDocumento("65")).ConsultarStatusServico();
            Assert.Contains("107 - Serviço em Operação", Ambiente.Logs);
        }

        [Fact]
        public void EmitirNFeAutorizaEGravaNaBase()
        {
            // The carrier CPF is given with its mask; the generated XML must carry it as digits
            // only in CPF, with no CNPJ element.
            var doc = Ambiente.NovoDocumento(documento: d => { d["TranspNome"] = "TRANSPORTADOR AUTONOMO"; d["TranspCPFCNPJ"] = "529.982.247-25"; });
            new BriviliaNFeNFCe(doc).EmitirNF();

            var ret = Ambiente.Retornos.Last();
            Assert.True(ret.Codigo == 100, Log);
            Assert.Equal("AU", Coluna("status", doc.idDFiscal));
            // The authorization protocol must be exactly 15 digits and must match the column
            // stored in the database.
            Assert.Matches("^[0-9]{15}$", ret.Protocolo);
            Assert.Equal(ret.Protocolo, Coluna("protautorizacao", doc.idDFiscal));
            Assert.Contains($"<nProt>{ret.Protocolo}</nProt>", (string)Coluna("arquivoxml", doc.idDFiscal));
            var transporta = XDocument.Load(Arquivo("Gerados", doc.ChaveNFe + ".xml")).Descendants(Nfe + "transporta").Single();
            Assert.Equal(("52998224725", null), (transporta.Element(Nfe + "CPF")?.Value, transporta.Element(Nfe + "CNPJ")?.Value));

            var assinado = File.ReadAllText(Arquivo("Assinados", doc.ChaveNFe + ".xml"));
            // The DigestValue in the signed file must equal the stored digest.
            Assert.Contains($"<DigestValue>{Coluna("digestvalue", doc.idDFiscal)}</DigestValue>", assinado);
            Assert.True(AssinaturaDigital.Verificar(assinado));
            // Changing one character in natOp must make verification fail, which shows that the
            // signature covers that content.
            Assert.False(AssinaturaDigital.Verificar(assinado.Replace("<natOp>VENDA", "<natOp>VENDO")));
        }

        /// <summary>
        /// The QR code payload is the text after "?p=", and its last '|' separates the hash. The
        /// hash is the SHA-1 of everything before that pipe with the CSC appended, written in
        /// lowercase hex and compared ignoring case. For example, for "K|2|2|1|h" the hash covers
        /// "K|2|2|1" plus the CSC.
        /// </summary>
        private static void ConferirQRCode(string qrCode, string prefixo)
        {
            var p = qrCode.Substring(qrCode.IndexOf("?p=") + 3);
            var i = p.LastIndexOf('|');
            Assert.StartsWith(prefixo, p);
            using var sha1 = SHA1.Create();
            var hash = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(p.Substring(0, i) + Config.nfceConfig.CSC)).Select(b => b.ToString("x2")));
            Assert.Equal(hash, p.Substring(i + 1), ignoreCase: true);
        }

        [Fact]
        public void EmitirNFCeComQRCode()
        {
            var doc = Emitida(Ambiente.NovoDocumento("65"));
            Assert.Equal("AU", doc.Status);
            // In online issuing the payload starts with key, two version fields and the CSC id.
            // int.Parse drops leading zeros, so "000001" appears as 1.
            ConferirQRCode((string)Coluna("qrcode", doc.idDFiscal), $"{doc.ChaveNFe}|2|2|{int.Parse(Config.nfceConfig.IdCSC)}|");
        }

        [Fact]
        public void NFCeEmContingenciaOffLineEDepoisEnviada()
        {
            // tpEmis 9 is NFC-e offline contingency: the note is authorized locally first and sent
            // to the authority later.
            var doc = Ambiente.NovoDocumento("65", tpEmis: 9);
            new BriviliaNFeNFCe(doc).EmitirNF();
            var ret = Ambiente.Retornos.Last();
            Assert.True(ret.Codigo == 100, Log);
            Assert.EndsWith("EM CONTINGÊNCIA", ret.Motivo);
            Assert.Equal("AU", Coluna("status", doc.idDFiscal));
            // While the note is only in contingency there is no protocol, and the infProt in the
            // stored XML carries the contingency reason.
            Assert.Null(Coluna("protautorizacao", doc.idDFiscal));
            Assert.EndsWith("EM CONTINGÊNCIA", InfProt(doc.idDFiscal).Element(Nfe + "xMotivo").Value);
            // The item starts with stock 10 and the document takes 2. After issuing there must be
            // one financial entry and stock 8. The test checks this again after the resend, so
            // that the resend does not record anything twice.
            void RegistradosUmaVez() => Assert.Equal((1, 8m), (Contar("lancamentos", doc.idDFiscal), Ambiente.Estoque(doc.Itens[0].idItem)));
            RegistradosUmaVez();
            // The digest is hex-encoded from the UTF-8 bytes of its stored text, not from decoded
            // Base64. For example, the text "Ab" becomes "4162".
            var digest = string.Concat(Encoding.UTF8.GetBytes((string)Coluna("digestvalue", doc.idDFiscal)).Select(b => b.ToString("x2")));
            // The offline payload adds the day of issue, the total 100.00 and that digest hex in
            // place of the CSC id.
            ConferirQRCode((string)Coluna("qrcode", doc.idDFiscal), $"{doc.ChaveNFe}|2|2|{doc.Emissao:dd}|100.00|{digest}|");
            // Before the resend, the query returns 217, since the note was only authorized
            // locally.
            Assert.Equal(217, new BriviliaNFeNFCe(Carregar(doc.idDFiscal)).Consultar().Codigo);

            // Resending the stored contingency note must get the normal authorization. The
            // protocol and date from a later query must then be in the columns and in infProt.
            new BriviliaNFeNFCe(Carregar(doc.idDFiscal)).EmitirNF(reenviarContingenciaOffLineNFCe: true);
            Assert.Equal("Autorizado o uso da NF-e", Ambiente.Retornos.Last().Motivo);
            var consulta = new BriviliaNFeNFCe(Carregar(doc.idDFiscal)).Consultar();
            Assert.Equal((100, doc.ChaveNFe), (consulta.Codigo, consulta.Chave));
            Assert.Equal((consulta.Protocolo, consulta.Data), (Coluna("protautorizacao", doc.idDFiscal), (DateTime?)Coluna("dataautorizacao", doc.idDFiscal)));
            Assert.Equal(consulta.Protocolo, InfProt(doc.idDFiscal).Element(Nfe + "nProt").Value);
            RegistradosUmaVez();
        }

        /// <summary>
        /// Reads infProt from the protNFe child of the root of the XML stored in arquivoxml.
        /// </summary>
        private static XElement InfProt(int idDFiscal) =>
            XDocument.Parse((string)Coluna("arquivoxml", idDFiscal)).Root.Element(Nfe + "protNFe").Element(Nfe + "infProt");

        /// <summary>
        /// Runs inside the second AppDomain. Static state is separate in each domain, so it has to
        /// call Preparar itself and receive the id through domain data. The return code is passed
        /// back the same way, through SetData.
        /// </summary>
        private static void ConsultarNoOutroDominio()
        {
            var dominio = AppDomain.CurrentDomain;
            Ambiente.Preparar();
            new BriviliaNFeNFCe(Carregar((int)dominio.GetData("id"))).Consultar();
            dominio.SetData("codigo", Ambiente.Retornos.Last().Codigo);
        }

        [Fact]
        public void CancelarNFe()
        {
            var doc = Emitida(Ambiente.NovoDocumento());
            var idItem = doc.Itens[0].idItem;
            // Issuing moves the stock from 10 to 8 and creates one financial entry.
            Assert.Equal(8m, Ambiente.Estoque(idItem));
            Assert.Equal(1, Contar("lancamentos", doc.idDFiscal));

            Cancelar(doc);
            var ret = Ambiente.Retornos.Last();
            // Code 101 means the cancellation was accepted. The cancellation protocol differs from
            // the authorization protocol.
            Assert.True(ret.Codigo == 101, Log);
            Assert.Equal("CA", Coluna("status", doc.idDFiscal));
            Assert.Equal(ret.Protocolo, Coluna("protcancelamento", doc.idDFiscal));
            Assert.NotEqual(doc.ProtAutorizacao, ret.Protocolo);
            // The cancellation must delete both the financial entries and the receivables, and
            // return the stock to 10.
            Assert.Equal(0, Contar("lancamentos", doc.idDFiscal) + Contar("titulos", doc.idDFiscal));
            Assert.Equal(10m, Ambiente.Estoque(idItem));

            var resposta = Arquivo("tempNFe", doc.ChaveNFe + "-sit-ret.xml");
            // Deletes the query response file, so that the file read afterwards can only be the
            // one written by the query in the other domain.
            File.Delete(resposta);
            // The query runs in a new domain with fresh statics, so its 101 cannot come from state
            // held in this domain's static fields.
            var outro = AppDomain.CreateDomain("outro", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                outro.SetData("pasta", Ambiente.Pasta);
                outro.SetData("id", doc.idDFiscal);
                outro.DoCallBack(ConsultarNoOutroDominio);
                Assert.Equal(101, outro.GetData("codigo"));
            }
            finally
            {
                // Unloading in finally keeps a failed assertion from leaving the extra domain
                // loaded.
                AppDomain.Unload(outro);
            }
            var evento = XDocument.Load(resposta).Descendants(Nfe + "retEvento").Single().Element(Nfe + "infEvento");
            // 110111 is the cancellation event type; its nProt must equal the cancellation
            // protocol.
            Assert.Equal("110111", evento.Element(Nfe + "tpEvento").Value);
            Assert.Equal(ret.Protocolo, evento.Element(Nfe + "nProt").Value);
        }

        [Fact]
        public void CartaDeCorrecaoNumeradaPorNota()
        {
            var doc = Emitida(Ambiente.NovoDocumento());
            var nfe = new BriviliaNFeNFCe(doc);
            nfe.EmitirCartaCorrecao("ENDERECO DO DESTINATARIO: AVENIDA PAULISTA, 1001");
            nfe.EmitirCartaCorrecao("VOLUMES TRANSPORTADOS: 2 CAIXAS DE PAPELAO");
            // Code 135 on the last return means the second correction event was registered.
            Assert.True(Ambiente.Retornos.Last().Codigo == 135, Log);

            var cartas = Banco.Listar("SELECT sequencia, protocolo, arquivoxml, correcao FROM cce WHERE iddfiscal = ? ORDER BY sequencia",
                r => (seq: Convert.ToInt32(r[0]), prot: r[1] as string, xml: r[2] as string, correcao: r[3] as string), doc.idDFiscal);
            // Sequences start at 1 for each note and increase with each letter, and each letter
            // gets its own protocol.
            Assert.Equal(new[] { 1, 2 }, cartas.Select(c => c.seq));
            Assert.NotEqual(cartas[0].prot, cartas[1].prot);
            foreach (var c in cartas)
            {
                // Each stored event XML must echo its own sequence, protocol and correction text.
                Assert.Contains($"<nSeqEvento>{c.seq}</nSeqEvento>", c.xml);
                Assert.Contains($"<nProt>{c.prot}</nProt>", c.xml);
                Assert.Contains($"<xCorrecao>{c.correcao}</xCorrecao>", c.xml);
            }
        }

        [Fact]
        public void ConsultarNotaEnviada()
        {
            var doc = Emitida(Ambiente.NovoDocumento());
            new BriviliaNFeNFCe(doc).Consultar();
            var ret = Ambiente.Retornos.Last();
            Assert.Equal(100, ret.Codigo);
            // Querying an already authorized note only reports its status.
            Assert.True(ret.ApenasConsultaStatus);
            Assert.Equal(doc.ProtAutorizacao, ret.Protocolo);
            // Parses the stored XML again on each call, so that it reflects whatever the later
            // query writes.
            XElement Nota() => XDocument.Parse((string)Coluna("arquivoxml", doc.idDFiscal)).Root.Element(Nfe + "NFe");
            var assinada = Nota();

            // Simulates a note that was sent but whose result was never recorded: the status goes
            // back to NF and the protocol is cleared.
            Banco.Executar("UPDATE documentosfiscais SET status = 'NF', protautorizacao = NULL WHERE iddfiscal = ?", doc.idDFiscal);
            new BriviliaNFeNFCe(Carregar(doc.idDFiscal)).ConsultarStatusEnviada();
            Assert.Equal("AU", Ambiente.Retornos.Last().Status);
            Assert.Equal("AU", Coluna("status", doc.idDFiscal));
            Assert.Equal(doc.ProtAutorizacao, Coluna("protautorizacao", doc.idDFiscal));
            XNamespace ds = "http://www.w3.org/2000/09/xmldsig#";
            // After recovery, the Id and SignatureValue must be unchanged, which shows the stored
            // signed NFe was kept and not signed again.
            Assert.Equal((string)assinada.Element(Nfe + "infNFe").Attribute("Id"), (string)Nota().Element(Nfe + "infNFe").Attribute("Id"));
            Assert.Equal(assinada.Descendants(ds + "SignatureValue").Single().Value, Nota().Descendants(ds + "SignatureValue").Single().Value);
            Assert.Equal(doc.ProtAutorizacao, InfProt(doc.idDFiscal).Element(Nfe + "nProt").Value);
        }

        /// <summary>
        /// Builds a model 55, series 1 range with a fixed justification.
        /// </summary>
        private static DFeInutilizacao Faixa(int inicial, int final) =>
            new() { Modelo = 55, Serie = 1, NumeroInicial = inicial, NumeroFinal = final, Justificativa = "NUMERACAO PULADA POR FALHA NO SISTEMA" };

        [Fact]
        public void InutilizarNumeracao()
        {
            int inicial = Ambiente.NovoNumero(), final = Ambiente.NovoNumero();
            var ret = new BriviliaNFeNFCe().InutilizarNumeracao(Faixa(inicial, final));
            // Code 102 means the voiding of the range was accepted.
            Assert.Equal(102, ret.Codigo);

            // Reads the newest voiding row. The model is stored as text, the series as "001", and
            // the year as two digits (year modulo 100).
            var faixa = Banco.Listar("SELECT protocolo, numinicial, numfinal, modelo, serie, ano FROM nfeinutilizacao ORDER BY idnfeinutilizacao DESC LIMIT 1",
                r => (r[0] as string, Convert.ToInt32(r[1]), Convert.ToInt32(r[2]), r[3] as string, r[4] as string, Convert.ToInt32(r[5]))).Single();
            Assert.Equal((ret.Protocolo, inicial, final, "55", "001", DateTime.Today.Year % 100), faixa);
        }

        [Fact]
        public void InutilizarNumeroJaUsadoRecusado241()
        {
            var doc = Emitida(Ambiente.NovoDocumento());
            var antes = Convert.ToInt32(Banco.Escalar("SELECT COUNT(*) FROM nfeinutilizacao"));
            // The range Numero-1 to Numero+1 contains a number already used. The refusal arrives
            // as an exception, and no voiding row may be added.
            var ex = Assert.ThrowsAny<Exception>(() => new BriviliaNFeNFCe().InutilizarNumeracao(Faixa(doc.Numero - 1, doc.Numero + 1)));
            Assert.StartsWith("Código: 241", ex.Message);
            Assert.Equal(antes, Convert.ToInt32(Banco.Escalar("SELECT COUNT(*) FROM nfeinutilizacao")));
        }

        [Fact]
        public void ImportarIBSCBSdoXMLAutorizado()
        {
            var doc = Ambiente.NovoDocumento();
            var idItem = Convert.ToInt32(Banco.Escalar("SELECT iddfiscalitem FROM documentosfiscaisitens WHERE iddfiscal = ?", doc.idDFiscal));
            // Attaches IBS and CBS values to the only item before issuing, so that the authorized
            // XML carries them. The row has no pAliqEfetIBS column.
            Banco.Executar("INSERT INTO documentosfiscaisitensrt (iddfiscalitem, cst, cclasstrib, vbc, pibsuf, pibsmun, pdifibs, predaliqibs, vibsuf, vibsmun, vibs, pcbs, pdifcbs, predaliqcbs, paliqefetcbs, vcbs) " +
                "VALUES (?, 200, 200032, 100, 0.1, 0.05, 50, 60, 0.04, 0.02, 0.06, 0.9, 50, 60, 0.36, 0.36)", idItem);
            doc = Emitida(doc);

            // The authorized process XML is stored under procNFe in a folder named for the year
            // and month of issue.
            var proc = Arquivo(Path.Combine("procNFe", $"{doc.Emissao:yyyyMM}"), $"{doc.ChaveNFe}-procNFe.xml");
            var rt = Assert.Single(new BriviliaNFeNFCe().ImportarIBSCBSdoXML(proc));
            Assert.Equal((1, 200, 200032), (rt.idDFiscalItem, rt.cClassTrib.CST.CST, rt.cClassTrib.cClassTrib));
            Assert.Equal(new[] { 100m, 0.1m, 0.05m, 60m, 0.04m, 0.02m, 0.06m, 0.9m, 60m, 0.36m, 0.36m },
                new[] { rt.vBC, rt.pIBSUF, rt.pIBSMun, rt.pRedAliqIBS, rt.vIBSUF, rt.vIBSMun, rt.vIBS, rt.pCBS, rt.pRedAliqCBS, rt.pAliqEfetCBS, rt.vCBS });
            // pAliqEfetIBS is derived from the other fields: 0.1 × (1 − 60/100) = 0.04.
            // pAliqEfetCBS matches the same rule: 0.9 × 0.4 = 0.36.
            Assert.Equal(0.1m * (1 - 60m / 100), rt.pAliqEfetIBS);
            Assert.Equal((50m, 50m), (rt.pDifIBS, rt.pDifCBS));
            // The three deferred amounts are half of vIBSUF 0.04, vIBSMun 0.02 and vCBS 0.36,
            // matching pDif 50.
            Assert.Equal(new[] { 0.02m, 0.01m, 0.18m }, XDocument.Load(proc).Descendants(Nfe + "det").Descendants(Nfe + "vDif").Select(v => decimal.Parse(v.Value, CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// Parameterized rule tests. Each one changes fields of the document or its item, issues the
    /// note, and checks the XML, the stock or the financial tables.
    /// </summary>
    public class NFeRegrasTestes
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";

        public NFeRegrasTestes() => Ambiente.Preparar();

        [Theory]
        [InlineData("00", false, false, "ICMS00", "CST")]
        [InlineData("20", false, false, "ICMS20", "CST")]
        [InlineData("41", false, false, "ICMS40", "CST")]
        [InlineData("60", false, false, "ICMS60", "CST")]
        [InlineData("41", false, true, "ICMSST", "CST")]
        [InlineData("90", true, false, "ICMSPart", "CST")]
        [InlineData("101", false, false, "ICMSSN101", "CSOSN")]
        [InlineData("102", false, false, "ICMSSN102", "CSOSN")]
        [InlineData("900", false, false, "ICMSSN900", "CSOSN")]
        public void GrupoDoICMSConformeCST(string cst, bool partilha, bool stDevidoUF, string grupo, string campo)
        {
            // idTabelaB holds the CST or CSOSN. Exactly one group must appear under ICMS. CST 41
            // goes to ICMSST when ST is due to the state, and 90 goes to ICMSPart when the
            // interstate share is set. Three-digit codes give ICMSSN groups with a CSOSN field.
            var doc = Ambiente.NovoDocumento(item: i => { i["idTabelaB"] = cst; i["COM_PART_ICMS_INTER_UF"] = partilha; i["ICMSST_DEVID_UF"] = stDevidoUF; });
            NFeTestes.Emitida(doc);
            var icms = XDocument.Load(NFeTestes.Arquivo("Gerados", doc.ChaveNFe + ".xml")).Descendants(Nfe + "ICMS").Single().Elements().Single();
            Assert.Equal(grupo, icms.Name.LocalName);
            Assert.Equal(cst, icms.Element(Nfe + campo).Value);
        }

        [Theory]
        [InlineData("30")]
        [InlineData("900")]
        public void ICMSSTDoItemNoGrupoComBaseDoPrecoTabelado(string cst)
        {
            var doc = Ambiente.NovoDocumento(item: i => { i["idTabelaB"] = cst; i["MOD_BC_ICMS_ST"] = 0; i["BC_ICMS_ST"] = 100m; i["ALIQT_ICMS_ST"] = 18m; i["ICMS_ST"] = 18m; i["vICMSSubstituto"] = 5m; });
            NFeTestes.Emitida(doc);
            var icms = XDocument.Load(NFeTestes.Arquivo("Gerados", doc.ChaveNFe + ".xml")).Descendants(Nfe + "ICMS").Single().Elements().Single();
            // Base 100 at 18% gives vICMSST 18. The value is parsed with the invariant culture
            // because XML decimals use a dot.
            Assert.Equal(("0", 18m), (icms.Element(Nfe + "modBCST")?.Value, decimal.Parse(icms.Element(Nfe + "vICMSST").Value, CultureInfo.InvariantCulture)));
        }

        [Theory]
        [InlineData(1, 0, "lancamentos")]
        [InlineData(2, 3, "lancamentos")]
        [InlineData(2, 1, "titulos")]
        [InlineData(3, 2, "titulos")]
        [InlineData(3, 3, "lancamentos")]
        [InlineData(4, 2, "titulos")]
        [InlineData(4, 3, "lancamentos")]
        public void FinanceiroPorFormaDePagamento(int tPag, int configuracao, string tabela)
        {
            // Cheque, cCredito and cDebito are global settings. They are saved and restored in
            // finally, so that a failed issue cannot leak the changed values into other tests.
            var (cheque, credito, debito) = (Config.Cheque, Config.cCredito, Config.cDebito);
            (Config.Cheque, Config.cCredito, Config.cDebito) = (configuracao, configuracao, configuracao);
            DocumentosFiscais doc;
            try
            {
                doc = NFeTestes.Emitida(Ambiente.NovoDocumento(pagamentos: [(tPag, 100m)]));
            }
            finally
            {
                (Config.Cheque, Config.cCredito, Config.cDebito) = (cheque, credito, debito);
            }
            // Each payment must produce rows in only one of the two tables.
            var outra = tabela == "lancamentos" ? "titulos" : "lancamentos";
            Assert.Equal(0, NFeTestes.Contar(outra, doc.idDFiscal));
            var cartao = Banco.Listar("SELECT tarifa, idconta FROM cartoes WHERE idcartao = 1", r => (tarifa: Convert.ToDecimal(r[0]), conta: Convert.ToInt32(r[1]))).Single();
            if (tabela == "lancamentos")
            {
                var l = Banco.Listar("SELECT valor, idconta FROM lancamentos WHERE iddfiscal = ?", r => (Convert.ToDecimal(r[0]), Convert.ToInt32(r[1])), doc.idDFiscal).Single();
                // tPag 1 to 4 are cash, cheque, credit card and debit card. Card payments post to
                // the account of card 1; the others post to the document's cash account.
                Assert.Equal((100m, tPag >= 3 ? cartao.conta : doc.IdContaCaixa), l);
            }
            else
            {
                var t = Banco.Listar("SELECT valor, cheque IS TRUE, cartao IS TRUE, COALESCE(tarifacartao, 0) FROM titulos WHERE iddfiscal = ?",
                    r => (Convert.ToDecimal(r[0]), r[1].ToString() is "1" or "True", r[2].ToString() is "1" or "True", Convert.ToDecimal(r[3])), doc.idDFiscal).Single();
                // The card fee is a percentage of the 100 paid. For example, a fee of 3.5 gives
                // 3.50 after rounding to two places.
                var tarifa = tPag >= 3 ? cartao.tarifa * 100m / 100 : 0m;
                Assert.Equal((100m, tPag == 2, tPag >= 3, Math.Round(tarifa, 2)), t);
            }
        }

        [Theory]
        [InlineData(1102, false, true, 2)]
        [InlineData(5102, true, true, 0)]
        [InlineData(5102, false, false, 0)]
        public void EstoqueNaEmissaoEVoltaNoCancelamento(int cfop, bool naoMovEstoque, bool xEstoque, int variacao)
        {
            // Makes sure CFOP 1102 exists as an entry with stock and financial effects. An
            // existing row is left unchanged.
            Banco.Executar("INSERT INTO cfop (cfop, tipo, xfinanceiro, xestoque) VALUES (1102, 'E', true, true) ON CONFLICT DO NOTHING");
            var doc = NFeTestes.Emitida(Ambiente.NovoDocumento(documento: d => { d["Cfop"] = cfop; d["NaoMovEstoque"] = naoMovEstoque; },
                item: i => { i["CFOP"] = cfop; i["xEstoque"] = xEstoque; }));
            var idItem = doc.Itens[0].idItem;
            // Entry CFOP 1102 adds 2 to the starting 10. Sale 5102 changes nothing when the
            // document does not move stock or the item has xEstoque off. Cancelling returns 10 in
            // every case.
            Assert.Equal(10m + variacao, Ambiente.Estoque(idItem));
            NFeTestes.Cancelar(doc);
            Assert.Equal("CA", NFeTestes.Coluna("status", doc.idDFiscal));
            Assert.Equal(10m, Ambiente.Estoque(idItem));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EmissaoDuplicada204ConfereDigest(bool mesmoConteudo)
        {
            var doc = NFeTestes.Emitida(Ambiente.NovoDocumento());
            // Resets the note to unsent. When mesmoConteudo is false, it also changes natureza, so
            // the new signature digest no longer matches.
            Banco.Executar("UPDATE documentosfiscais SET status = 'NF', protautorizacao = NULL, natureza = ? WHERE iddfiscal = ?",
                mesmoConteudo ? doc.Natureza : "REMESSA PARA CONSERTO", doc.idDFiscal);
            new BriviliaNFeNFCe(doc).EmitirNF();
            Assert.Contains(Ambiente.Logs, l => l.StartsWith("204 - "));
            // On the duplicate rejection 204, only matching content brings back status AU and the
            // original protocol.
            Assert.Equal(mesmoConteudo ? "AU" : "NF", NFeTestes.Coluna("status", doc.idDFiscal));
            Assert.Equal(mesmoConteudo ? doc.ProtAutorizacao : null, NFeTestes.Coluna("protautorizacao", doc.idDFiscal));
        }

        [Fact]
        public void CertificadoVencidoImpedeEmissao()
        {
            var doc = Ambiente.NovoDocumento();
            // Swaps in an expired certificate and restores the normal one in finally, so later
            // tests sign normally.
            Ambiente.UsarCertificado("vencido.pfx");
            try
            {
                new BriviliaNFeNFCe(doc).EmitirNF();
            }
            finally
            {
                Ambiente.UsarCertificado("emitente.pfx");
            }
            Assert.Contains(Ambiente.Logs, l => l.StartsWith("Certificado Digital vencido"));
            Assert.DoesNotContain(Ambiente.Retornos, r => r?.Codigo == 100);
            Assert.Equal("NF", NFeTestes.Coluna("status", doc.idDFiscal));
            // Nothing reached the authority, so the query returns 217 and the status stays NF.
            Assert.Equal(217, new BriviliaNFeNFCe(doc).Consultar().Codigo);
        }

        [Fact]
        public void CancelamentoComProtocoloErradoRecusado222()
        {
            var doc = NFeTestes.Emitida(Ambiente.NovoDocumento());
            // A 15-digit protocol that does not match the note is refused with 222. The note stays
            // authorized with no cancellation protocol.
            NFeTestes.Cancelar(doc, "999999999999999");
            Assert.Equal(222, Ambiente.Retornos.Last().Codigo);
            Assert.Equal("AU", NFeTestes.Coluna("status", doc.idDFiscal));
            Assert.Null(NFeTestes.Coluna("protcancelamento", doc.idDFiscal));
        }

        [Theory]
        [InlineData(false, "Itens da NFe não informados.")]
        [InlineData(true, "Há item sem CFOP informado.")]
        public void DocumentoSemItensOuItemSemCFOPRecusado(bool comItem, string mensagem)
        {
            // comItem false leaves the document without items; true adds one item with CFOP 0.
            var doc = Ambiente.NovoDocumento(comItem: comItem, item: i => i["CFOP"] = 0);
            Assert.Equal(mensagem, Assert.Throws<ApplicationException>(() => new BriviliaNFeNFCe(doc).EmitirNF()).Message);
            // The refusal happens before any XML is written and leaves the status at NF.
            Assert.False(File.Exists(NFeTestes.Arquivo("Gerados", doc.ChaveNFe + ".xml")));
            Assert.Equal("NF", NFeTestes.Coluna("status", doc.idDFiscal));
        }
    }
}
