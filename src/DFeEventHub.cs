/*
 * Forwards DFe log messages, return objects and exceptions to subscribers through three static
 * events, and can append logs and errors to text files. Failures in the log and return paths are
 * passed to RaiseErroDFe, which swallows its own failures so that error reporting can never throw
 * back to callers. The shared GravarEmArquivo flag, true by default, turns both kinds of file
 * writing on or off.
 */
using GENOMA.Modelos;
using System;
using System.Reflection;
using System.IO;

namespace WelvaRa
{
    public static class DFeEventHub
    {
        /// <summary>
        /// Source name stamped on each file line: the entry assembly name, then the executing
        /// assembly name, then a literal fallback, since the entry assembly can be null in some
        /// hosts.
        /// </summary>
        public static string NomeOrigem =>
            Assembly.GetEntryAssembly()?.GetName().Name
            ?? Assembly.GetExecutingAssembly().GetName().Name
            ?? "WelvaRa";
        #region Eventos
        public static event EventHandler<string> OnLogDFe;
        public static void RaiseLogDFe(object sender, DataDFeLog dados, string mensagem, bool stringXML = false)
        {
            // A null message or null data drops the call entirely, so neither the event nor the
            // file sees it.
            if (mensagem == null || dados == null) return;

            // A subscriber exception is reported as an error, but the file write below still runs.
            try
            {
                OnLogDFe?.Invoke(sender, mensagem);
            }
            catch (Exception ex)
            {
                RaiseErroDFe(sender, new Exception("Erro ao disparar evento de log: " + ex.Message, ex));
            }

            if (!GravarEmArquivo) return;

            string basePath = GENOMA.Modelos.Util.Config.GetDFeFileDirectories.Principal;

            // An empty configured directory skips the per-document file even when GravarEmArquivo
            // is true.
            if (string.IsNullOrEmpty(basePath)) return;

            // One folder per document model and per emission year-month.
            string logPath = Path.Combine(basePath, "Arquivos", $"Log{dados.ModeloExtenso}", dados.Emissao.ToString("yyyyMM"));
            
            try
            {
                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);

                // Numero 1234 and Serie 1 give "000001234_001.txt", so repeated calls for the same
                // document append to one file.
                string arquivoLog = Path.Combine(logPath, $"{dados.Numero:D9}_{dados.Serie:D3}.txt");
                // XML payloads start on their own line after an "XML" marker.
                if (stringXML) mensagem = $"XML{Environment.NewLine}{mensagem}";
                File.AppendAllText(arquivoLog, $"[{DateTime.Now:G}] [{NomeOrigem}] {mensagem}{Environment.NewLine}");
            }
            catch (Exception ex)
            {
                RaiseErroDFe(sender, new Exception("Erro ao gravar arquivo de log: " + ex.Message, ex));
            }
        }

        public static event EventHandler<DFeRetorno> OnRetDFe;
        public static void RaiseRetDFe(object sender, DFeRetorno retorno)
        {
            try
            {
                OnRetDFe?.Invoke(sender, retorno);
            }
            catch (Exception ex)
            {
                RaiseErroDFe(sender, new Exception("Erro ao disparar evento de retorno: " + ex.Message, ex));
            }
        }

        public static event EventHandler<Exception> OnErroDFe;
        public static void RaiseErroDFe(object sender, Exception ex)
        {
            try
            {
                // A throwing subscriber skips the file write, because both share this try block.
                OnErroDFe?.Invoke(sender, ex);

                if (GravarEmArquivo)
                {
                    // Pega o caminho base (onde o exe está sendo executado)
                    string basePath = AppDomain.CurrentDomain.BaseDirectory;

                    // Cria uma subpasta "LogDFe_Erros" dentro do diretório base
                    string logDir = Path.Combine(basePath, "LogDFe_Erros");

                    // Garante que o diretório exista
                    if (!Directory.Exists(logDir))
                        Directory.CreateDirectory(logDir);

                    // Define o caminho do arquivo com base na data
                    string arquivo = Path.Combine(logDir, $"{DateTime.Now:yyyyMMdd}.log");

                    // Texto de log
                    string texto = $"[{DateTime.Now:dd/MM/yyyy HH:mm:ss}] [{NomeOrigem}] {ex.Message}{Environment.NewLine}";

                    // Escreve no arquivo (append)
                    File.AppendAllText(arquivo, texto);
                }
            }
            catch
            {
                // Falha silenciosa: evita erro de recursão no log de erro
            }
        }
        #endregion
        /// <summary>
        /// Read by both RaiseLogDFe and RaiseErroDFe at call time.
        /// </summary>
        public static bool GravarEmArquivo { get; set; } = true;
    }
}
