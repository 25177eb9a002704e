// Stand-in for the outside MDF-e library (MDFe.Classes.Extencoes), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DFe.Utils;
using MDFe.Classes.Informacoes;
using MDFe.Utils.Configuracoes;
using MDFeDoc = MDFe.Classes.Informacoes.MDFe;

namespace MDFe.Classes.Extencoes
{
    public static class ExtMDFe
    {
        /// <summary>Chave de acesso (44 dígitos) dos campos de ide e emit, com o dígito verificador módulo 11.</summary>
        internal static string CalcularChave(MDFeInfMDFe inf)
        {
            var ide = inf.Ide;
            var chave = $"{(int)ide.CUF:D2}{ide.DhEmi:yyMM}{inf.Emit.CNPJ}{(int)ide.Mod:D2}{ide.Serie:D3}{ide.NMDF:D9}{(int)ide.TpEmis:D1}{ide.CMDF:D8}";
            var soma = chave.Reverse().Select((c, i) => (c - '0') * (2 + i % 8)).Sum();
            return chave + (soma % 11 < 2 ? 0 : 11 - soma % 11);
        }

        /// <summary>Calcula a chave (Id e cDV) e assina infMDFe com o certificado da configuração.</summary>
        public static MDFeDoc Assina(this MDFeDoc mdfe)
        {
            var chave = CalcularChave(mdfe.InfMDFe);
            mdfe.InfMDFe.Ide.CDV = chave[43] - '0';
            mdfe.InfMDFe.Id = "MDFe" + chave;
            if (MDFeConfiguracao.Instancia.IsAdicionaQrCode)
                mdfe.InfMDFeSupl = new MDFeInfMDFeSupl { QrCodMDFe = $"https://dfe-portal.svrs.rs.gov.br/mdfe/qrCode?chMDFe={chave}&tpAmb={(int)mdfe.InfMDFe.Ide.TpAmb}" };
            mdfe.Signature = AssinaturaDigital.Assinar(mdfe, mdfe.InfMDFe.Id, MDFeConfiguracao.Instancia.ConfiguracaoCertificado);
            return mdfe;
        }

        /// <summary>Valida o XML contra mdfe_v3.00.xsd da pasta de schemas, lançando as mensagens de erro.</summary>
        public static void Valida(this MDFeDoc mdfe)
        {
            var schema = Path.Combine(MDFeConfiguracao.Instancia.CaminhoSchemas ?? "", "mdfe_v3.00.xsd");
            if (!File.Exists(schema))
                throw new FileNotFoundException($"Schema {schema} não encontrado.", schema);
            var erros = new List<string>();
            var configuracao = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            configuracao.Schemas.Add(null, schema);
            configuracao.ValidationEventHandler += (s, e) => erros.Add(e.Message);
            using (var leitor = XmlReader.Create(new StringReader(FuncoesXml.ClasseParaXmlString(mdfe)), configuracao))
                while (leitor.Read()) { }
            if (erros.Count > 0)
                throw new InvalidOperationException("Erro na validação do MDF-e:\n" + string.Join("\n", erros));
        }

        /// <summary>Grava &lt;chave&gt;-mdfe.xml na pasta CaminhoSalvarXml.</summary>
        public static void SalvarXmlEmDisco(this MDFeDoc mdfe)
        {
            var configuracao = MDFeConfiguracao.Instancia;
            if (configuracao.IsSalvarXml)
                FuncoesXml.ClasseParaArquivoXml(mdfe, Path.Combine(configuracao.CaminhoSalvarXml, mdfe.InfMDFe.Id.Substring(4) + "-mdfe.xml"));
        }
    }
}
