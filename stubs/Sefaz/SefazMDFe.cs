// Stand-in for SEFAZ's MDF-e web services, which can't be had here, written from WelvaRa's calls; it answers from its records in SefazStandIn.Pasta.
// Records: mdfe/<chave>.xml, one per authorised MDF-e: its retConsSitMDFe (situation, protMDFe, events latest first).
using System;
using System.IO;
using System.Linq;
using DFe.Utils;
using MDFe.Classes.Extencoes;
using MDFe.Classes.Retorno;
using MDFe.Classes.Retorno.MDFeConsultaNaoEncerrado;
using MDFe.Classes.Retorno.MDFeConsultaProtocolo;
using MDFe.Classes.Retorno.MDFeEvento;
using MDFe.Classes.Retorno.MDFeRetRecepcao.Sincrono;
using MDFe.Classes.Retorno.MDFeStatusServico;
using MDFeDoc = MDFe.Classes.Informacoes.MDFe;

namespace Sefaz
{
    public static class SefazMDFe
    {
        public const string Cancelamento = "110111", Encerramento = "110112", InclusaoCondutor = "110114";

        private static string Arquivo(string chave) => SefazStandIn.Registro("mdfe", chave + ".xml");

        private static MDFeRetConsSitMDFe Ler(string chave) =>
            File.Exists(Arquivo(chave)) ? FuncoesXml.ArquivoXmlParaClasse<MDFeRetConsSitMDFe>(Arquivo(chave)) : null;

        public static MDFeRetConsStatServ StatusServico() =>
            new MDFeRetConsStatServ { VerAplic = SefazStandIn.VerAplic, CStat = 107, XMotivo = "Serviço em Operação", DhRecbto = DateTime.Now };

        /// <summary>Recepção síncrona do MDF-e assinado (XML).</summary>
        public static MDFeRetMDFe Autorizar(string xml)
        {
            var mdfe = FuncoesXml.XmlStringParaClasse<MDFeDoc>(xml);
            var chave = mdfe.InfMDFe.Id?.Substring(4) ?? "";
            var ret = new MDFeRetMDFe { TpAmb = mdfe.InfMDFe.Ide.TpAmb, VerAplic = SefazStandIn.VerAplic };
            // Only the signature and the key in Id are checked before authorising, while the SEFAZ
            // service also validates the schema and many business rules, each with its own
            // rejection code.
            if (!AssinaturaDigital.Verificar(xml))
                return Responder(ret, 297, "Rejeição: Assinatura difere do calculado");
            if (mdfe.InfMDFe.Id != "MDFe" + ExtMDFe.CalcularChave(mdfe.InfMDFe))
                return Responder(ret, 502, "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes");
            return SefazStandIn.Travado(() =>
            {
                var registro = Ler(chave);
                if (registro != null)
                    return Responder(ret, 204, $"Rejeição: Duplicidade de MDF-e [nProt:{registro.ProtMDFe.InfProt.NProt}][dhAut:{registro.ProtMDFe.InfProt.ProxyDhRecbto}]");
                ret.ProtMdFe = new MDFeProtMDFe
                {
                    InfProt = new MDFeInfProtMDFe
                    {
                        TpAmb = ret.TpAmb, VerAplic = ret.VerAplic, ChMDFe = chave, DhRecbto = DateTime.Now,
                        NProt = SefazStandIn.NovoProtocolo(int.Parse(chave.Substring(0, 2))),
                        DigVal = mdfe.Signature.SignedInfo.Reference.DigestValue,
                        CStat = 100, XMotivo = "Autorizado o uso do MDF-e"
                    }
                };
                Gravar(chave, new MDFeRetConsSitMDFe { VerAplic = ret.VerAplic, CStat = 100, XMotivo = ret.ProtMdFe.InfProt.XMotivo, ProtMDFe = ret.ProtMdFe });
                return Responder(ret, 100, ret.ProtMdFe.InfProt.XMotivo);
            });
        }

        public static MDFeRetConsSitMDFe ConsultarProtocolo(string chave) =>
            SefazStandIn.Travado(() => Ler(chave)) ?? new MDFeRetConsSitMDFe { VerAplic = SefazStandIn.VerAplic, CStat = 217, XMotivo = "Rejeição: MDF-e não consta na base de dados da SEFAZ" };

        /// <summary>Registra um evento; no cancelamento e no encerramento <paramref name="protocolo"/> deve ser o da autorização.</summary>
        public static MDFeRetEventoMDFe RegistrarEvento(string chave, string tpEvento, string xEvento, int sequencia, string protocolo) =>
            SefazStandIn.Travado(() =>
            {
                var inf = new MDFeRetInfEvento { VerAplic = SefazStandIn.VerAplic, ChMDFe = chave, TpEvento = tpEvento, XEvento = xEvento, NSeqEvento = sequencia, DhRegEvento = DateTime.Now };
                var ret = new MDFeRetEventoMDFe { InfEvento = inf };
                var registro = Ler(chave);
                // The checks run in this order and the first hit wins: unknown key gives 217, the
                // same type and sequence 631, cancelled 218, closed 609, and a wrong protocol 222
                // (not checked for driver inclusion); otherwise the result is 135. SEFAZ applies
                // many more checks to events.
                var (cStat, xMotivo) =
                    registro == null ? (217, "Rejeição: MDF-e não consta na base de dados da SEFAZ")
                    : registro.ProcEventoMDFe.Any(e => e.RetEventoMDFe.InfEvento.TpEvento == tpEvento && e.RetEventoMDFe.InfEvento.NSeqEvento == sequencia) ? (631, "Rejeição: Duplicidade de evento")
                    : registro.CStat == 101 ? (218, "Rejeição: MDF-e já está cancelado na base de dados da SEFAZ")
                    : registro.CStat == 132 ? (609, "Rejeição: MDF-e já está encerrado na base de dados da SEFAZ")
                    : tpEvento != InclusaoCondutor && protocolo != registro.ProtMDFe.InfProt.NProt ? (222, "Rejeição: Protocolo de Autorização de Uso difere do cadastrado")
                    : (135, "Evento registrado e vinculado a MDF-e");
                inf.CStat = cStat;
                inf.XMotivo = xMotivo;
                if (cStat != 135) return ret;
                inf.NProt = SefazStandIn.NovoProtocolo(int.Parse(chave.Substring(0, 2)));
                registro.ProcEventoMDFe.Insert(0, new MDFeProcEventoMDFe { RetEventoMDFe = ret });
                if (tpEvento == Cancelamento) (registro.CStat, registro.XMotivo) = (101, "Cancelamento de MDF-e homologado");
                if (tpEvento == Encerramento) (registro.CStat, registro.XMotivo) = (132, "Encerramento de MDF-e homologado");
                Gravar(chave, registro);
                return ret;
            });

        /// <summary>MDF-e autorizados do CNPJ ainda não cancelados nem encerrados.</summary>
        public static MDFeRetConsMDFeNao ConsultarNaoEncerrados(string cnpj) =>
            SefazStandIn.Travado(() =>
            {
                var ret = new MDFeRetConsMDFeNao { VerAplic = SefazStandIn.VerAplic };
                foreach (var arquivo in Directory.GetFiles(Path.GetDirectoryName(Arquivo("")), "*.xml"))
                {
                    var chave = Path.GetFileNameWithoutExtension(arquivo);
                    var registro = Ler(chave);
                    if (chave.Substring(6, 14) == cnpj && registro.CStat == 100)
                        ret.InfMDFe.Add(new MDFeRetConsMDFeNaoInfMDFe { ChMDFe = chave, NProt = registro.ProtMDFe.InfProt.NProt });
                }
                (ret.CStat, ret.XMotivo) = ret.InfMDFe.Count > 0
                    ? (111, "Consulta não encerrados localizou MDF-e nessa situação")
                    : (112, "Consulta não encerrados não localizou MDF-e nessa situação");
                return ret;
            });

        private static void Gravar(string chave, MDFeRetConsSitMDFe registro) => FuncoesXml.ClasseParaArquivoXml(registro, Arquivo(chave));

        private static MDFeRetMDFe Responder(MDFeRetMDFe ret, int cStat, string xMotivo)
        {
            ret.CStat = cStat;
            ret.XMotivo = xMotivo;
            return ret;
        }
    }
}
