// Stand-in for the outside NF-e library (NFe.Utils.NFe): signing and schema check of an NF-e, written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DFe.Utils;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Utils.NFe
{
    public static class ExtNFe
    {
        // Assina o infNFe com o certificado de ConfiguracaoServico.Instancia.
        public static NotaFiscal Assina(this NotaFiscal nfe)
        {
            var certificado = ConfiguracaoServico.Instancia.Certificado ?? throw new InvalidOperationException("Certificado digital não configurado.");
            nfe.Signature = AssinaturaDigital.Assinar(nfe, nfe.infNFe.Id, certificado);
            return nfe;
        }

        // Valida o XML da NF-e com nfe_v4.00.xsd da pasta de schemas; lança as mensagens da validação.
        public static void Valida(this NotaFiscal nfe)
        {
            var schema = Path.Combine(ConfiguracaoServico.Instancia.DiretorioSchemas ?? "", "nfe_v4.00.xsd");
            if (!File.Exists(schema))
                throw new FileNotFoundException($"Schema {schema} não encontrado.", schema);
            var erros = new List<string>();
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, schema);
            settings.ValidationEventHandler += (s, e) => erros.Add(e.Message);
            using (var reader = XmlReader.Create(new StringReader(FuncoesXml.ClasseParaXmlString(nfe)), settings))
                while (reader.Read()) { }
            if (erros.Count > 0)
                throw new InvalidOperationException("Erro na validação do XML: " + string.Join(Environment.NewLine, erros));
        }
    }
}
