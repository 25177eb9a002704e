// Stand-in for the outside NF-e library (Shared.NFe.Classes.Informacoes.InfRespTec), written from WelvaRa's calls.
namespace Shared.NFe.Classes.Informacoes.InfRespTec
{
    public class infRespTec
    {
        public string CNPJ { get; set; }
        public string xContato { get; set; }
        public string email { get; set; }
        public string fone { get; set; }
    }
}
