// Stand-in for the outside DF-e library (DFe.Utils): written from WelvaRa's calls only.
// Documents are written in their portal namespace, on one line, without XML declaration.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DFe.Utils
{
    public static class FuncoesXml
    {
        public static string ClasseParaXmlString<T>(T objeto)
        {
            var serializer = new XmlSerializer(typeof(T));
            var raiz = (XmlRootAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute));
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", raiz?.Namespace ?? "");
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false }))
                serializer.Serialize(writer, objeto, namespaces);
            var xml = sb.ToString();
            const string xsi = "http://www.w3.org/2001/XMLSchema-instance";
            if (!xml.Contains(xsi)) return xml;
            // XmlSerializer writes a null Nullable<T> as xsi:nil; the documents leave it out.
            var doc = XDocument.Parse(xml);
            doc.Descendants().Where(e => (string)e.Attribute(XName.Get("nil", xsi)) == "true").Remove();
            return doc.ToString(SaveOptions.DisableFormatting);
        }

        public static T XmlStringParaClasse<T>(string xml) where T : class
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static void ClasseParaArquivoXml<T>(T objeto, string arquivo)
        {
            var pasta = Path.GetDirectoryName(arquivo);
            if (!string.IsNullOrEmpty(pasta)) Directory.CreateDirectory(pasta);
            File.WriteAllText(arquivo, ClasseParaXmlString(objeto), new UTF8Encoding(false));
        }

        public static T ArquivoXmlParaClasse<T>(string arquivo, bool ignorarOrdenacaoElementos = true) where T : class
        {
            if (!File.Exists(arquivo))
                throw new FileNotFoundException($"Arquivo {arquivo} não encontrado.", arquivo);
            return XmlStringParaClasse<T>(File.ReadAllText(arquivo));
        }
    }
}
