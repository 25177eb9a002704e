/*
 * Static helpers for NF-e work: picking and registering the XML storage folder, extracting and
 * wrapping elements in the NF-e namespace, trimming, accent stripping and number formatting of
 * text, mapping IPI CST codes to the library enum, and moving streams, images and XML between
 * files and memory. The methods are independent; the only shared state is the two compiled regular
 * expressions used by LimparTextoXml and the folder that CaminhoPadrao writes into the shared
 * configuration.
 */
using GENOMA.BLL;
using GENOMA.Modelos.Util;
using NFe.Classes.Informacoes.Detalhe.Tributacao.Federal.Tipos;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace WelvaRa
{
    public static class Utils
    {
        /// <summary>
        /// Only ever returns true or throws: a null, empty or nonexistent folder ends in an
        /// exception, and every failure is rethrown as a plain Exception carrying just the original
        /// message.
        /// </summary>
        public static bool CaminhoPadrao(bool solicitarCaminho)
        {
            try
            {
                string pasta = BLLNFe.PrepararPastaXMLs(solicitarCaminho, EmitentePadrao.LogoNFe);
                if (!String.IsNullOrEmpty(pasta))
                {
                    if (Directory.Exists(pasta))
                    {
                        GENOMA.Modelos.Util.Config.GetDFeFileDirectories.Principal = pasta;
                        return true;
                    }
                }
                throw new Exception("É necessário selecionar um local para armazenar os XMLs.");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static string GetElementoXML(string xmlCompleto, string elemento)
        {
            var xdoc = System.Xml.Linq.XDocument.Parse(xmlCompleto);
            var ns = (System.Xml.Linq.XNamespace)"http://www.portalfiscal.inf.br/nfe";
            // Only elements in the NF-e namespace match, so an unqualified element of the same
            // name is ignored; with several matches the first in document order wins, and null is
            // returned when none exists. Malformed input makes Parse throw.
            var element = xdoc.Descendants(ns + elemento).FirstOrDefault();
            return element?.ToString(); // retorna o elemento encontrado como string
        }

        /// <summary>
        /// The parts are concatenated as given, without escaping or checks, inside a procEventoNFe
        /// root fixed at versao 1.00; an empty list produces an empty root element.
        /// </summary>
        public static string GetProcEventoNFeXML(System.Collections.Generic.List<string> partes)
        {
            var xml = new System.Text.StringBuilder();
            xml.Append("<procEventoNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">");
            xml.Append(string.Join("", partes));
            xml.Append("</procEventoNFe>");
            return xml.ToString();
        }

        /// <summary>
        /// The trim happens after the cut, so the result can be shorter than digitos: "abc  def"
        /// with 4 becomes "abc". A null text throws.
        /// </summary>
        public static string CortaTexto(string texto, int digitos)
        {
            if (texto.Length > digitos)
                return (texto.Substring(0, digitos)).Trim();
            else
                return texto.Trim();
        }

        public static string RetiraAcentos(string texto)
        {
            // The two strings are matched by position, each holding 46 characters, so they must
            // stay equal in length and aligned; characters not listed pass through unchanged.
            var comAcentos = "ÄÅÁÂÀÃäáâàãÉÊËÈéêëèÍÎÏÌíîïìÖÓÔÒÕöóôòõÜÚÛüúûùÇç";
            var semAcentos = "AAAAAAaaaaaEEEEeeeeIIIIiiiiOOOOOoooooUUUuuuuCc";
            for (int i = 0; i < comAcentos.Length; i++)
            {
                texto = texto.Replace(comAcentos[i].ToString(), semAcentos[i].ToString());
            }
            return texto;
        }

        public static string FormataValor(string valor, int decimais)
        {
            if (String.IsNullOrEmpty(valor)) valor = "0";
            string zeros = String.Empty;
            try
            {
                for (int i = 0; i < decimais; i++) zeros += "0";
                // Dots become commas so that the pt-BR parse reads them as decimal separators; the
                // formatted result then has commas turned back into dots. Example: "12.5" with 2
                // decimals gives format "{0:0.00}", value 12.5, result "12.50". Input that fails
                // to parse comes back unchanged.
                return String.Format("{0:0." + zeros + "}", Convert.ToDouble(valor.Replace(".", ","), System.Globalization.CultureInfo.GetCultureInfo("pt-BR"))).Replace(",", ".");
            }
            catch
            {
                return valor;
            }
        }

        public static CSTIPI CstIPI(string cst)
        {
            // Any code not listed, including null, maps to ipi99.
            switch (cst)
            {
                case "00": return CSTIPI.ipi00;
                case "49": return CSTIPI.ipi49;
                case "50": return CSTIPI.ipi50;
                case "01": return CSTIPI.ipi01;
                case "02": return CSTIPI.ipi02;
                case "03": return CSTIPI.ipi03;
                case "04": return CSTIPI.ipi04;
                case "05": return CSTIPI.ipi05;
                case "51": return CSTIPI.ipi51;
                case "52": return CSTIPI.ipi52;
                case "53": return CSTIPI.ipi53;
                case "54": return CSTIPI.ipi54;
                case "55": return CSTIPI.ipi55;
                default: return CSTIPI.ipi99;
            }
        }
        

        public static System.Drawing.Image LoadImage(string path)
        {
            // Copying into memory lets the file be closed when this method returns, so the image
            // does not keep it locked; the position is reset because CopyTo leaves the stream at
            // its end.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var ms = new System.IO.MemoryStream(); // aberto enquanto a imagem existir, como o GDI+ exige
                fs.CopyTo(ms);

                ms.Position = 0;

                return System.Drawing.Image.FromStream(ms);
            }
        }

        public static string SalvarMemoryStream(MemoryStream ms, string file)
        {
            // FileMode.Create overwrites an existing file; afterwards the stream's position is
            // left at its end.
            using (FileStream fs = new FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                ms.Position = 0; // garantir leitura do início
                ms.CopyTo(fs);      // escreve no arquivo
            }
            return file;
        }

        public static string SalvarMemoryStreamEmTemp(MemoryStream ms, string extensao = "tmp")
        {
            // Pasta temporária do sistema (ex: C:\Users\user\AppData\Local\Temp)
            string tempPath = Path.GetTempPath();

            // Nome de arquivo único
            string file = Path.Combine(tempPath, $"{Guid.NewGuid()}.{extensao}");

            // The GUID name keeps concurrent calls from colliding; the extension is given without
            // a dot. Nothing here deletes the file, so the caller owns its cleanup.
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                ms.Position = 0; // garantir leitura do início
                ms.CopyTo(fs);   // escreve no arquivo
            }

            return file;
        }


        public static string ObterXml(string caminhoArquivo, bool identado = false)
        {
            var xmlDocument = new XmlDocument();
            // Reserializing keeps the XML declaration; because the target is a StringWriter, that
            // declaration states utf-16 encoding.
            xmlDocument.Load(caminhoArquivo);

            var settings = new XmlWriterSettings
            {
                Indent = identado,
                IndentChars = "    ",
                NewLineChars = Environment.NewLine,
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = false,
            };

            using (var stringWriter = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
            {
                xmlDocument.Save(xmlWriter);
                xmlWriter.Flush();

                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Characters outside the BMP are stored as surrogate pairs in the D800–DFFF range, which
        /// lies outside these ranges, so they are removed as well.
        /// </summary>
        private static readonly Regex _regexInvalidXmlChars = new Regex(
        @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD]", RegexOptions.Compiled);

        /// <summary>
        /// \s also matches line breaks and tabs, so even with removerQuebrasDeLinha false, runs of
        /// two or more become one space, and only a single isolated break survives.
        /// </summary>
        private static readonly Regex _regexEspacosDuplicados = new Regex(
            @"\s{2,}", RegexOptions.Compiled);

        /// <summary>
        /// Worked example: "  a\r\n\tb  " is trimmed to "a\r\n\tb", the breaks become spaces giving
        /// "a   b", and collapsing yields "a b"; with tamanhoMaximo 2 the final cut gives "a ",
        /// because truncation comes after the last trim.
        /// </summary>
        public static string LimparTextoXml(this string valor, int tamanhoMaximo = 0, bool removerQuebrasDeLinha = true)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return string.Empty;

            // 1. Remove espaços nas bordas
            valor = valor.Trim();

            // 2. Remove caracteres inválidos do XML 1.0
            valor = _regexInvalidXmlChars.Replace(valor, string.Empty);

            // 3. Substitui caracteres de quebra por espaço (opcional)
            if (removerQuebrasDeLinha)
            {
                valor = valor
                    .Replace("\r", " ")
                    .Replace("\n", " ")
                    .Replace("\t", " ");
            }

            // 4. Colapsa múltiplos espaços em um só
            valor = _regexEspacosDuplicados.Replace(valor, " ").Trim();

            // 5. Limita o tamanho máximo
            if (tamanhoMaximo > 0 && valor.Length > tamanhoMaximo)
                valor = valor.Substring(0, tamanhoMaximo);

            return valor;
        }

    }
}
