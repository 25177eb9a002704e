// Stand-in for SEFAZ's NF-e/NFC-e web services, written from WelvaRa's calls: each answer is computed from the request and the records kept by SefazStandIn.
// Records: nfe/<chave>.xml (protNFe of the authorised note), nfe-evento/<chave>-<tpEvento>-<seq>.xml (procEventoNFe),
// nfe-inut/<CNPJ>-<mod>-<serie>-<inicial>-<final>.xml (retInutNFe).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DFe.Utils;
using NFe.Classes.Informacoes;
using NFe.Classes.Protocolo;
using NFe.Classes.Servicos.Consulta;
using NFe.Classes.Servicos.Evento;
using NFe.Classes.Servicos.Inutilizacao;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Status;
using NFe.Classes.Servicos.Tipos;
using NotaFiscal = NFe.Classes.NFe;

namespace Sefaz
{
    /// <summary>
    /// Answers the NF-e and NFC-e service calls with XML built from each request and from the
    /// authorisation, event and inutilização records kept as files, and checks far fewer rejection
    /// rules than the real SEFAZ services do.
    /// </summary>
    public static class SefazNFe
    {
        /// <summary>
        /// Always answers 107, service in operation, whereas the real status service can also
        /// report the service as stopped (108 or 109).
        /// </summary>
        public static string StatusServico(string xml)
        {
            var pedido = FuncoesXml.XmlStringParaClasse<consStatServ>(xml);
            return FuncoesXml.ClasseParaXmlString(new retConsStatServ
            {
                versao = pedido.versao, tpAmb = pedido.tpAmb, verAplic = SefazStandIn.VerAplic, cStat = 107, xMotivo = "Serviço em Operação",
                cUF = pedido.cUF, dhRecbto = DateTimeOffset.Now
            });
        }

        // Autorização síncrona: lote 104 com o protNFe (100, ou a rejeição 297, 502 ou 204).
        public static string Autorizacao(string xml)
        {
            var pedido = FuncoesXml.XmlStringParaClasse<enviNFe>(xml);
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(xml);
            var notas = documento.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "NFe").ToList();
            var ide = pedido.NFe?.FirstOrDefault()?.infNFe?.ide;
            var retorno = new retEnviNFe
            {
                versao = pedido.versao, tpAmb = ide?.tpAmb ?? default, verAplic = SefazStandIn.VerAplic, cUF = (int)(ide?.cUF ?? default), dhRecbto = DateTimeOffset.Now
            };
            (retorno.cStat, retorno.xMotivo) = (104, "Lote processado");
            // Only the first note of the lote is processed, and the answer is always the
            // synchronous 104 with its protocol; SEFAZ answers an asynchronous lote (indSinc 0)
            // with 103 and a receipt that must be queried later.
            retorno.protNFe = SefazStandIn.Travado(() => Autorizar(pedido.NFe[0], notas[0].OuterXml));
            return FuncoesXml.ClasseParaXmlString(retorno);
        }

        public static string ConsultaProtocolo(string xml)
        {
            var pedido = FuncoesXml.XmlStringParaClasse<consSitNFe>(xml);
            var retorno = new retConsSitNFe
            {
                versao = pedido.versao, tpAmb = pedido.tpAmb, verAplic = SefazStandIn.VerAplic, cUF = int.Parse(pedido.chNFe.Substring(0, 2)),
                dhRecbto = DateTimeOffset.Now, chNFe = pedido.chNFe
            };
            return SefazStandIn.Travado(() =>
            {
                retorno.protNFe = Protocolo(pedido.chNFe);
                if (retorno.protNFe == null)
                    (retorno.cStat, retorno.xMotivo) = (217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
                else
                {
                    retorno.procEventoNFe = Eventos(pedido.chNFe);
                    (retorno.cStat, retorno.xMotivo) = retorno.procEventoNFe.Any(Cancelamento)
                        ? (101, "Cancelamento de NF-e homologado")
                        : (100, "Autorizado o uso da NF-e");
                }
                return FuncoesXml.ClasseParaXmlString(retorno);
            });
        }

        // Lote de eventos (cancelamento, carta de correção): 128 com a resposta de cada evento (135 ou a rejeição).
        public static string RecepcaoEvento(string xml)
        {
            var pedido = FuncoesXml.XmlStringParaClasse<envEvento>(xml);
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(xml);
            var eventos = documento.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "evento").ToList();
            var primeiro = pedido.evento[0].infEvento;
            var retorno = new retEnvEvento
            {
                versao = pedido.versao, idLote = pedido.idLote, tpAmb = primeiro.tpAmb, verAplic = SefazStandIn.VerAplic, cOrgao = primeiro.cOrgao,
                cStat = 128, xMotivo = "Lote de evento processado",
                retEvento = SefazStandIn.Travado(() => pedido.evento.Select((e, i) => Registrar(e, eventos[i].OuterXml)).ToList())
            };
            return FuncoesXml.ClasseParaXmlString(retorno);
        }

        // Inutilização: 102 com a faixa homologada, 256 (número já inutilizado) ou 241 (número já usado por NF-e autorizada).
        public static string Inutilizacao(string xml)
        {
            var pedido = FuncoesXml.XmlStringParaClasse<inutNFe>(xml).infInut;
            var inf = new infInutRet { tpAmb = pedido.tpAmb, verAplic = SefazStandIn.VerAplic, cUF = pedido.cUF, dhRecbto = DateTime.Now };
            return SefazStandIn.Travado(() =>
            {
                var serie = $"{pedido.CNPJ}-{(int)pedido.mod:D2}-{pedido.serie:D3}";
                if (!AssinaturaDigital.Verificar(xml))
                    (inf.cStat, inf.xMotivo) = (297, "Rejeição: Assinatura difere do calculado");
                else if (Registros("nfe", "*.xml").Select(Path.GetFileNameWithoutExtension).Any(chave =>
                             $"{chave.Substring(6, 14)}-{chave.Substring(20, 2)}-{chave.Substring(22, 3)}" == serie &&
                             int.Parse(chave.Substring(25, 9)) >= pedido.nNFIni && int.Parse(chave.Substring(25, 9)) <= pedido.nNFFin))
                    (inf.cStat, inf.xMotivo) = (241, "Rejeição: Um número da faixa já foi utilizado");
                else if (Registros("nfe-inut", serie + "-*.xml").Select(a => Path.GetFileNameWithoutExtension(a).Split('-'))
                             .Any(faixa => int.Parse(faixa[3]) <= pedido.nNFFin && int.Parse(faixa[4]) >= pedido.nNFIni))
                    (inf.cStat, inf.xMotivo) = (256, "Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ");
                else
                {
                    (inf.cStat, inf.xMotivo) = (102, "Inutilização de número homologado");
                    (inf.ano, inf.CNPJ, inf.mod, inf.serie, inf.nNFIni, inf.nNFFin) = (pedido.ano, pedido.CNPJ, pedido.mod, pedido.serie, pedido.nNFIni, pedido.nNFFin);
                    inf.nProt = SefazStandIn.NovoProtocolo(pedido.cUF);
                }
                var retorno = FuncoesXml.ClasseParaXmlString(new retInutNFe { versao = "4.00", infInut = inf });
                if (inf.cStat == 102)
                    File.WriteAllText(SefazStandIn.Registro("nfe-inut", $"{serie}-{pedido.nNFIni:D9}-{pedido.nNFFin:D9}.xml"), retorno);
                return retorno;
            });
        }

        private static protNFe Autorizar(NotaFiscal nfe, string xmlNFe)
        {
            var infNFe = nfe.infNFe;
            var chave = ChaveAcesso(infNFe);
            var inf = new infProt { tpAmb = infNFe.ide.tpAmb, verAplic = SefazStandIn.VerAplic, chNFe = infNFe.Id?.Substring(3), dhRecbto = DateTimeOffset.Now };
            protNFe anterior;
            if (!AssinaturaDigital.Verificar(xmlNFe))
                (inf.cStat, inf.xMotivo) = (297, "Rejeição: Assinatura difere do calculado");
            else if (infNFe.Id != "NFe" + chave || infNFe.ide.cDV != chave[43] - '0')
                (inf.cStat, inf.xMotivo) = (502, "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes");
            else if ((anterior = Protocolo(chave)) != null)
            {
                // A duplicidade leva o protocolo, a data e o digest da autorização anterior.
                (inf.cStat, inf.xMotivo) = (204, $"Rejeição: Duplicidade de NF-e [nProt:{anterior.infProt.nProt}][dhAut:{anterior.infProt.ProxyDhRecbto}]");
                (inf.nProt, inf.dhRecbto, inf.digVal) = (anterior.infProt.nProt, anterior.infProt.dhRecbto, anterior.infProt.digVal);
            }
            else
            {
                (inf.cStat, inf.xMotivo) = (100, "Autorizado o uso da NF-e");
                inf.nProt = SefazStandIn.NovoProtocolo((int)infNFe.ide.cUF);
                inf.digVal = nfe.Signature.SignedInfo.Reference.DigestValue;
                FuncoesXml.ClasseParaArquivoXml(new protNFe { versao = "4.00", infProt = inf }, SefazStandIn.Registro("nfe", chave + ".xml"));
            }
            return new protNFe { versao = "4.00", infProt = inf };
        }

        private static retEvento Registrar(evento evento, string xmlEvento)
        {
            var pedido = evento.infEvento;
            var inf = new infEventoRet { tpAmb = pedido.tpAmb, verAplic = SefazStandIn.VerAplic, cOrgao = pedido.cOrgao, chNFe = pedido.chNFe, dhRegEvento = DateTime.Now };
            // No deadline is checked here, so a cancellation is registered however long after the
            // authorisation it comes, whereas SEFAZ rejects a cancellation sent after its legal
            // deadline.
            var protocolo = Protocolo(pedido.chNFe);
            var registrados = protocolo == null ? new List<procEventoNFe>() : Eventos(pedido.chNFe);
            if (!AssinaturaDigital.Verificar(xmlEvento))
                (inf.cStat, inf.xMotivo) = (297, "Rejeição: Assinatura difere do calculado");
            else if (protocolo == null)
                (inf.cStat, inf.xMotivo) = (217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
            else if (registrados.Any(Cancelamento))
                (inf.cStat, inf.xMotivo) = (218, "Rejeição: NF-e já está cancelada na base de dados da SEFAZ");
            else if (pedido.tpEvento == NFeTipoEvento.TeNfeCancelamento && pedido.detEvento?.nProt != protocolo.infProt.nProt)
                (inf.cStat, inf.xMotivo) = (222, "Rejeição: Protocolo de Autorização de Uso difere do cadastrado");
            else if (registrados.Any(p => p.evento.infEvento.tpEvento == pedido.tpEvento && p.evento.infEvento.nSeqEvento == pedido.nSeqEvento))
                (inf.cStat, inf.xMotivo) = (573, "Rejeição: Duplicidade de Evento");
            else
            {
                (inf.cStat, inf.xMotivo) = (135, "Evento registrado e vinculado a NF-e");
                (inf.tpEvento, inf.xEvento, inf.nSeqEvento) = (pedido.tpEvento, pedido.detEvento?.descEvento, pedido.nSeqEvento);
                inf.nProt = SefazStandIn.NovoProtocolo(pedido.cOrgao);
                FuncoesXml.ClasseParaArquivoXml(new procEventoNFe { versao = "1.00", evento = evento, retEvento = new retEvento { versao = "1.00", infEvento = inf } },
                    SefazStandIn.Registro("nfe-evento", $"{pedido.chNFe}-{(int)pedido.tpEvento}-{pedido.nSeqEvento:D2}.xml"));
            }
            return new retEvento { versao = "1.00", infEvento = inf };
        }

        // Chave de acesso pelos campos da nota: cUF, AAMM, CNPJ, modelo, série, número, tpEmis, cNF e o dígito (módulo 11).
        private static string ChaveAcesso(infNFe inf)
        {
            var ide = inf.ide;
            var chave = $"{(int)ide.cUF:D2}{ide.dhEmi:yyMM}{inf.emit?.CNPJ}{(int)ide.mod:D2}{ide.serie:D3}{ide.nNF:D9}{(int)ide.tpEmis}{ide.cNF?.PadLeft(8, '0')}";
            int soma = 0, peso = 2;
            for (var i = chave.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave[i] - '0') * peso;
            return chave + (soma % 11 < 2 ? 0 : 11 - soma % 11);
        }

        private static protNFe Protocolo(string chave)
        {
            var registro = SefazStandIn.Registro("nfe", chave + ".xml");
            return File.Exists(registro) ? FuncoesXml.ArquivoXmlParaClasse<protNFe>(registro) : null;
        }

        // Os eventos registrados para a chave, o mais recente primeiro.
        private static List<procEventoNFe> Eventos(string chave) =>
            Registros("nfe-evento", chave + "-*.xml").Select(a => FuncoesXml.ArquivoXmlParaClasse<procEventoNFe>(a))
                .OrderByDescending(p => p.retEvento.infEvento.dhRegEvento).ThenByDescending(p => p.retEvento.infEvento.nProt).ToList();

        private static bool Cancelamento(procEventoNFe p) => p.evento.infEvento.tpEvento == NFeTipoEvento.TeNfeCancelamento;

        private static IEnumerable<string> Registros(string tipo, string padrao) =>
            Directory.CreateDirectory(Path.Combine(SefazStandIn.Pasta, tipo)).GetFiles(padrao).Select(f => f.FullName);
    }
}
