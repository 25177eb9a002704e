/*
 * Holds the result returned for an electronic fiscal document: the library NF-e object, local
 * document records, protocol data, code and reason text, and paths to the stored XML and PDF.
 * Status falls back to a value derived from Codigo unless one was set, and StatusWrapper reads and
 * writes that same string as an enum.
 */
using GENOMA.Modelos;
using GENOMA.Modelos.Enums;
using GENOMA.Modelos.Base.Infraestructure.Extensions;
using NFe.Classes.Protocolo;
using System;
using System.IO;

namespace WelvaRa
{
    public class DFeRetorno
    {
        public NFe.Classes.NFe NotaFiscal { get; set; }
        public DocumentosFiscais NF { get; set; }
        public GenomaMDFe MF { get; set; }
        public infProt InfProt { get; set; }
        public DFeRetorno Duplicada { get; set; }

        public int Codigo { get; set; }
        public string Protocolo { get; set; }
        public string DataRegEvento { get; set; }
        public DateTime? Data { get; set; }
        
        private string StatusTemp { get; set; }
        public string Status { 
            get
            {
                if (string.IsNullOrEmpty(StatusTemp))
                {
                    // With no stored status, Codigo 100 or 150 yields "AU", 101 or 151 yields
                    // "CA", and any other code, including the default 0, yields "NF"; assigning an
                    // empty string brings back this derived value.
                    return Codigo == 100 || Codigo == 150 ? "AU" : Codigo == 101 || Codigo == 151 ? "CA" : "NF";
                }
                return StatusTemp;
            }
            set { StatusTemp = value; }
        }
        public string Motivo { get; set; }
        public string Chave { get; set; }
        public EnumsDFe.DFe_TpEvento Evento { get; set; }

        public string VerAplic { get; set; }
        public string PathXML { get; set; }
        /// <summary>
        /// File.Exists returns false for a null or empty path, so these stay false until the paths
        /// are set; each read checks the disk again.
        /// </summary>
        public bool ExisteXML => File.Exists(PathXML);

        public string PathPDF { get; set; }
        public bool ExistePDF => File.Exists(PathPDF);

        public StatusNotasFiscais StatusWrapper
        {
            get => Status.GetEnumByShortName<StatusNotasFiscais>();
            // Setting this stores the enum's short name in StatusTemp, which then overrides the
            // status derived from Codigo.
            set => Status = value.GetDisplayShortName();
        }


        public bool ApenasConsultaStatus { get; set; }

        /// <summary>
        /// Faz o Retorno da Mensagem referente ao protocolo.
        /// </summary>
        public string MensagemProt => $"Código: {Codigo}\n\n{Motivo}\nProtocolo: {Protocolo}";

        /// <summary>
        /// Faz o retorno apenas dos Códigos e Mensagens.
        /// </summary>
        public string Mensagem => $"Código: {Codigo}\n\n{Motivo}";

        public override string ToString() => $"Código: {Codigo} | {Motivo}";
    }
}
