using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using GENOMA.Modelos.Util;

namespace GENOMA.Modelos.Base.Infraestructure.Extensions
{
    public static class Extensoes
    {
        /// <summary>
        /// Membro do enum cujo [Display(ShortName)] é o texto; default(T) quando nenhum é.
        /// </summary>
        public static T GetEnumByShortName<T>(this string shortName) where T : struct, Enum =>
            Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(v => ((Enum)v).GetDisplayShortName() == shortName?.Trim());

        /// <summary>
        /// [Display(ShortName)] do membro (ou o nome do membro, sem o atributo).
        /// </summary>
        public static string GetDisplayShortName(this Enum valor) =>
            valor.GetType().GetField(valor.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetShortName() ?? valor.ToString();

        /// <summary>
        /// PFX do certificado, protegido com EmitentePadrao.SenhaCertificado;
        /// null quando a chave privada não pode ser exportada (usa-se então o repositório, pelo número de série).
        /// </summary>
        public static byte[] ObterCertificado(this X509Certificate2 certificado)
        {
            try
            {
                return certificado.HasPrivateKey ? certificado.Export(X509ContentType.Pfx, EmitentePadrao.SenhaCertificado) : null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
