// Stand-in for the FastReport DAMDFE renderer of the outside MDF-e library (MDFe.Damdfe.Fast), written from WelvaRa's calls:
// it ignores the .frx layout and writes a plain one-page PDF 1.4 with the MDF-e's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DFe.Classes.Flags;
using MDFe.Classes.Informacoes;
using MDFe.Classes.Retorno;
using MDFe.Damdfe.Base;

namespace MDFe.Damdfe.Fast
{
    public class DamdfeFrMDFe
    {
        private readonly MDFeProcMDFe _proc;
        private readonly ConfiguracaoDamdfe _configuracao;

        /// <summary>
        /// arquivoRelatorio is ignored in this stub, while the library's renderer loads that
        /// FastReport layout and draws the DAMDFE from it.
        /// </summary>
        public DamdfeFrMDFe(MDFeProcMDFe proc, ConfiguracaoDamdfe configuracao, string arquivoRelatorio)
        {
            _proc = proc;
            _configuracao = configuracao;
        }

        /// <summary>
        /// In this stub the export is a single A4 page of plain Helvetica text lines, written top
        /// to bottom from y 800, with no layout, barcode or QR code, unlike the FastReport export
        /// of the library.
        /// </summary>
        public void ExportarPdf(string arquivo)
        {
            var inf = _proc.MDFe.InfMDFe;
            var prot = _proc.ProtMDFe?.InfProt;
            var rodo = inf.InfModal.Modal as MDFeRodo;
            var linhas = new List<(int, string)>
            {
                (14, "DAMDFE - Documento Auxiliar do Manifesto Eletrônico de Documentos Fiscais"),
                (10, $"Emitente: {inf.Emit.XNome}   CNPJ: {inf.Emit.CNPJ}   IE: {inf.Emit.IE}"),
                (10, $"Modelo 58   Série {inf.Ide.Serie}   Número {inf.Ide.NMDF}   Emissão {inf.Ide.DhEmi:dd/MM/yyyy HH:mm:ss}   UF {inf.Ide.UFIni} a {inf.Ide.UFFim}"),
                (10, "Chave de acesso:"),
                (12, inf.Id?.Substring(4)),
                (10, $"Protocolo de autorização: {prot?.NProt} {prot?.DhRecbto:dd/MM/yyyy HH:mm:ss}"),
                (10, $"Placa do veículo: {rodo?.VeicTracao?.Placa}   Reboques: {string.Join(", ", rodo?.VeicReboque?.Select(r => r.Placa) ?? new string[0])}"),
                (10, $"Condutores: {string.Join(", ", rodo?.VeicTracao?.Condutor?.Select(c => $"{c.XNome} ({c.CPF})") ?? new string[0])}"),
                (10, $"Qtd. NF-e: {inf.Tot.QNFe}   Valor da carga: {inf.Tot.vCarga:N2}   Peso bruto (KG): {inf.Tot.QCarga:N4}")
            };
            if (inf.InfAdic != null)
            {
                var observacao = $"Observações: {inf.InfAdic.InfAdFisco} {inf.InfAdic.InfCpl}";
                var largura = _configuracao.QuebrarLinhasObservacao ? 100 : observacao.Length;
                for (int i = 0; i < observacao.Length; i += largura)
                    linhas.Add((9, observacao.Substring(i, Math.Min(largura, observacao.Length - i))));
            }
            if (inf.Ide.TpAmb == TipoAmbiente.Homologacao) linhas.Add((14, "EMITIDO EM AMBIENTE DE HOMOLOGAÇÃO - SEM VALOR FISCAL"));
            if (_configuracao.DocumentoCancelado) linhas.Add((28, "CANCELADO"));
            if (_configuracao.DocumentoEncerrado) linhas.Add((28, "ENCERRADO"));
            linhas.Add((8, _configuracao.Desenvolvedor));

            var conteudo = new StringBuilder();
            int y = 800;
            foreach (var (tamanho, texto) in linhas)
            {
                conteudo.Append($"BT /F{(tamanho > 10 ? 2 : 1)} {tamanho} Tf 40 {y} Td ({Escapar(texto)}) Tj ET\n");
                y -= tamanho + 8;
            }
            var objetos = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents 6 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>",
                $"<< /Length {conteudo.Length} >>\nstream\n{conteudo}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posicoes = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posicoes.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
            foreach (var posicao in posicoes) pdf.Append($"{posicao:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(arquivo)));
            File.WriteAllBytes(arquivo, Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString()));
        }

        /// <summary>Texto para string PDF em WinAnsi (um byte por caractere).</summary>
        private static string Escapar(string texto) =>
            new string((texto ?? "").Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
