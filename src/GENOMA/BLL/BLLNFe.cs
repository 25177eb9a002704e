using System.IO;
using GENOMA.Dal;
using GENOMA.Modelos;
using GENOMA.Modelos.Util;

namespace GENOMA.BLL
{
    public class BLLNFe
    {
        private static readonly string[][] Subpastas =
        [
            ["SchemasNFe"], ["SchemasMDFe"],
            ["Arquivos", "Gerados"], ["Arquivos", "Assinados"],
            ["Arquivos", "tempNFe"], ["Arquivos", "tempNFCe"], ["Arquivos", "tempMDFe"],
            ["Arquivos", "procNFe"], ["Arquivos", "procNFCe"], ["Arquivos", "procMDFe"],
            ["Arquivos", "PDF", "MDFe"]
        ];

        /// <summary>
        /// Prepara a pasta dos XMLs de Config.PastaXML: cria as subpastas em que a biblioteca grava e copia o logo
        /// do emitente para Arquivos/logo.jpg. Sem interface com o usuário, solicitarCaminho não abre seleção de pasta:
        /// sem pasta configurada, devolve null.
        /// </summary>
        public static string PrepararPastaXMLs(bool solicitarCaminho, string logo)
        {
            var pasta = Config.PastaXML;
            if (string.IsNullOrWhiteSpace(pasta))
                return null;
            foreach (var subpasta in Subpastas)
                Directory.CreateDirectory(Path.Combine(pasta, Path.Combine(subpasta)));
            if (File.Exists(logo))
                File.Copy(logo, Path.Combine(pasta, "Arquivos", "logo.jpg"), true);
            return pasta;
        }

        public void IncluirInutilizacao(NFeInutilizacao inutilizacao) => Banco.Inserir("nfeinutilizacao", inutilizacao, null);
    }
}
