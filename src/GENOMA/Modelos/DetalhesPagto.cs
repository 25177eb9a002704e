using System;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Forma de pagamento de um documento fiscal (detPag).
    /// </summary>
    public class DetalhesPagto
    {
        /// <summary>
        /// tPag da NF-e: 1 dinheiro; 2 cheque; 3 cartão de crédito; 4 cartão de débito; 17/20 PIX; 90 sem pagamento ...
        /// </summary>
        public int tPag { get; set; }
        public bool Dinheiro => tPag == 1;
        public bool Cheque => tPag == 2;
        public bool Credito => tPag == 3;
        public bool Debito => tPag == 4;
        public bool Pix => tPag == 17 || tPag == 20;

        /// <summary>
        /// Demais formas, lançadas em carteira como títulos a receber/pagar.
        /// </summary>
        public bool Carteira => !Dinheiro && !Cheque && !Credito && !Debito && !Pix && tPag != 90;

        public string TipoExtensoEscrita => tPag switch
        {
            1 => "Dinheiro",
            2 => "Cheque",
            3 => "Cartão de Crédito",
            4 => "Cartão de Débito",
            5 => "Crédito Loja",
            10 => "Vale Alimentação",
            11 => "Vale Refeição",
            12 => "Vale Presente",
            13 => "Vale Combustível",
            15 => "Boleto Bancário",
            16 => "Depósito Bancário",
            17 => "PIX Dinâmico",
            18 => "Transferência Bancária",
            19 => "Programa de Fidelidade",
            20 => "PIX Estático",
            90 => "Sem Pagamento",
            _ => "Outros"
        };

        /// <summary>
        /// Valor entregue (inclui o troco).
        /// </summary>
        public decimal vPag { get; set; }
        public decimal Troco { get; set; }

        /// <summary>
        /// Valor que fica com o emitente: vPag - Troco.
        /// </summary>
        public decimal vPagFinal => vPag - Troco;

        public DateTime Vencimento { get; set; }
        public int qtdParcelas { get; set; }
        public string Documento { get; set; }
        public string Portador { get; set; }
        public GFinanceiro GFinanceiro { get; set; }

        /// <summary>
        /// Conta corrente prevista para o recebimento.
        /// </summary>
        public int idCCP { get; set; }

        #region Cheque

        public string ckNumero { get; set; }
        public int ckidBanco { get; set; }
        public string ckTitular { get; set; }
        public string ckCPFCNPJ { get; set; }
        public string ckAgencia { get; set; }
        public string ckNumConta { get; set; }

        #endregion Cheque

        #region Cartão

        public Cartao Cartao { get; set; }
        public string CNPJ_Opc { get; set; }
        public int tBand_Opc { get; set; }
        public string cAut_Opc { get; set; }

        #endregion Cartão

        public override string ToString() => $"{TipoExtensoEscrita} | {vPagFinal:C2}";
    }

    public class Cartao
    {
        public int idCartao { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// Tarifa da administradora.
        /// </summary>
        public decimal Tarifa { get; set; }
        public int idConta { get; set; }
    }

    /// <summary>
    /// Grupo financeiro (plano de contas).
    /// </summary>
    public class GFinanceiro
    {
        public int idGFinanceiro { get; set; }
    }

    public class Duplicata
    {
        public DateTime Vencimento { get; set; }
        public decimal Valor { get; set; }
    }

    public class Caixa
    {
        public int idCaixa { get; set; }
    }

    public class Cfop
    {
        /// <summary>
        /// "E" entrada; "S" saída.
        /// </summary>
        public string Tipo { get; set; }

        /// <summary>
        /// Gera financeiro.
        /// </summary>
        public bool xFinanceiro { get; set; }

        /// <summary>
        /// Movimenta estoque.
        /// </summary>
        public bool xEstoque { get; set; }
    }
}
