using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.Util;
using Xunit;

namespace WelvaRa.Tests
{
    public class MDFeTestes
    {
        private static readonly XNamespace Ns = "http://www.portalfiscal.inf.br/mdfe";

        public MDFeTestes() => Ambiente.Preparar();

        /// <summary>
        /// Path of the authorised XML: Arquivos/procMDFe, a yyyyMM folder from the emission date,
        /// then the key plus "-procMDFe.xml".
        /// </summary>
        private static string ProcMDFe(GenomaMDFe mf) =>
            Path.Combine(Config.PastaXML, "Arquivos", "procMDFe", mf.Emissao.ToString("yyyyMM"), mf.ChaveMDFe + "-procMDFe.xml");

        [Fact]
        public void ConsultarStatusServicoInformaServicoEmOperacao()
        {
            new BriviliaMDFe(MDFeDados.Novo()).ConsultarStatusServico();

            // Contains on a list needs a log entry equal to this whole text, not just one that
            // includes it.
            Assert.Contains("107 - Serviço em Operação", Ambiente.Logs);
        }

        [Fact]
        public void EnviarAutorizaEGravaOProcMDFe()
        {
            var mf = MDFeDados.Novo();
            new BriviliaMDFe(mf).Enviar();

            var ret = Ambiente.Retornos.Single();
            Assert.True(ret.Codigo == 100, string.Join("\n", Ambiente.Logs));
            Assert.Same(mf, ret.MF);
            Assert.Equal("AU", mf.Status);
            Assert.Equal(mf.ChaveMDFe, ret.Chave);
            Assert.Matches("^[0-9]{15}$", ret.Protocolo);
            // The returned date must lie between the model's emission and the moment of the check.
            Assert.InRange(ret.Data.Value, mf.Emissao, DateTime.Now);
            // The log file sits under LogMDFe in the emission's yyyyMM folder. It is named by the
            // number padded to nine digits plus "_001".
            Assert.Contains("100 - Autorizado o uso do MDF-e | Protocolo: " + ret.Protocolo,
                File.ReadAllText(Path.Combine(Config.PastaXML, "Arquivos", "LogMDFe", mf.Emissao.ToString("yyyyMM"), $"{mf.Numero:D9}_001.txt")));
            Assert.Equal(ProcMDFe(mf), ret.PathXML);
            var proc = XElement.Load(ret.PathXML);
            Assert.Equal(Ns + "mdfeProc", proc.Name);
            Assert.Equal("MDFe" + mf.ChaveMDFe, (string)proc.Element(Ns + "MDFe").Element(Ns + "infMDFe").Attribute("Id"));
            Assert.Equal(ret.Protocolo, proc.Descendants(Ns + "protMDFe").Single().Descendants(Ns + "nProt").Single().Value);
        }

        [Fact]
        public void ReboqueDeTerceiroAtrasDeVeiculoProprioLevaOProprietarioDoReboque()
        {
            var mf = MDFeDados.Autorizado();

            var rodo = XElement.Load(ProcMDFe(mf)).Descendants(Ns + "rodo").Single();
            // The own towing vehicle carries no prop element. The third-party trailer carries one
            // with the CPF stripped of punctuation: "529.982.247-25" becomes "52998224725".
            Assert.Null(rodo.Element(Ns + "veicTracao").Element(Ns + "prop"));
            var prop = rodo.Element(Ns + "veicReboque").Element(Ns + "prop");
            Assert.Equal("52998224725", prop.Element(Ns + "CPF").Value);
            Assert.Equal(mf.Reboque.Nome, prop.Element(Ns + "xNome").Value);
            Assert.Equal("87654321", prop.Element(Ns + "RNTRC").Value);
        }

        [Fact]
        public void ConsultarDevolveOProtocoloDaAutorizacao()
        {
            var mf = MDFeDados.Novo();
            new BriviliaMDFe(mf).Consultar();
            // Before Enviar, the query logs a 217 reply, raises no return and leaves the status at
            // MF.
            Assert.Empty(Ambiente.Retornos);
            Assert.Contains(Ambiente.Logs, l => l.StartsWith("217 - "));
            Assert.Equal("MF", mf.Status);

            new BriviliaMDFe(mf).Enviar();
            var protocolo = Ambiente.Retornos.Last().Protocolo;
            // The loaded copy has only series, number, emission and status. Consultar must derive
            // the key from these and fill status, protocol and date.
            var carregado = new GenomaMDFe { Serie = mf.Serie, Numero = mf.Numero, Emissao = mf.Emissao, Status = "MF" };
            new BriviliaMDFe(carregado).Consultar();

            var ret = Ambiente.Retornos.Last();
            Assert.Equal(100, ret.Codigo);
            Assert.Equal(protocolo, ret.Protocolo);
            Assert.Equal(("AU", protocolo), (carregado.Status, carregado.ProtAutorizacao));
            Assert.NotNull(carregado.AutorizacaoData);
        }

        [Fact]
        public void CancelarRecusaProtocoloErradoECancelaComOCerto()
        {
            var mf = MDFeDados.Autorizado();
            var autorizacao = mf.ProtAutorizacao;
            mf.MotivoCancelamento = "MDF-E EMITIDO COM DADOS ERRADOS";
            // Cleared so Single below sees only the cancellation's return.
            Ambiente.Retornos.Clear();

            // A wrong protocol of fifteen nines must be refused with a 222 log, no return, and the
            // status kept at AU.
            mf.ProtAutorizacao = "999999999999999";
            new BriviliaMDFe(mf).Cancelar();
            Assert.Contains(Ambiente.Logs, l => l.StartsWith("222 - "));
            Assert.Empty(Ambiente.Retornos);
            Assert.Equal("AU", mf.Status);

            mf.ProtAutorizacao = autorizacao;
            new BriviliaMDFe(mf).Cancelar();
            var ret = Ambiente.Retornos.Single();
            Assert.Equal((101, "CA"), (ret.Codigo, ret.Status));
            Assert.True(mf.Cancelado);
            Assert.Equal(ret.Protocolo, mf.ProtCancelamento);
            // The cancellation gets a protocol of its own, distinct from the authorisation's.
            Assert.NotEqual(autorizacao, mf.ProtCancelamento);
            Assert.NotNull(mf.CancelamentoData);
        }

        [Fact]
        public void EncerrarRegistra135EAConsultaResponde132()
        {
            var mf = MDFeDados.Autorizado();
            // Cleared so the checks below see only what Encerrar produced.
            Ambiente.Logs.Clear();
            Ambiente.Retornos.Clear();

            new BriviliaMDFe(mf).Encerrar();

            var i135 = Ambiente.Logs.FindIndex(l => l.StartsWith("135 - "));
            // Requires a 135 log and a 132 log that comes after it; the message carries all logs
            // if this fails.
            Assert.True(i135 >= 0 && Ambiente.Logs.FindIndex(l => l.StartsWith("132 - ")) > i135, string.Join("\n", Ambiente.Logs));
            var ret = Ambiente.Retornos.Single();
            Assert.Equal((132, "EN"), (ret.Codigo, ret.Status));
            Assert.True(mf.Encerrado);
            Assert.Equal(ret.Protocolo, mf.ProtEncerramento);
            Assert.NotNull(mf.EncerramentoData);

            // This instance has no model and queries by key alone. Its return is the second entry,
            // after the one from Encerrar.
            new BriviliaMDFe().Consultar(mf.ChaveMDFe);
            var consulta = Ambiente.Retornos[1];
            Assert.Equal((132, "EN", mf.ProtEncerramento), (consulta.Codigo, consulta.Status, consulta.Protocolo));
        }

        [Fact]
        public void IncluirCondutorRegistraOEvento()
        {
            var mf = MDFeDados.Autorizado();
            var condutor = new MDFeCondutores { CPF = "390.533.447-05", Nome = "SEGUNDO MOTORISTA" };

            new BriviliaMDFe(mf).IncluirCondutor(condutor);

            var ret = Ambiente.Retornos.Last();
            Assert.Equal(135, ret.Codigo);
            Assert.Same(mf, ret.MF);
            // The event's protocol and date are written onto the condutor object passed in, not
            // onto the MDF-e.
            Assert.Matches("^[0-9]{15}$", condutor.Protocolo);
            Assert.Equal(condutor.Protocolo, ret.Protocolo);
            Assert.NotEqual(mf.ProtAutorizacao, condutor.Protocolo);
            Assert.NotNull(condutor.ProtData);
        }

        [Fact]
        public void ListarNaoEncerradosTiraOEncerradoELeAChave()
        {
            var aberto = MDFeDados.Autorizado();
            var encerrado = MDFeDados.Autorizado();
            // Only the second MDF-e is closed, so the list must keep the first and drop the
            // second.
            new BriviliaMDFe(encerrado).Encerrar();

            var lista = new BriviliaMDFe().ListarNaoEncerrados();

            Assert.DoesNotContain(lista, m => m.Chave == encerrado.ChaveMDFe);
            var item = Assert.Single(lista, m => m.Chave == aberto.ChaveMDFe);
            // MesAno is the emission's month and year as MM/yyyy.
            Assert.Equal((aberto.Emissao.ToString("MM/yyyy"), aberto.Numero, (int)aberto.Serie, aberto.ProtAutorizacao),
                (item.MesAno, item.Numero, item.Serie, item.Protocolo));
        }

        [Fact]
        public void GerarPDFdoDAMDFeMostraAChaveERestauraOXmlDaBase()
        {
            UtilsTestes.UsarLogo();
            var mf = MDFeDados.Autorizado();
            // Runs the external pdftotext tool, which must be on PATH, with "-" to write the text
            // to standard output. The output is read to the end before WaitForExit, so a full pipe
            // cannot block the child process.
            var texto = (string pdf) =>
            {
                var p = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                var saida = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return saida;
            };

            var arquivo = new BriviliaMDFe(mf).GerarPDFdoDAMDFe();
            // The PDF name holds series 001, model 58 and the number padded to nine digits.
            Assert.Equal(Path.Combine(Config.PastaXML, "Arquivos", "PDF", "MDFe", $"MDFe-001-58-{mf.Numero:D9}.pdf"), arquivo);
            Assert.Contains(mf.ChaveMDFe, texto(arquivo));

            var xml = File.ReadAllText(ProcMDFe(mf));
            // Removes both files and stores the XML in the mdfe table under a new idMDFe.
            // Generating the PDF again must then rebuild the procMDFe file from the database with
            // the same content.
            File.Delete(ProcMDFe(mf));
            File.Delete(arquivo);
            mf.idMDFe = Convert.ToInt32(Banco.Escalar("INSERT INTO mdfe (arquivoxml) VALUES (?) RETURNING idmdfe", xml));
            Assert.Contains(mf.ChaveMDFe, texto(new BriviliaMDFe(mf).GerarPDFdoDAMDFe()));
            Assert.Equal(xml, File.ReadAllText(ProcMDFe(mf)));
        }
    }
}
