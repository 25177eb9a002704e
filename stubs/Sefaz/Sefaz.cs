// Stand-in for SEFAZ (the tax authority's web services), which can't be had here.
// It keeps the authority's records as files in a folder (WELVARA_SEFAZ_DIR, by default under the
// system temp folder), so that a later process sees what an earlier one authorised, cancelled or voided.
using System;
using System.IO;
using System.Threading;

namespace Sefaz
{
    public static class SefazStandIn
    {
        public const string VerAplic = "SEFAZ-STANDIN_1.0";

        public static string Pasta
        {
            get
            {
                var pasta = Environment.GetEnvironmentVariable("WELVARA_SEFAZ_DIR");
                if (string.IsNullOrEmpty(pasta)) pasta = Path.Combine(Path.GetTempPath(), "welvara-sefaz");
                Directory.CreateDirectory(pasta);
                return pasta;
            }
        }

        /// <summary>Caminho de um registro (tipo/nome), criando a pasta do tipo.</summary>
        public static string Registro(string tipo, string nome)
        {
            var pasta = Path.Combine(Pasta, tipo);
            Directory.CreateDirectory(pasta);
            return Path.Combine(pasta, nome);
        }

        /// <summary>Executa <paramref name="acao"/> com os registros travados para os demais processos.</summary>
        public static T Travado<T>(Func<T> acao)
        {
            var trava = Path.Combine(Pasta, ".trava");
            while (true)
            {
                try
                {
                    new FileStream(trava, FileMode.CreateNew).Dispose();
                    break;
                }
                catch (IOException)
                {
                    Thread.Sleep(20);
                }
            }
            try
            {
                return acao();
            }
            finally
            {
                File.Delete(trava);
            }
        }

        /// <summary>Novo número de protocolo de 15 dígitos: tipo (1), UF (2), ano (2) e a sequência da autoridade (10). Chamar dentro de <see cref="Travado"/>.</summary>
        public static string NovoProtocolo(int uf)
        {
            var arquivo = Path.Combine(Pasta, "protocolo.seq");
            long sequencia = File.Exists(arquivo) ? long.Parse(File.ReadAllText(arquivo)) + 1 : 1;
            File.WriteAllText(arquivo, sequencia.ToString());
            return $"1{uf:D2}{DateTime.Now:yy}{sequencia:D10}";
        }
    }
}
