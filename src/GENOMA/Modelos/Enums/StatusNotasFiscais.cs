/*
 * Lists the fiscal document situations. Each member's Display ShortName is the two-letter code
 * kept in DocumentosFiscais.Status and resolved back by StatusWrapper.
 */
using System.ComponentModel.DataAnnotations;

namespace GENOMA.Modelos.Enums
{
    /// <summary>
    /// Situação de um documento fiscal; ShortName é o código gravado em Status.
    /// </summary>
    public enum StatusNotasFiscais
    {
        /// <summary>
        /// No member has an explicit number, so the values run 0 to 6 in declaration order.
        /// Inserting a member shifts every later value.
        /// </summary>
        [Display(ShortName = "NF", Name = "Não Finalizada")]
        NaoFinalizada,

        [Display(ShortName = "MF", Name = "MDF-e Não Enviado")]
        MDFeNaoEnviado,

        [Display(ShortName = "PR", Name = "Em Processamento")]
        EmProcessamento,

        [Display(ShortName = "AU", Name = "Autorizada")]
        Autorizada,

        [Display(ShortName = "DF", Name = "Cancelamento no Depto. Financeiro")]
        DeptaFinanceiro,

        [Display(ShortName = "CA", Name = "Cancelada")]
        Cancelada,

        [Display(ShortName = "EN", Name = "Encerrada")]
        Encerrada
    }
}
