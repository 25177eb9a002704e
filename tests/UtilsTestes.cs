/*
 * Tests helper code: folder preparation and logo copy in Utils, XML extraction and procEventoNFe
 * assembly, text and value formatting, and image stream saving and loading. It also covers
 * DFeEventHub log and error dispatch, status mapping in DFeRetorno, and the CNPJ check in
 * Verificar. Most tests change shared static settings and restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Auxiliar;
using GENOMA.Modelos;
using GENOMA.Modelos.Enums;
using GENOMA.Modelos.Util;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos;
using Xunit;

namespace WelvaRa.Tests
{
    public class UtilsTestes
    {
        /// <summary>
        /// A single pixel with distinct channels. Its exact value is checked after a PNG round
        /// trip, which is lossless.
        /// </summary>
        private static readonly Color Cor = Color.FromArgb(255, 200, 10, 30);

        public UtilsTestes() => Ambiente.Preparar();

        /// <summary>
        /// Returns a 3×2 bitmap encoded in the given format. The stream is left at its end; callers
        /// use ToArray, which ignores the position.
        /// </summary>
        private static MemoryStream Imagem(ImageFormat formato)
        {
            using var bmp = new Bitmap(3, 2);
            bmp.SetPixel(2, 1, Cor);
            var ms = new MemoryStream();
            bmp.Save(ms, formato);
            return ms;
        }

        /// <summary>Dá ao emitente um logotipo JPEG e prepara a pasta dos XMLs com ele.</summary>
        public static string UsarLogo()
        {
            var logo = Path.Combine(Ambiente.Pasta, "logo-emitente.jpg");
            File.WriteAllBytes(logo, Imagem(ImageFormat.Jpeg).ToArray());
            EmitentePadrao.LogoNFe = logo;
            // Runs the folder setup again after setting the logo, so that it copies the logo to
            // Arquivos/logo.jpg.
            Utils.CaminhoPadrao(false);
            return logo;
        }

        [Fact]
        public void CaminhoPadraoPreparaAPastaECopiaOLogo()
        {
            // Restores the folder and logo in finally, and reruns the setup so the original
            // folders are prepared again.
            var (pastaOriginal, logoOriginal) = (Config.PastaXML, EmitentePadrao.LogoNFe);
            var pasta = Path.Combine(Ambiente.Pasta, "outra-pasta");
            try
            {
                EmitentePadrao.LogoNFe = null;
                Config.PastaXML = pasta;
                Assert.True(Utils.CaminhoPadrao(false));
                Assert.Equal(pasta, Config.GetDFeFileDirectories.Principal);
                foreach (var sub in new[] { "SchemasNFe", "SchemasMDFe", "Arquivos/Gerados", "Arquivos/Assinados", "Arquivos/tempNFe", "Arquivos/tempMDFe" })
                    Assert.True(Directory.Exists(Path.Combine(pasta, sub)), sub);
                // Without a logo, no logo.jpg is created.
                Assert.False(File.Exists(Path.Combine(pasta, "Arquivos", "logo.jpg")));

                var logo = UsarLogo();
                Assert.Equal(File.ReadAllBytes(logo), File.ReadAllBytes(Path.Combine(pasta, "Arquivos", "logo.jpg")));

                Config.PastaXML = null;
                // A null folder makes the setup throw a plain Exception.
                Assert.StartsWith("É necessário selecionar um local", Assert.Throws<Exception>(() => Utils.CaminhoPadrao(false)).Message);
            }
            finally
            {
                (Config.PastaXML, EmitentePadrao.LogoNFe) = (pastaOriginal, logoOriginal);
                Utils.CaminhoPadrao(false);
            }
        }

        [Fact]
        public void AjudantesDeXmlAchamMontamELeemOsElementos()
        {
            XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";
            var xml = $"<retEnvEvento xmlns=\"{nfe}\"><evento versao=\"1.00\"><infEvento Id=\"ID1\"/></evento>"
                + "<retEvento versao=\"1.00\"><infEvento><cStat>135</cStat></infEvento></retEvento>"
                + "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"/></retEnvEvento>";

            // Signature sits in the xmldsig namespace, and the helper returns null for it.
            Assert.Null(Utils.GetElementoXML(xml, "Signature"));
            // The two extracted elements are wrapped in order in procEventoNFe with versao 1.00.
            var proc = XElement.Parse(Utils.GetProcEventoNFeXML([Utils.GetElementoXML(xml, "evento"), Utils.GetElementoXML(xml, "retEvento")]));
            Assert.Equal(nfe + "procEventoNFe", proc.Name);
            Assert.Equal("1.00", (string)proc.Attribute("versao"));
            Assert.Equal([nfe + "evento", nfe + "retEvento"], proc.Elements().Select(e => e.Name));
            Assert.Equal("135", proc.Descendants(nfe + "cStat").Single().Value);

            var arquivo = Path.Combine(Ambiente.Pasta, "procEvento.xml");
            proc.Save(arquivo, SaveOptions.DisableFormatting);
            var linha = Utils.ObterXml(arquivo);
            var identado = Utils.ObterXml(arquivo, true);
            Assert.StartsWith("<?xml", linha);
            Assert.DoesNotContain("\n", linha);
            // With the flag set, the output is indented with four spaces and Environment.NewLine.
            // Without it, the output is one line starting with the XML declaration. Both must
            // parse to the same tree.
            Assert.Contains(Environment.NewLine + "    <evento", identado);
            Assert.True(XNode.DeepEquals(proc, XElement.Parse(linha)) && XNode.DeepEquals(proc, XElement.Parse(identado)));
        }

        [Fact]
        public void AjudantesDeTextoSeguemAsRegrasDosCampos()
        {
            // CortaTexto trims first and then cuts to the length.
            Assert.Equal("AB", Utils.CortaTexto("  AB  ", 6));
            Assert.Equal("ABCDE", Utils.CortaTexto("ABCDEFGH", 5));
            Assert.Equal("Acao Unica e Pinguim, CAFE", Utils.RetiraAcentos("Ação Única é Pingüim, CAFÉ"));
            // FormataValor accepts a comma decimal, rounds to the given places, turns null into
            // zero, and returns non-numeric text unchanged.
            Assert.Equal("12.50", Utils.FormataValor("12,5", 2));
            Assert.Equal("1234.568", Utils.FormataValor("1234.5678", 3));
            Assert.Equal("0.00", Utils.FormataValor(null, 2));
            Assert.Equal("abc", Utils.FormataValor("abc", 2));
            // Under en-US, a comma is a group separator, yet "12,5" must still become 12.50.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            Assert.Equal("12.50", Utils.FormataValor("12,5", 2));
            Assert.Equal(CSTIPI.ipi50, Utils.CstIPI("50"));
            Assert.Equal(CSTIPI.ipi99, Utils.CstIPI("99"));
            // Control characters, line breaks and tabs collapse into single spaces and the result
            // is trimmed. Passing false keeps \n. A length cuts the text, and null gives an empty
            // string.
            Assert.Equal("A B C", "  A\u0001\r\nB\t\tC  ".LimparTextoXml());
            Assert.Equal("A\nB", Utils.LimparTextoXml("A\nB", 0, false));
            Assert.Equal("ABC", "ABCDEF".LimparTextoXml(3));
            Assert.Equal("", ((string)null).LimparTextoXml());
        }

        [Fact]
        public void LoadImageLeOArquivoGravadoDoMemoryStream()
        {
            var ms = Imagem(ImageFormat.Png);
            var temp = Utils.SalvarMemoryStreamEmTemp(ms, "png");
            // The copy goes into the system temp folder with the given extension and holds exactly
            // the stream's bytes.
            Assert.StartsWith(Path.GetTempPath(), temp);
            Assert.EndsWith(".png", temp);
            Assert.Equal(ms.ToArray(), File.ReadAllBytes(temp));
            File.Delete(temp);

            var destino = Path.Combine(Ambiente.Pasta, "imagem.png");
            // Filling the target with more bytes beforehand checks that saving replaces the whole
            // file rather than writing over its start.
            File.WriteAllBytes(destino, new byte[ms.Length + 100]);
            Assert.Equal(destino, Utils.SalvarMemoryStream(ms, destino));
            Assert.Equal(ms.ToArray(), File.ReadAllBytes(destino));

            using var imagem = (Bitmap)Utils.LoadImage(destino);
            // Deleting the file while the bitmap is still in use must not fail, and the bitmap
            // stays readable.
            File.Delete(destino);
            Assert.Equal((3, 2), (imagem.Width, imagem.Height));
            Assert.Equal(Cor.ToArgb(), imagem.GetPixel(2, 1).ToArgb());
        }

        [Fact]
        public void DFeEventHubDisparaOsEventosEGravaOsLogs()
        {
            // The month of issue names the log folder as yyyyMM. The number is padded to nine
            // digits and the series to three; for example, number 123 writes to 000000123_002.txt.
            var nfce = new DocumentosFiscais { Modelo = "65", Serie = "2", Numero = Ambiente.NovoNumero(), Emissao = new DateTime(2024, 3, 5) };
            DFeEventHub.RaiseLogDFe(this, nfce.DataLog, "NFC-e em teste");
            DFeEventHub.RaiseLogDFe(this, nfce.DataLog, "<nfeProc/>", true);
            // A log with no document data does not reach the listeners, so Logs holds only the
            // first two messages.
            DFeEventHub.RaiseLogDFe(this, null, "sem documento");
            Assert.Equal(["NFC-e em teste", "<nfeProc/>"], Ambiente.Logs);
            var linhas = File.ReadAllLines(Path.Combine(Config.PastaXML, "Arquivos", "LogNFCe", "202403", $"{nfce.Numero:D9}_002.txt"));
            Assert.Equal(3, linhas.Length);
            Assert.EndsWith("] NFC-e em teste", linhas[0]);
            // An entry flagged as XML writes a "] XML" header line, with the content on the next
            // line.
            Assert.EndsWith("] XML", linhas[1]);
            Assert.Equal("<nfeProc/>", linhas[2]);

            var retorno = new DFeRetorno { Codigo = 100 };
            DFeEventHub.RaiseRetDFe(this, retorno);
            Assert.Same(retorno, Assert.Single(Ambiente.Retornos));

            var erros = new List<Exception>();
            EventHandler<Exception> aoErrar = (s, e) => erros.Add(e);
            EventHandler<string> ouvinteComFalha = (s, m) => throw new InvalidOperationException("ouvinte com falha");
            // The events are static, so both handlers are removed in finally to keep them out of
            // later tests.
            DFeEventHub.OnErroDFe += aoErrar;
            DFeEventHub.OnLogDFe += ouvinteComFalha;
            try
            {
                DFeEventHub.RaiseLogDFe(this, nfce.DataLog, "log com ouvinte com falha");
            }
            finally
            {
                DFeEventHub.OnErroDFe -= aoErrar;
                DFeEventHub.OnLogDFe -= ouvinteComFalha;
            }
            // The listener's exception reaches OnErroDFe wrapped as InnerException. The log line
            // is still written, and the error message goes to the daily file under LogDFe_Erros.
            Assert.IsType<InvalidOperationException>(Assert.Single(erros).InnerException);
            Assert.Contains("] log com ouvinte com falha", File.ReadAllText(Path.Combine(Config.PastaXML, "Arquivos", "LogNFCe", "202403", $"{nfce.Numero:D9}_002.txt")));
            Assert.Contains(erros[0].Message, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogDFe_Erros", $"{DateTime.Now:yyyyMMdd}.log")));
        }

        [Fact]
        public void StatusWrapperDoDFeRetornoVoltaPeloStatus()
        {
            // Every status member must survive a round trip through its code, and each known code
            // must survive a round trip through the member.
            foreach (StatusNotasFiscais membro in Enum.GetValues(typeof(StatusNotasFiscais)))
                Assert.Equal(membro, new DFeRetorno { Status = new DFeRetorno { StatusWrapper = membro }.Status }.StatusWrapper);
            foreach (var codigo in new[] { "NF", "MF", "PR", "AU", "CA", "EN" })
            {
                var retorno = new DFeRetorno { Status = codigo };
                retorno.StatusWrapper = retorno.StatusWrapper;
                Assert.Equal(codigo, retorno.Status);
            }
            // Code 101 alone maps to Cancelada.
            Assert.Equal(StatusNotasFiscais.Cancelada, new DFeRetorno { Codigo = 101 }.StatusWrapper);
        }

        [Fact]
        public void IsCNPJRecusaDigitoVerificadorErrado()
        {
            // A change to either check digit of a valid CNPJ must be refused.
            Assert.True(Verificar.isCNPJ("11.222.333/0001-81"));
            Assert.False(Verificar.isCNPJ("11.222.333/0001-71"));
            Assert.False(Verificar.isCNPJ("11.222.333/0001-82"));
        }
    }
}
