/*
 * Holds enums for fiscal document event codes and MDF-e fields. In every member that has a Display
 * attribute, the integer value equals the code written in ShortName, and Description gives a
 * readable Portuguese label. Because the values match the codes, a numeric code can be cast
 * straight to the enum, while code that reads Display metadata can recover the code as text.
 * MDFe_TpTransp carries no Display attributes, so its members expose only their numeric value and
 * XML summaries.
 */
using NFe.Classes.Informacoes.Identificacao.Tipos;
using System.ComponentModel.DataAnnotations;

namespace WelvaRa
{
    public static class EnumsDFe
    {
        /// <summary>
        /// Covers NF-e and NFC-e events, recipient manifestation (the TeMd members), CT-e delivery
        /// proof and export registration. Where an event has a cancellation event, the cancellation
        /// code is the original plus one: 110130 to 110131, 110192 to 110193, 110750 to 110751 and
        /// 610130 to 610131.
        /// </summary>
        public enum DFe_TpEvento
        {
            /*CCe - Carta de Correção*/
            [Display(ShortName = "110110", Description = "Carta de Correção")]
            TeNfeCartaCorrecao = 110110,

            /*Cancelamento*/
            [Display(ShortName = "110111", Description = "Cancelamento")]
            TeNfeCancelamento = 110111,

            /*Cancelamento Substituição*/
            [Display(ShortName = "110112", Description = "Concelamento por Substituição")]
            TeNfeCancelamentoSubstituicao = 110112,

            /*Comprovante de Entrega*/
            [Display(ShortName = "110130", Description = "Comprovante de Entrega da NFe")]
            TeNfeComprovanteDeEntregadaNFe = 110130,

            /*Cancelamento Comprovante de Entrega*/
            [Display(ShortName = "110131", Description = "Cancelamento do Comprovante de Entrega da NFe")]
            TeNfeCancComprovanteDeEntregadaNFe = 110131,

            /// <summary>
            /// This is the only member named for NFC-e; the others in the 110xxx range are named
            /// for NF-e.
            /// </summary>
            [Display(ShortName = "110140", Description = "NFCe EPEC")]
            TeNfceEpec = 110140,

            [Display(ShortName = "110192", Description = "Insucesso na Entrega da NFe")]
            TeNfeInsucessoNaEntregadaNFe = 110192,

            [Display(ShortName = "110193", Description = "Cancelamento do Insucesso na Entrega da NFe")]
            TeNfeCancInsucessoNaEntregadaNFe = 110193,

            /*Conciliação Financeira */
            [Display(ShortName = "110750", Description = "Conciliação Financeira da NFe")]
            TeNfeConciliacaoFinanceiraNFe = 110750,

            /*Cancelamento Conciliação Financeira*/
            [Display(ShortName = "110751", Description = "Cancelamento da Conciliação Financeira da NFe")]
            TeNfeCancConciliacaoFinanceiraNFe = 110751,

            /*Manifestação*/
            [Display(ShortName = "210200", Description = "Confirmação da Operação")]
            TeMdConfirmacaoDaOperacao = 210200,
            /// <summary>
            /// The manifestation codes are 210200, 210210, 210220 and 210240.
            /// </summary>
            [Display(ShortName = "210210", Description = "Ciência da Operação")]
            TeMdCienciaDaOperacao = 210210,
            [Display(ShortName = "210220", Description = "Desconhecimento da Operação")]
            TeMdDesconhecimentoDaOperacao = 210220,
            [Display(ShortName = "210240", Description = "Operação não Realizada")]
            TeMdOperacaoNaoRealizada = 210240,

            /*Comprovante de Entrega do CT-e*/
            [Display(ShortName = "610130", Description = "Comprovante de Entgrega do CTe")]
            ComprovanteEntregaCTe = 610130,

            /// <summary>
            /// This pairs with ComprovanteEntregaCTe as its cancellation, and unlike the NF-e
            /// members, neither name starts with Te.
            /// </summary>
            [Display(ShortName = "610131", Description = "Cancelamento do Comprovante de Entgrega do CTe")]
            CancelamentoComprovanteEntregaCTe = 610131,

            /*Averbação para Exportação*/
            [Display(ShortName = "790700", Description = "Averbação para Exportação")]
            TeMdAverbacaoparaExportacao = 790700,
        }


        #region .: MDF-e Base :.

        #region .: Enums :.

        /// <summary>
        /// Indica o responsável pela contratação do
        /// serviço de transporte
        /// </summary>
        public enum MDFe_RespSeg
        {
            /// <summary>
            /// The values 1 and 2 match the ShortName codes, so a numeric code read for this field
            /// casts directly.
            /// </summary>
            [Display(ShortName = "1", Description = "Emitente do MDF-e")]
            EmitenteDoMDFe = 1,
            [Display(ShortName = "2", Description = "Reponsável pela Contratação")]
            ResponsavelPelaContratacao = 2
        }
        /// <summary>
        /// Tipo de Carga
        /// </summary>
        public enum MDFe_TpCarga
        {
            /// <summary>
            /// Codes 1 to 5 are the base cargo kinds, and 7 to 11 are their hazardous forms at
            /// value plus six; for example, 3 Frigorificada becomes 9 Perigosa Carga Frigorificada.
            /// </summary>
            [Display(ShortName = "1", Description = "Granel Sólido")]
            GranelSolido = 1,
            [Display(ShortName = "2", Description = "Granel Líquido")]
            GranelLiquido = 2,
            [Display(ShortName = "3", Description = "Frigorificada")]
            Frigorificada = 3,
            [Display(ShortName = "4", Description = "Conteninerizada")]
            Conteinerizada = 4,
            [Display(ShortName = "5", Description = "Carga Geral")]
            CargaGeral = 5,
            [Display(ShortName = "6", Description = "Neogranel")]
            Neogranel = 6,
            [Display(ShortName = "7", Description = "Perigosa Granel Sólido")]
            PerigosaGranelSolido = 7,
            [Display(ShortName = "8", Description = "Perigosa Granel Líquido")]
            PerigosaGranelLiquido = 8,
            [Display(ShortName = "9", Description = "Perigosa Carga Frigorificada")]
            PerigosaCargaFrigorificada = 9,
            [Display(ShortName = "10", Description = "Perigosa Carga Conteninerizada")]
            PerigosaCargaConteinerizada = 10,
            [Display(ShortName = "11", Description = "Perigosa Carga Geral")]
            PerigosaCargaGeral = 11,
            /// <summary>
            /// Value 12 comes after the hazardous block and has no hazardous counterpart, so the
            /// plus-six pattern does not apply to it or to 6 Neogranel.
            /// </summary>
            [Display(ShortName = "12", Description = "Granel Pressurizada")]
            GranelPressurizada = 12
        }
        /// <summary>
        /// Tipo de Transportador
        /// </summary>
        public enum MDFe_TpTransp
        {
            /// <summary>
            /// Transportador de carga não própria ou Empresa de Transporte de Cargas / ETC
            /// </summary>
            EmpresaTransporteCarga = 1,
            /// <summary>
            /// Transportador de Carga Própria ou Transportador Autônomo de Carga / TAC
            /// </summary>
            TransportadorAutonomo = 2,
            /// <summary>
            /// Cooperativa de Transporte de Cargas / CTC
            /// </summary>
            CooperativaTransporte = 3
        }

        #endregion .: Enums :.

        #endregion .: MDF-e Base :.
    }
}
