using System.IO;
using System.Text;
using GENOMA.Dal;

namespace GENOMA.BLL
{
    /// <summary>
    /// Any scalar that is not a string yields null, not an empty stream. The text is encoded as
    /// UTF-8 bytes.
    /// </summary>
    public class BLLMDFe
    {
        /// <summary>
        /// XML procMDFe guardado na base, ou null.
        /// </summary>
        public MemoryStream RetornarArquivoXML(int idMDFe) =>
            Banco.Escalar("SELECT arquivoxml FROM mdfe WHERE idmdfe = ?", idMDFe) is string xml ? new MemoryStream(Encoding.UTF8.GetBytes(xml)) : null;
    }
}
