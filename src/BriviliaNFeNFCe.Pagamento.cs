/*
 * Maps one payment entry from the application's payment model onto the NF-e/NFC-e detPag element,
 * logging it first through the DFe event hub. A card group is attached only for certain payment
 * codes, and its CNPJ, brand and authorization code are filled for a narrower subset of those.
 */
using NFe.Classes;
using NFe.Servicos;
using NFe.Utils;
using NFe.Utils.NFe;
using NFe.Classes.Informacoes;
using NFe.Classes.Informacoes.Cobranca;
using NFe.Classes.Informacoes.Detalhe;
using NFe.Classes.Informacoes.Emitente;
using NFe.Classes.Informacoes.Identificacao;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NFe.Classes.Informacoes.Observacoes;
using NFe.Classes.Informacoes.Pagamento;
using NFe.Classes.Informacoes.Total;
using NFe.Classes.Informacoes.Transporte;
using NFe.Classes.Protocolo;

using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Net.Security;
using Auxiliar;
using GENOMA.Modelos;
using static WelvaRa.EnumsDFe;
using System.Data.Odbc;

namespace WelvaRa
{
    public partial class BriviliaNFeNFCe
    {
        #region .: NFe - NFCe :.


        detPag MapPayment(DetalhesPagto itemPag)
        {
            DFeEventHub.RaiseLogDFe(this, FiscalDocument.DataLog, $"Obtendo informações do pagamento: {itemPag.TipoExtensoEscrita} | Valor: {itemPag.vPagFinal:C2}", false);
            detPag x = new detPag();
            // The integer code is cast straight to FormaPagamento with no range check, so it must
            // already follow that enum's numbering.
            x.tPag = (FormaPagamento)itemPag.tPag;
            x.vPag = itemPag.vPag;

            // Codes 3, 4 and 17 get a card group marked as not integrated; any other code leaves
            // card null.
            if (new[] { 3, 4, 17 }.Contains(itemPag.tPag))
            {
                x.card = new card();
                x.card.tpIntegra = TipoIntegracaoPagamento.TipNaoIntegrado;

                // Only codes 3 and 4 copy the optional CNPJ, brand and authorization fields, so
                // for 17 they stay unset; Trim and toSoLetrasNumeros are called on them directly,
                // so these values are expected to be present for these codes.
                if (new[] { 3, 4 }.Contains(itemPag.tPag))
                {
                    x.card.CNPJ = itemPag.CNPJ_Opc.toSoLetrasNumeros();
                    x.card.tBand = (BandeiraCartao)itemPag.tBand_Opc;
                    x.card.cAut = itemPag.cAut_Opc.Trim();
                }
            }

            return x;
        }

        #endregion .: NFe - NFCe :.
    }
}
