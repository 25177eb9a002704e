namespace GENOMA.Modelos.Util
{
    /// <summary>
    /// Configurações do ERP, definidas por quem usa a biblioteca.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Cadeia de conexão ODBC com a base de dados.
        /// </summary>
        public static string StringConexao { get; set; }

        /// <summary>
        /// Pasta dos XMLs (onde ficam Schemas*, Arquivos/...).
        /// </summary>
        public static string PastaXML { get; set; }

        public static DFeFileDirectories GetDFeFileDirectories { get; set; } = new();

        public static NFCeConfig nfceConfig { get; set; } = new();

        /// <summary>
        /// Conta de caixa usada quando o documento não tem uma.
        /// </summary>
        public static int idContaCaixaPadrao { get; set; }

        /// <summary>
        /// Cheque: 3 gera lançamento; outro valor gera título.
        /// </summary>
        public static int Cheque { get; set; }

        /// <summary>
        /// Cartão de crédito: 2 gera título; 3 gera lançamento.
        /// </summary>
        public static int cCredito { get; set; }

        /// <summary>
        /// Cartão de débito: 2 gera título; 3 gera lançamento.
        /// </summary>
        public static int cDebito { get; set; }

        /// <summary>
        /// Preenche o número do documento do boleto com "número da nota/parcela".
        /// </summary>
        public static bool PreencherBolNumDocNFe { get; set; }
    }

    public class DFeFileDirectories
    {
        /// <summary>
        /// Pasta principal dos arquivos de DF-e.
        /// </summary>
        public string Principal { get; set; } = string.Empty;
    }

    public class DFeConfig
    {
        /// <summary>
        /// Ambiente: 1 produção; 2 homologação.
        /// </summary>
        public int tpAmb { get; set; }
    }

    public class NFCeConfig : DFeConfig
    {
        /// <summary>
        /// Versão do QR Code: "1", "2" ou "3".
        /// </summary>
        public string vQRCode { get; set; }
        public string IdCSC { get; set; }
        public string CSC { get; set; }
    }
}
