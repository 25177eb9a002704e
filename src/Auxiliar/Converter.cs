using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Auxiliar
{
    public static class Converter
    {
        /// <summary>
        /// Apenas os dígitos do texto.
        /// </summary>
        public static string toNumeros(this string texto) =>
            texto == null ? null : new string(texto.Where(c => c >= '0' && c <= '9').ToArray());

        /// <summary>
        /// Apenas as letras e os dígitos do texto.
        /// </summary>
        public static string toSoLetrasNumeros(this string texto) =>
            texto == null ? null : new string(texto.Where(char.IsLetterOrDigit).ToArray());

        /// <summary>
        /// Texto sem acentos e sem os caracteres não aceitos nos campos de texto da NF-e.
        /// </summary>
        public static string toSemCaracterEspeciaisNFe(this string texto)
        {
            if (texto == null) return null;
            var sb = new StringBuilder();
            foreach (var c in texto.Replace("&", "e").Normalize(NormalizationForm.FormKD))
            {
                if (char.IsWhiteSpace(c))
                    sb.Append(' ');
                else if (c >= '!' && c <= '~' && c != '<' && c != '>' && c != '"' && c != '\'')
                    sb.Append(c);
            }
            return Regex.Replace(sb.ToString(), " {2,}", " ");
        }
    }
}
