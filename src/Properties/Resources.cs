using System.IO;

namespace WelvaRa.Properties
{
    public static class Resources
    {
        /// <summary>
        /// Layout do DAMDFE em retrato (arquivo .frx embutido na biblioteca).
        /// </summary>
        public static byte[] frxMDFeRetrato
        {
            get
            {
                using var recurso = typeof(Resources).Assembly.GetManifestResourceStream("WelvaRa.Properties.frxMDFeRetrato.frx");
                using var ms = new MemoryStream();
                recurso.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
