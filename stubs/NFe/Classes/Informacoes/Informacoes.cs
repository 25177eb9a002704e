// Stand-in for the outside NF-e library (NFe.Classes.Informacoes), written from WelvaRa's calls.
using System.Collections.Generic;
using System.Xml.Serialization;
using NFe.Classes.Informacoes.Cobranca;
using NFe.Classes.Informacoes.Destinatario;
using NFe.Classes.Informacoes.Detalhe;
using NFe.Classes.Informacoes.Emitente;
using NFe.Classes.Informacoes.Identificacao;
using NFe.Classes.Informacoes.Observacoes;
using NFe.Classes.Informacoes.Pagamento;
using NFe.Classes.Informacoes.Total;
using NFe.Classes.Informacoes.Transporte;
using Shared.NFe.Classes.Informacoes.InfRespTec;

namespace NFe.Classes.Informacoes
{
    public class infNFe
    {
        [XmlAttribute] public string versao { get; set; }
        [XmlAttribute] public string Id { get; set; }
        public ide ide { get; set; }
        public emit emit { get; set; }
        public dest dest { get; set; }
        public retirada retirada { get; set; }
        public entrega entrega { get; set; }
        [XmlElement("autXML")] public List<autXML> autXML { get; set; }
        [XmlElement("det")] public List<det> det { get; set; }
        public total total { get; set; }
        public transp transp { get; set; }
        public cobr cobr { get; set; }
        [XmlElement("pag")] public List<pag> pag { get; set; }
        public infAdic infAdic { get; set; }
        public exporta exporta { get; set; }
        public infRespTec infRespTec { get; set; }
    }

    public class autXML
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
    }

    public class retirada
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string xNome { get; set; }
        public string xLgr { get; set; }
        public string nro { get; set; }
        public string xCpl { get; set; }
        public string xBairro { get; set; }
        public long cMun { get; set; }
        public string xMun { get; set; }
        public string UF { get; set; }
        public long CEP { get; set; }
        public int? cPais { get; set; }
        public string xPais { get; set; }
        public string fone { get; set; }
        public string email { get; set; }
        public string IE { get; set; }
    }

    public class entrega : retirada
    {
    }

    public class exporta
    {
        public string UFSaidaPais { get; set; }
        public string xLocExporta { get; set; }
        public string xLocDespacho { get; set; }
    }
}
