/*
 * Two plain data classes with no logic. Lancamentos is an account or cash movement, and Titulos is
 * a receivable or payable. Both carry int links to a fiscal document, person, cost center and
 * financial group.
 */
using System;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Lançamento financeiro (movimento de conta ou caixa).
    /// </summary>
    public class Lancamentos
    {
        public int idLancamento { get; set; }
        public int idEmitente { get; set; }
        /// <summary>
        /// These are non-nullable ints, so a missing link can only appear as a value such as 0.
        /// </summary>
        public int idDFiscal { get; set; }
        public int idPessoa { get; set; }
        public int idCentro { get; set; }
        public int idConta { get; set; }
        public int idCaixa { get; set; }
        public int idGFinanceiro { get; set; }
        public DateTime DataLancamento { get; set; }
        /// <summary>
        /// The four dates are non-nullable DateTime, so an unset one holds DateTime.MinValue
        /// instead of null.
        /// </summary>
        public DateTime DataCompensado { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataVencimento { get; set; }
        public string Documento { get; set; }
        public string Historico { get; set; }
        public string NumControle { get; set; }
        public decimal Valor { get; set; }
        public string Obs { get; set; }
    }

    /// <summary>
    /// Título a receber ou a pagar.
    /// </summary>
    public class Titulos
    {
        /// <summary>
        /// Titulos links to a fiscal document like Lancamentos does, but keeps a planned account in
        /// idContaPrevista rather than idConta and idCaixa.
        /// </summary>
        public int idTitulo { get; set; }
        public int idEmitente { get; set; }

        /// <summary>
        /// "R" a receber; "P" a pagar.
        /// </summary>
        public string RP { get; set; }
        public int idDFiscal { get; set; }
        public int idPessoa { get; set; }
        public int idCentro { get; set; }
        public int idGFinanceiro { get; set; }
        public int idContaPrevista { get; set; }
        public string Documento { get; set; }
        public string Historico { get; set; }
        public string NumControle { get; set; }
        public string BoletoNumeroDocumento { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime Vencimento { get; set; }
        public string Portador { get; set; }
        public decimal Valor { get; set; }
        /// <summary>
        /// Valor and Total are stored separately. The class does not derive one from the other.
        /// </summary>
        public decimal Total { get; set; }
        public string Obs { get; set; }

        #region Cheque

        /// <summary>
        /// The Ck fields describe the cheque when this flag is true. The class itself enforces no
        /// link between them and the flag.
        /// </summary>
        public bool Cheque { get; set; }
        public string CkNumero { get; set; }
        public int CkidBanco { get; set; }
        public string CkTitular { get; set; }
        public string CkCPFCNPJ { get; set; }
        public string ckAgencia { get; set; }
        public string ckNumConta { get; set; }
        public decimal CkTroco { get; set; }

        #endregion Cheque

        #region Cartão

        /// <summary>
        /// idCartao and TarifaCartao go with this flag. Nothing here makes Cartao and Cheque
        /// mutually exclusive.
        /// </summary>
        public bool Cartao { get; set; }
        public int idCartao { get; set; }
        public decimal TarifaCartao { get; set; }

        #endregion Cartão
    }
}
