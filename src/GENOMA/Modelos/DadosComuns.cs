using System;
using Auxiliar;

namespace GENOMA.Modelos
{
    /// <summary>
    /// Dados do documento usados no log (pasta Arquivos/Log{ModeloExtenso}/AAAAMM, arquivo número_série).
    /// </summary>
    public class DataDFeLog
    {
        private string modelo;

        public int Numero { get; set; }
        public int Serie { get; set; }
        public DateTime Emissao { get; set; }
        public string ModeloExtenso { get; set; }

        /// <summary>
        /// "55", "65" ou "58"; sem valor, segue ModeloExtenso.
        /// </summary>
        public string Modelo
        {
            get => modelo ?? (ModeloExtenso == "NFCe" ? "65" : ModeloExtenso == "MDFe" ? "58" : "55");
            set => modelo = value;
        }
    }

    public class CodigoCidade
    {
        public long CodigoIBGE { get; set; }
        public override string ToString() => CodigoIBGE.ToString();
    }

    public class EstadoModel
    {
        /// <summary>
        /// Sigla da UF.
        /// </summary>
        public string idEstado { get; set; }

        /// <summary>
        /// Código IBGE da UF.
        /// </summary>
        public int codEstado { get; set; }
    }

    public class Cidade
    {
        public CodigoCidade codCidade { get; set; }
        public string Descricao { get; set; }
        public EstadoModel Estado { get; set; }
    }

    /// <summary>
    /// Local de retirada ou de entrega.
    /// </summary>
    public class LocalRetiradaEntrega
    {
        public string xNome { get; set; }
        public string CPFCNPJ { get; set; }
        public string CPFCNPJ_SemFormatacao => CPFCNPJ.toNumeros();
        public bool EhCpf => CPFCNPJ_SemFormatacao?.Length == 11;
        public bool EhCnpj => CPFCNPJ_SemFormatacao?.Length == 14;
        public string IE { get; set; }
        public string IE_SemFormatacao => IE.toNumeros();
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public Cidade Cidade { get; set; }
        public string CEP { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
    }

    public class DocumentoFiscalObs
    {
        public string xCampo { get; set; }
        public string xTexto { get; set; }
    }

    public enum TipoDFiscalRefNF
    {
        /// <summary>
        /// NF-e ou CT-e, pela chave de acesso.
        /// </summary>
        NFECTE,

        /// <summary>
        /// Nota fiscal modelo 1/1A.
        /// </summary>
        REFNF,

        /// <summary>
        /// Nota fiscal de produtor.
        /// </summary>
        REFECF
    }

    /// <summary>
    /// Documento referenciado por um documento fiscal.
    /// </summary>
    public class DocumentosFiscaisRefNF
    {
        public TipoDFiscalRefNF TipoDoc { get; set; }
        public string ChaveNFe { get; set; }
        public int CodUF { get; set; }

        /// <summary>
        /// AAMM da emissão.
        /// </summary>
        public int AnoMes { get; set; }
        public int Modelo { get; set; }
        public int Serie { get; set; }
        public int NumNF { get; set; }
        public string CPFCNPJ { get; set; }
        public string IE { get; set; }
    }
}
