using System.Security.Cryptography.X509Certificates;
using Auxiliar;

namespace GENOMA.Modelos.Util
{
    /// <summary>
    /// Emitente atual, definido por quem usa a biblioteca.
    /// </summary>
    public static class EmitentePadrao
    {
        public static int idEmitente { get; set; }
        public static string RazaoSocial { get; set; }
        public static string NomeFantasia { get; set; }
        public static string CNPJ { get; set; }
        public static string CNPJ_SemFormatacao => CNPJ.toNumeros();
        public static string IE { get; set; }
        public static string IE_SemFormatacao => IE.toNumeros();
        public static string InscMunicipal { get; set; }
        public static string CNAE { get; set; }

        /// <summary>
        /// CRT: 1 Simples Nacional; 2 Simples Nacional com excesso de sublimite; 3 Regime Normal; 4 MEI.
        /// </summary>
        public static int RegimeTributario { get; set; }

        public static string Logradouro { get; set; }
        public static string Numero { get; set; }
        public static string Complemento { get; set; }
        public static string Bairro { get; set; }
        public static CodigoCidade CodCidade { get; set; }
        public static string Cidade { get; set; }

        /// <summary>
        /// Código IBGE da UF.
        /// </summary>
        public static int codEstado { get; set; }

        public static int codPais { get; set; } = 1058;
        public static string CEP { get; set; }
        public static string Fone { get; set; }
        public static string Email { get; set; }

        /// <summary>
        /// Caminho do arquivo de imagem do logotipo.
        /// </summary>
        public static string LogoNFe { get; set; }

        /// <summary>
        /// Certificado digital A1 do emitente.
        /// </summary>
        public static X509Certificate2 Certificado { get; set; }
        public static string SenhaCertificado { get; set; }

        /// <summary>
        /// Número de série do certificado no repositório do usuário.
        /// </summary>
        public static string NoSerieCertificado { get; set; }

        public static DFeConfig nfeConfig { get; set; } = new();
        public static DFeConfig mdfeConfig { get; set; } = new();
    }
}
