// Stand-in for the FastReport DAMDFE renderer of the outside MDF-e library (MDFe.Damdfe.Base), written from WelvaRa's calls.
namespace MDFe.Damdfe.Base
{
    public class ConfiguracaoDamdfe
    {
        public byte[] Logomarca { get; set; }
        public bool DocumentoCancelado { get; set; }
        public bool DocumentoEncerrado { get; set; }
        public string Desenvolvedor { get; set; }
        public bool QuebrarLinhasObservacao { get; set; }
    }
}
