using System;
using System.Collections.Generic;
using System.Linq;
using Auxiliar;
using GENOMA.Modelos.Util;

namespace GENOMA.Modelos
{
    public enum AmbienteMDFe
    {
        Producao = 1,
        Homologacao = 2
    }

    public enum TipoEmitenteMDFe
    {
        PrestadorServicoTransporte = 1,
        TerceiroTransportadorCarga = 2
    }

    /// <summary>
    /// Manifesto eletrônico de documentos fiscais (MDF-e, modelo 58, modal rodoviário).
    /// </summary>
    public class GenomaMDFe
    {
        public int idMDFe { get; set; }
        public short Serie { get; set; }
        public int Numero { get; set; }
        public DateTime Emissao { get; set; }
        public AmbienteMDFe TpAmb { get; set; }
        public TipoEmitenteMDFe TpEmit { get; set; }

        /// <summary>
        /// tpTransp: 1 ETC; 2 TAC; 3 CTC; 0 não informado.
        /// </summary>
        public int TpTransp { get; set; }

        /// <summary>
        /// Chave de acesso: cUF, AAMM, CNPJ do emitente, modelo 58, série, número, tpEmis 1, cMDF 99 e dígito verificador.
        /// </summary>
        public string ChaveMDFe
        {
            get
            {
                var chave = $"{EmitentePadrao.codEstado:D2}{Emissao:yyMM}{EmitentePadrao.CNPJ.toNumeros()?.PadLeft(14, '0')}58{Serie:D3}{Numero:D9}1{99:D8}";
                return chave + Verificar.DigitoMod11(chave);
            }
        }

        public DataDFeLog DataLog => new DataDFeLog { Numero = Numero, Serie = Serie, Emissao = Emissao, Modelo = "58", ModeloExtenso = "MDFe" };

        /// <summary>
        /// Código da situação: "MF" não enviado, "PR", "AU", "CA", "EN".
        /// </summary>
        public string Status { get; set; }
        public bool Cancelado => Status == "CA";
        public bool Encerrado => Status == "EN";

        public string ProtAutorizacao { get; set; }
        public DateTime? AutorizacaoData { get; set; }
        public string MotivoCancelamento { get; set; }
        public string ProtCancelamento { get; set; }
        public DateTime? CancelamentoData { get; set; }
        public string ProtEncerramento { get; set; }
        public DateTime? EncerramentoData { get; set; }

        #region Percurso e carga

        public EstadoModel EstadoCarreg { get; set; }
        public EstadoModel EstadoDescar { get; set; }
        public Cidade CidadeCarreg { get; set; }
        public List<MDFePercursos> Percursos { get; set; }
        public string CEPLocalCarrega { get; set; }
        public string CEPLocalDescarrega { get; set; }

        /// <summary>
        /// Tipo da carga (1 a 12) do produto predominante.
        /// </summary>
        public int tpCarga { get; set; }
        public string xProd { get; set; }
        public int NCM { get; set; }
        public string StringNCM => NCM > 0 ? NCM.ToString("D8") : null;

        #endregion Percurso e carga

        #region Veículos e condutores

        public VeiculoMDFe Veiculo { get; set; }
        public VeiculoMDFe Reboque { get; set; }
        public List<MDFeCondutores> Condutores { get; set; }
        public string CIOT_Numero { get; set; }
        public string CIOT_CPFCNPJ { get; set; }
        public SeguroMDFe Seguro { get; set; }

        #endregion Veículos e condutores

        #region Documentos e totais

        public List<MDFeItem> Itens { get; set; }
        public int QtdNFe => Itens?.Count(i => i.DadosChave.Modelo != "57") ?? 0;
        public decimal ValorCargaTotal => Itens?.Sum(i => i.ValorTotal) ?? 0;
        public decimal PesoBrutoTotal => Itens?.Sum(i => i.PesoBruto) ?? 0;

        #endregion Documentos e totais

        public string InfoContribuinte { get; set; }
        public string InfoAdicionais { get; set; }
    }

    /// <summary>
    /// Documento (NF-e ou CT-e) transportado, com o município de descarga.
    /// </summary>
    public class MDFeItem
    {
        public string ChaveNFe { get; set; }
        public Auxiliar.ChaveNFe DadosChave => new Auxiliar.ChaveNFe(ChaveNFe);
        public Cidade Cidade { get; set; }
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Peso bruto em kg.
        /// </summary>
        public decimal PesoBruto { get; set; }
    }

    public class MDFePercursos
    {
        public EstadoModel UF { get; set; }
    }

    public class MDFeCondutores
    {
        public string CPF { get; set; }
        public string Nome { get; set; }
        public string Protocolo { get; set; }
        public DateTime? ProtData { get; set; }
    }

    public class VeiculoMDFe
    {
        public string Placa { get; set; }
        public string RENAVAM { get; set; }
        public EstadoModel UF { get; set; }
        public decimal Tara { get; set; }
        public decimal CapacidadeKG { get; set; }
        public decimal CapacidadeM3 { get; set; }

        /// <summary>
        /// tpRod: 1 truck; 2 toco; 3 cavalo mecânico; 4 VAN; 5 utilitário; 6 outros.
        /// </summary>
        public int TipoRodado { get; set; }

        /// <summary>
        /// tpCar: 0 não aplicável; 1 aberta; 2 fechada/baú; 3 granelera; 4 porta container; 5 sider.
        /// </summary>
        public int TipoCarroceria { get; set; }

        #region Proprietário, quando o veículo não é do emitente

        public bool xNaoProprio { get; set; }
        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public int RNTRC { get; set; }
        public string IE { get; set; }
        public EstadoModel IEUF { get; set; }

        /// <summary>
        /// tpProp: 0 TAC agregado; 1 TAC independente; 2 outros.
        /// </summary>
        public int tpProp { get; set; }

        #endregion Proprietário
    }

    public class SeguroMDFe
    {
        /// <summary>
        /// 1 emitente do MDF-e; 2 responsável pela contratação.
        /// </summary>
        public int RespSeg { get; set; }
        public string CNPJResp { get; set; }
        public string CNPJResp_SemFormatacao => CNPJResp.toNumeros();
        public string XSeg { get; set; }
        public string CNPJXSeg { get; set; }
        public string CNPJXSeg_SemFormatacao => CNPJXSeg.toNumeros();
        public string NApol { get; set; }
        public List<string> Averbacoes { get; set; }
    }

    /// <summary>
    /// MDF-e autorizado e ainda não encerrado, lido da chave.
    /// </summary>
    public class MDFeNaoEncerrado
    {
        public string Chave { get; set; }

        /// <summary>
        /// "MM/AAAA".
        /// </summary>
        public string MesAno { get; set; }
        public int Numero { get; set; }
        public int Serie { get; set; }
        public string Protocolo { get; set; }
    }
}
