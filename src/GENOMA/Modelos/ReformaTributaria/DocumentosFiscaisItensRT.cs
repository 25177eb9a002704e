using System;

namespace GENOMA.Modelos.ReformaTributaria
{
    /// <summary>
    /// IBS e CBS de um item do documento fiscal.
    /// </summary>
    public class DocumentosFiscaisItensRT
    {
        public int idDFiscalItem { get; set; }
        public IBSCBS_cClassTrib cClassTrib { get; set; }
        public bool indDoacao { get; set; }
        public decimal vBC { get; set; }
        public decimal pIBSUF { get; set; }
        public decimal pIBSMun { get; set; }
        public decimal pDifIBS { get; set; }
        public decimal pRedAliqIBS { get; set; }
        public decimal pAliqEfetIBS { get; set; }
        public decimal vIBSUF { get; set; }
        public decimal vIBSMun { get; set; }
        public decimal vIBS { get; set; }
        public decimal pCBS { get; set; }
        public decimal pDifCBS { get; set; }
        public decimal pRedAliqCBS { get; set; }
        public decimal pAliqEfetCBS { get; set; }
        public decimal vCBS { get; set; }

        /// <summary>
        /// Alíquota efetiva do IBS estadual: pIBSUF reduzida em pRedAliqIBS %.
        /// </summary>
        public decimal pAliqEfetIBS_Estadual => Math.Round(pIBSUF * (1 - pRedAliqIBS / 100), 4);

        /// <summary>
        /// Alíquota efetiva do IBS municipal: pIBSMun reduzida em pRedAliqIBS %.
        /// </summary>
        public decimal pAliqEfetIBS_Municipal => Math.Round(pIBSMun * (1 - pRedAliqIBS / 100), 4);
    }

    /// <summary>
    /// Classificação tributária do IBS/CBS.
    /// </summary>
    public class IBSCBS_cClassTrib
    {
        public IBSCBS_CST CST { get; set; }
        public int cClassTrib { get; set; }

        /// <summary>
        /// cClassTrib com 6 dígitos.
        /// </summary>
        public string cClassTrib6 => cClassTrib.ToString("D6");
    }

    public class IBSCBS_CST
    {
        public int CST { get; set; }
    }
}
