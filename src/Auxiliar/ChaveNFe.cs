namespace Auxiliar
{
    /// <summary>
    /// Partes de uma chave de acesso de 44 posições (NF-e, NFC-e, CT-e, MDF-e).
    /// </summary>
    public class ChaveNFe
    {
        public ChaveNFe(string chave)
        {
            Emissao = chave.Substring(2, 4);
            Modelo = chave.Substring(20, 2);
            Serie = int.Parse(chave.Substring(22, 3));
            Numero = int.Parse(chave.Substring(25, 9));
        }

        /// <summary>
        /// Ano e mês da emissão, "AAMM".
        /// </summary>
        public string Emissao { get; }
        public string Modelo { get; }
        public int Serie { get; }
        public int Numero { get; }
    }
}
