using System.Linq;

namespace Auxiliar
{
    public static class Verificar
    {
        /// <summary>
        /// CPF válido (11 dígitos, com ou sem formatação, dígitos verificadores conferidos).
        /// </summary>
        /// <param name="aceitarVazio">Valor retornado quando o texto não tem dígitos.</param>
        public static bool isCPF(this string cpf, bool aceitarVazio = false)
        {
            var d = cpf.toNumeros();
            if (string.IsNullOrEmpty(d)) return aceitarVazio;
            return d.Length == 11 && d.Distinct().Count() > 1 &&
                DigitoMod11(d.Substring(0, 9), 11) == d[9] - '0' &&
                DigitoMod11(d.Substring(0, 10), 11) == d[10] - '0';
        }

        /// <summary>
        /// CNPJ válido (14 posições, numérico ou alfanumérico, com ou sem formatação, dígitos verificadores conferidos).
        /// </summary>
        /// <param name="aceitarVazio">Valor retornado quando o texto não tem letras nem dígitos.</param>
        public static bool isCNPJ(this string cnpj, bool aceitarVazio = false)
        {
            var d = cnpj.toSoLetrasNumeros()?.ToUpperInvariant();
            if (string.IsNullOrEmpty(d)) return aceitarVazio;
            return d.Length == 14 && d.Distinct().Count() > 1 &&
                d.Take(12).All(c => (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z')) &&
                DigitoMod11(d.Substring(0, 12)) == d[12] - '0' &&
                DigitoMod11(d.Substring(0, 13)) == d[13] - '0';
        }

        public static bool isNumero(string texto) =>
            !string.IsNullOrWhiteSpace(texto) && texto.Trim().All(c => c >= '0' && c <= '9');

        /// <summary>
        /// Dígito verificador módulo 11: pesos de 2 a <paramref name="pesoMaximo"/> a partir da direita,
        /// valor de cada posição = código do caractere - 48; resto 0 ou 1 dá 0, senão 11 - resto.
        /// </summary>
        internal static int DigitoMod11(string valor, int pesoMaximo = 9)
        {
            int soma = 0, peso = 2;
            for (int i = valor.Length - 1; i >= 0; i--)
            {
                soma += (valor[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }
            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
