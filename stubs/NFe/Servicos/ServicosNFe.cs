// Stand-in for the outside NF-e library (NFe.Servicos), written from WelvaRa's calls: the NF-e/NFC-e web services, answered by the SEFAZ stand-in (Sefaz.SefazNFe).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using DFe.Classes.Flags;
using DFe.Utils;
using NFe.Classes.Servicos.Consulta;
using NFe.Classes.Servicos.Evento;
using NFe.Classes.Servicos.Inutilizacao;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Status;
using NFe.Classes.Servicos.Tipos;
using NFe.Servicos.Retorno;
using NFe.Utils;
using Sefaz;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Servicos
{
    public sealed class ServicosNFe : IDisposable
    {
        private const string CondicaoUso = "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 " +
            "e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: " +
            "I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; " +
            "II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida.";

        private readonly ConfiguracaoServico _cfg;
        private readonly X509Certificate2 _certificado;

        public ServicosNFe(ConfiguracaoServico cfg, X509Certificate2 certificado = null)
        {
            _cfg = cfg;
            _certificado = certificado;
        }

        public RetornoNfeStatusServico NfeStatusServico()
        {
            Certificado();
            var envio = new consStatServ { versao = Versao(_cfg.VersaoNfeStatusServico), tpAmb = _cfg.tpAmb, cUF = (int)_cfg.cUF, xServ = "STATUS" };
            var (env, ret) = Enviar(envio, $"{DateTime.Now:yyyyMMddHHmmssfff}-sta", SefazNFe.StatusServico);
            return new RetornoNfeStatusServico(env, ret, ret, FuncoesXml.XmlStringParaClasse<retConsStatServ>(ret));
        }

        /// <summary>
        /// In this stub the lot is sent without the schema validation that the library runs when
        /// its configuration asks for it, and the answer comes from the local SefazNFe.Autorizacao.
        /// </summary>
        public RetornoNFeAutorizacao NFeAutorizacao(int idLote, IndicadorSincronizacao indSinc, List<NotaFiscal> nfes)
        {
            Certificado();
            var envio = new enviNFe { versao = Versao(_cfg.VersaoNFeAutorizacao), idLote = idLote.ToString(), indSinc = indSinc, NFe = nfes };
            var (env, ret) = Enviar(envio, $"{idLote}-aut", SefazNFe.Autorizacao);
            return new RetornoNFeAutorizacao(env, ret, ret, FuncoesXml.XmlStringParaClasse<retEnviNFe>(ret));
        }

        public RetornoNfeConsultaProtocolo NfeConsultaProtocolo(string chave)
        {
            Certificado();
            var envio = new consSitNFe { versao = Versao(_cfg.VersaoNfeConsultaProtocolo), tpAmb = _cfg.tpAmb, xServ = "CONSULTAR", chNFe = chave };
            var (env, ret) = Enviar(envio, $"{chave}-sit", SefazNFe.ConsultaProtocolo);
            return new RetornoNfeConsultaProtocolo(env, ret, ret, FuncoesXml.XmlStringParaClasse<retConsSitNFe>(ret));
        }

        public RetornoRecepcaoEvento RecepcaoEventoCancelamento(int idLote, int sequenciaEvento, string protocoloAutorizacao, string chaveNFe, string justificativa, string cpfcnpj) =>
            RecepcaoEvento(idLote, Evento(NFeTipoEvento.TeNfeCancelamento, sequenciaEvento, chaveNFe, cpfcnpj,
                new detEvento { versao = "1.00", descEvento = "Cancelamento", nProt = protocoloAutorizacao, xJust = justificativa }));

        public RetornoRecepcaoEvento RecepcaoEventoCartaCorrecao(int idLote, int sequenciaEvento, string chaveNFe, string correcao, string cpfcnpj) =>
            RecepcaoEvento(idLote, Evento(NFeTipoEvento.TeNfeCartaCorrecao, sequenciaEvento, chaveNFe, cpfcnpj,
                new detEvento { versao = "1.00", descEvento = "Carta de Correcao", xCorrecao = correcao, xCondUso = CondicaoUso }));

        public RetornoNfeInutilizacao NfeInutilizacao(string cnpj, int ano, ModeloDocumento modelo, int serie, int numeroInicial, int numeroFinal, string justificativa)
        {
            var cUF = (int)_cfg.cUF;
            var inut = new inutNFe
            {
                versao = Versao(_cfg.VersaoNfeInutilizacao),
                infInut = new infInutEnv
                {
                    Id = $"ID{cUF:D2}{ano:D2}{cnpj}{(int)modelo:D2}{serie:D3}{numeroInicial:D9}{numeroFinal:D9}",
                    tpAmb = _cfg.tpAmb, xServ = "INUTILIZAR", cUF = cUF, ano = ano, CNPJ = cnpj, mod = modelo,
                    serie = serie, nNFIni = numeroInicial, nNFFin = numeroFinal, xJust = justificativa
                }
            };
            inut.Signature = AssinaturaDigital.Assinar(inut, inut.infInut.Id, Certificado());
            var (env, ret) = Enviar(inut, $"{inut.infInut.Id.Substring(2)}-inu", SefazNFe.Inutilizacao);
            return new RetornoNfeInutilizacao(env, ret, ret, FuncoesXml.XmlStringParaClasse<retInutNFe>(ret));
        }

        /// <summary>
        /// Empty in this stub, whereas the library's Dispose releases the certificate it obtained
        /// for the service.
        /// </summary>
        public void Dispose()
        {
        }

        private evento Evento(NFeTipoEvento tipo, int sequencia, string chave, string cpfcnpj, detEvento detalhe)
        {
            var evento = new evento
            {
                versao = "1.00",
                infEvento = new infEventoEnv
                {
                    Id = $"ID{(int)tipo}{chave}{sequencia:D2}",
                    cOrgao = int.Parse(chave.Substring(0, 2)), tpAmb = _cfg.tpAmb,
                    CNPJ = cpfcnpj.Length == 14 ? cpfcnpj : null, CPF = cpfcnpj.Length == 14 ? null : cpfcnpj,
                    chNFe = chave, dhEvento = DateTimeOffset.Now, tpEvento = tipo, nSeqEvento = sequencia, verEvento = "1.00", detEvento = detalhe
                }
            };
            evento.Signature = AssinaturaDigital.Assinar(evento, evento.infEvento.Id, Certificado());
            return evento;
        }

        private RetornoRecepcaoEvento RecepcaoEvento(int idLote, evento evento)
        {
            var envio = new envEvento { versao = "1.00", idLote = idLote.ToString(), evento = new List<evento> { evento } };
            var (env, ret) = Enviar(envio, $"{evento.infEvento.Id.Substring(2)}-eve", SefazNFe.RecepcaoEvento);
            var retorno = FuncoesXml.XmlStringParaClasse<retEnvEvento>(ret);
            var procEventos = retorno.retEvento?.Select((r, i) => new procEventoNFe { versao = "1.00", evento = envio.evento[i], retEvento = r }).ToList();
            return new RetornoRecepcaoEvento(env, ret, ret, retorno, procEventos);
        }

        // O certificado do cliente (o passado ao serviço ou o da configuração): sem um certificado utilizável a SEFAZ não atende.
        private X509Certificate2 Certificado() =>
            _certificado ?? (_cfg.Certificado ?? throw new InvalidOperationException("Certificado digital não informado na configuração do serviço.")).ObterCertificado();

        /// <summary>
        /// In this stub each request goes to a local function instead of to the SEFAZ web service
        /// over SOAP with the client certificate, as in the library. The XML sent and received is
        /// saved as &lt;nome&gt;-env.xml and &lt;nome&gt;-ret.xml only when SalvarXmlServicos is
        /// set.
        /// </summary>
        private (string envio, string retorno) Enviar<T>(T pedido, string nome, Func<string, string> sefaz)
        {
            var envio = FuncoesXml.ClasseParaXmlString(pedido);
            Salvar($"{nome}-env.xml", envio);
            var retorno = sefaz(envio);
            Salvar($"{nome}-ret.xml", retorno);
            return (envio, retorno);
        }

        private void Salvar(string arquivo, string xml)
        {
            if (!_cfg.SalvarXmlServicos) return;
            Directory.CreateDirectory(_cfg.DiretorioSalvarXml);
            File.WriteAllText(Path.Combine(_cfg.DiretorioSalvarXml, arquivo), xml);
        }

        private static string Versao(VersaoServico versao) => ((int)versao / 100m).ToString("0.00", CultureInfo.InvariantCulture);
    }
}
