using System;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Carta de correção eletrônica.
    /// </summary>
    public class CCe
    {
        public int idDFiscal { get; set; }
        public short Sequencia { get; set; }
        public string Correcao { get; set; }
        public string Protocolo { get; set; }
        public string dhRegEvento { get; set; }
        public string ArquivoXML { get; set; }
    }

    /// <summary>
    /// Pedido de inutilização de uma faixa de números.
    /// </summary>
    public class DFeInutilizacao
    {
        /// <summary>
        /// 55 NF-e; 65 NFC-e.
        /// </summary>
        public int Modelo { get; set; }
        public int Serie { get; set; }
        public int NumeroInicial { get; set; }
        public int NumeroFinal { get; set; }
        public string Justificativa { get; set; }

        /// <summary>
        /// Ano do pedido com dois dígitos (o ano corrente).
        /// </summary>
        public int AnoAbreviado => DateTime.Today.Year % 100;
    }

    /// <summary>
    /// Inutilização homologada pela SEFAZ.
    /// </summary>
    public class NFeInutilizacao
    {
        public int idEmitente { get; set; }
        public int Ano { get; set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public int NumInicial { get; set; }
        public int NumFinal { get; set; }
        public string Justificativa { get; set; }
        public string Protocolo { get; set; }
        public bool Homolog { get; set; }
        public string dhRecbto { get; set; }
        public string retInutNFe { get; set; }
    }
}
