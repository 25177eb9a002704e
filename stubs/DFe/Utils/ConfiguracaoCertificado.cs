// Stand-in for the outside DF-e library (DFe.Utils): written from WelvaRa's calls only.
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace DFe.Utils
{
    /// <summary>
    /// This stub defines only two certificate kinds, while the DF-e library's enum also has others,
    /// such as a PFX file path and A3 tokens.
    /// </summary>
    public enum TipoCertificado
    {
        A1Repositorio,
        A1ByteArray
    }

    public class ConfiguracaoCertificado
    {
        public TipoCertificado TipoCertificado { get; set; }
        public string Senha { get; set; }
        public byte[] ArrayBytesArquivo { get; set; }
        public bool ManterDadosEmCache { get; set; }
        public string Serial { get; set; }

        private X509Certificate2 _cache;

        /// <summary>O certificado A1 que a configuração nomeia: os bytes do PFX com a senha, ou o do repositório do usuário pelo número de série.</summary>
        public X509Certificate2 ObterCertificado()
        {
            if (_cache != null) return _cache;
            X509Certificate2 certificado;
            if (TipoCertificado == TipoCertificado.A1ByteArray)
            {
                if (ArrayBytesArquivo == null || ArrayBytesArquivo.Length == 0)
                    throw new InvalidOperationException("Certificado digital não informado.");
                certificado = new X509Certificate2(ArrayBytesArquivo, Senha, X509KeyStorageFlags.Exportable);
            }
            else
            {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    certificado = store.Certificates.Cast<X509Certificate2>()
                        .FirstOrDefault(c => !string.IsNullOrEmpty(Serial) && string.Equals(c.SerialNumber, Serial, StringComparison.OrdinalIgnoreCase))
                        ?? throw new InvalidOperationException($"Certificado digital de série '{Serial}' não encontrado no repositório.");
                }
                finally
                {
                    store.Close();
                }
            }
            if (!certificado.HasPrivateKey)
                throw new InvalidOperationException("O certificado digital não tem chave privada.");
            if (ManterDadosEmCache) _cache = certificado;
            return certificado;
        }
    }
}
