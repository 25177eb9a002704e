/*
 * Builds, sends and tracks MDF-e documents against the SEFAZ web services through the MDFe
 * library, then reports every step through DFeEventHub as log lines and DFeRetorno results. Each
 * public operation first calls CarregarConfiguracoesMDFe, which fills the library's shared
 * MDFeConfiguracao singleton from the default emitter. It then builds either a full MDFe object
 * (ObterMDFe) or a minimal one carrying only key, CNPJ and UF for events, calls one service, and
 * maps the returned status code onto MF's status and protocol fields. On authorization, Enviar
 * calls ArquivoXMLRecibo, which merges the SEFAZ response with the signed XML left in the temp
 * folder into a procMDFe file under a monthly folder. GerarPDFdoDAMDFe later reads that same file.
 * For some codes Cancelar and Encerrar fall back to Consultar.
 */
using DFe.Classes.Flags;
using DFe.Utils;
using GENOMA.BLL;
using GENOMA.Modelos.Base.Infraestructure.Extensions;
using MDFe.Classes.Extencoes;
using MDFe.Classes.Flags;
using MDFe.Classes.Informacoes;
using MDFe.Classes.Retorno;
using MDFe.Classes.Retorno.MDFeConsultaNaoEncerrado;
using MDFe.Classes.Retorno.MDFeConsultaProtocolo;
using MDFe.Classes.Retorno.MDFeEvento;
using MDFe.Classes.Retorno.MDFeRetRecepcao.Sincrono;
using MDFe.Classes.Retorno.MDFeStatusServico;
using MDFe.Damdfe.Base;
using MDFe.Damdfe.Fast;
using MDFe.Servicos.ConsultaNaoEncerradosMDFe;
using MDFe.Servicos.ConsultaProtocoloMDFe;
using MDFe.Servicos.EventosMDFe;
using MDFe.Servicos.RecepcaoMDFe;
using MDFe.Servicos.StatusServicoMDFe;
using MDFe.Utils.Configuracoes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using WelvaRa.Properties;
using Modelos = GENOMA.Modelos;

namespace WelvaRa
{
    public class BriviliaMDFe
    {
        /// <summary>
        /// Caminho principal onde ficam os "Schemas", "Arquivos", ...
        /// </summary>
        private static string DiretorioPrincipal
        {
            get
            {
                // Path.Combine with a single argument returns it unchanged, so this is just the
                // configured principal folder. When that folder is missing,
                // Utils.CaminhoPadrao(true) is called and, if it returns true, the same configured
                // path is returned; otherwise the getter yields an empty string and every derived
                // folder below is combined from it.
                string caminho = System.IO.Path.Combine(Modelos.Util.Config.GetDFeFileDirectories.Principal);
                if (System.IO.Directory.Exists(caminho))
                    return caminho;
                else if (Utils.CaminhoPadrao(true))
                    return System.IO.Path.Combine(Modelos.Util.Config.GetDFeFileDirectories.Principal);
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Diretorio onde ficam os Schemas da SEFAZ
        /// </summary>
        private static string DiretorioSchemas => Path.Combine(DiretorioPrincipal, "SchemasMDFe");

        /// <summary>
        /// Diretorio onde ficam os arquivos XML de envio e respotas da SEFAZ
        /// </summary>
        private static string DiretorioArquivos => Path.Combine(DiretorioPrincipal, "Arquivos");


        /// <summary>
        /// Diretorio onde ficam os arquivos do MDF-e enviados no processo de Envio, ConsultarReciboLote, ...
        /// </summary>
        private static string DiretorioTemp => Path.Combine(DiretorioArquivos, "tempMDFe");

        /// <summary>
        /// Diretório de log's da biblioteca de MDF-e
        /// </summary>
        private static string DiretorioLog => Path.Combine(DiretorioArquivos, "LogMDFe");

        /// <summary>
        /// Diretório onde ficam os arquivos xml do MDF-e protocolados pela SEFAZ
        /// </summary>
        private static string DiretorioProc => Path.Combine(DiretorioArquivos, "procMDFe");

        /// <summary>
        /// Diretório onde ficam os arquivos de DAMDFE emitidos
        /// </summary>
        private static string DiretorioPdf => System.IO.Path.Combine(DiretorioArquivos, "PDF", "MDFe");

        /// <summary>
        /// Manifest being processed, given to the constructor and updated in place with status,
        /// protocols and dates as SEFAZ answers. It may be null: ConsultarStatusServico and
        /// ListarNaoEncerrados work without it, and Consultar and Encerrar do too when key and
        /// protocol are passed explicitly. The other operations dereference it.
        /// </summary>
        private GENOMA.Modelos.GenomaMDFe MF { get; set; }

        /// <summary>
        /// Used only by GerarPDFdoDAMDFe, to fetch the stored procMDFe XML by idMDFe when the file
        /// is not on disk.
        /// </summary>
        private readonly BLLMDFe ObjMDFe = new BLLMDFe();

        /// <summary>
        /// The manifest is optional so that status queries and the open-manifest listing can run
        /// without one.
        /// </summary>
        public BriviliaMDFe(GENOMA.Modelos.GenomaMDFe mf = null)
        {
            this.MF = mf;
        }

        #region [ ESTÁTICOS ]

        /// <summary>
        /// Criar arquivo XML do Retorno/Resposta do Envio.
        /// </summary>
        /// <param name="retMDFe">Retorno/Resposta do Envio</param>
        /// <returns>Retorna os caminhos do arquivo XML do Retorno/Resposta do Envio</returns>
        private string ArquivoXMLRecibo(MDFeRetMDFe retMDFe)
        {
            // Protocolled files go into a folder named by MF.Emission formatted as four-digit year
            // followed by two-digit month, under DiretorioProc. The folder is created on first
            // use.
            string pathMensal = System.IO.Path.Combine(DiretorioProc, String.Format("{0:yyyyMM}", MF.Emissao));
            if (!System.IO.Directory.Exists(pathMensal)) System.IO.Directory.CreateDirectory(pathMensal);
            // Writes the raw synchronous reception response as "<key>-pro-rec.xml".
            // MontarXmlProtocolado reads it back right away to extract the protMDFe node.
            string arqXMLRecibo = System.IO.Path.Combine(pathMensal, MF.ChaveMDFe + "-pro-rec.xml");
            DFe.Utils.FuncoesXml.ClasseParaArquivoXml<MDFeRetMDFe>(retMDFe, arqXMLRecibo);

            // Expects the signed manifest that ObterMDFe saved to disk, since CaminhoSalvarXml
            // points to DiretorioTemp. If that file is absent, MontarXmlProtocolado fails and this
            // method throws.
            string arqXMLMDFe = System.IO.Path.Combine(DiretorioTemp, MF.ChaveMDFe + "-mdfe.xml");
            // The merged result is named "<key>-procMDFe.xml". GerarPDFdoDAMDFe builds the same
            // name by default, so the two must stay in step.
            string arqXMLRetorn = System.IO.Path.Combine(pathMensal, MF.ChaveMDFe + "-procMDFe.xml");
            var resultado = MontarXmlProtocolado(arqXMLRecibo, arqXMLMDFe);
            if (resultado.Item1)
            {
                // Opening with append false overwrites any earlier procMDFe for the same key
                // instead of adding to it.
                using (var file = new StreamWriter(arqXMLRetorn, false))
                    file.WriteLine(resultado.Item2);
            }
            else
            {
                // A merge failure is logged and then raised, so Enviar's catch logs it a second
                // time and rethrows. The authorized status already set on MF stays set.
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, resultado.Item2, false);

                throw new Exception(resultado.Item2);
            }
            return arqXMLRetorn;
        }
        /// <summary>
        /// Montar arquiv XML Protocolado
        /// </summary>
        /// <param name="xmlRec">Arquivo XML - Response</param>
        /// <param name="xmlMDF">Composição do arquivo MDF-e</param>
        /// <returns>[Bool] O resultado e [string] o conteúdo do MDF-e</returns>
        public Tuple<bool, string> MontarXmlProtocolado(string xmlRec, string xmlMDF)
        {
            try
            {
                // Wraps the response in a synthetic <Ini> element so it can be parsed as one
                // document even if more content follows. The manifest text is placed inside a
                // fixed mdfeProc root, and the protMDFe node taken from the response is appended
                // after it.
                var xProt = new StringBuilder();
                xProt.Append("<Ini>");
                using (var sr = new StreamReader(xmlRec))
                {
                    // Only the first line of each file is read, so both XML files must be
                    // serialized on a single line. Anything after the first line break is lost.
                    xProt.Append(sr.ReadLine());
                    sr.Dispose();
                }
                xProt.Append("</Ini>");

                var xMDF = new StringBuilder();
                // The root is written as literal text with version 3.00, matching the Versao300
                // layout set in CarregarConfiguracoesMDFe.
                xMDF.Append("<mdfeProc versao =\"3.00\" xmlns=\"http://www.portalfiscal.inf.br/mdfe\">");
                using (var sr = new StreamReader(xmlMDF))
                {
                    xMDF.Append(sr.ReadLine());
                    sr.Dispose();
                }

                var doc = new XmlDocument();
                // If the first line is not well-formed XML, LoadXml throws. The catch below then
                // turns that into a false result with the parser message.
                doc.LoadXml(xProt.ToString());

                // ChildNodes[0] is the synthetic <Ini> and its first child is the response root.
                // Only that root's direct children are scanned, so a protMDFe nested any deeper
                // would not be found.
                foreach (XmlNode node in doc.ChildNodes[0].ChildNodes[0].ChildNodes)
                {
                    // Every direct child named protMDFe is appended. When there is none, the
                    // result is the manifest alone, closed by </mdfeProc>.
                    if (node.Name == "protMDFe")
                        xMDF.Append(node.OuterXml);
                }
                xMDF.Append("</mdfeProc>");
                if (!string.IsNullOrEmpty(xMDF.ToString()))
                    return new Tuple<bool, string>(true, xMDF.ToString());
                return new Tuple<bool, string>(false, "Não foi possível montar o MDF-e DB");
            }
            catch (Exception ex)
            {
                // Any exception becomes a false result whose message begins with an HTML line
                // break. Callers decide whether to throw.
                return new Tuple<bool, string>(false, @"Não foi possível montar a MDF-e DB:<br/>" + ex.Message);
            }
        }

        /// <summary>
        /// Carregar as configurações a ser utilizadas no processo de emissão
        /// </summary>
        static void CarregarConfiguracoesMDFe()
        {
            // Certificate bytes come from the default emitter. When bytes are present, the A1
            // file-in-memory mode with the stored password is used; when they are null, the
            // library looks the certificate up in the machine store by serial number instead.
            var cert = Modelos.Util.EmitentePadrao.Certificado.ObterCertificado();

            // Cache is disabled, so the certificate is loaded again on each use rather than kept
            // between calls.
            MDFeConfiguracao.Instancia.ConfiguracaoCertificado = new ConfiguracaoCertificado
            {
                TipoCertificado = cert != null ? TipoCertificado.A1ByteArray : TipoCertificado.A1Repositorio,
                Senha = cert != null ? Modelos.Util.EmitentePadrao.SenhaCertificado : String.Empty,
                ArrayBytesArquivo = cert,
                ManterDadosEmCache = false,
                Serial = cert == null ? Modelos.Util.EmitentePadrao.NoSerieCertificado : String.Empty
            };

            // Schemas, the XML save folder and the emitter data all come from static paths and the
            // global default emitter. Because the configuration is a process-wide singleton,
            // whichever operation ran last determines what the library uses.
            MDFe.Utils.Configuracoes.MDFeConfiguracao.Instancia.CaminhoSchemas = DiretorioSchemas;

            // Enabling IsSalvarXml with this path is what leaves "<key>-mdfe.xml" in the temp
            // folder for ArquivoXMLRecibo and the contingency branch of Enviar.
            MDFeConfiguracao.Instancia.CaminhoSalvarXml = DiretorioTemp;

            MDFeConfiguracao.Instancia.IsSalvarXml = true;

            MDFeConfiguracao.Instancia.VersaoWebService.VersaoLayout = VersaoServico.Versao300;

            //Define o ambiente que será utilizado. 1 - Produção; 2 - Homologação;
            MDFeConfiguracao.Instancia.VersaoWebService.TipoAmbiente = (Modelos.Util.EmitentePadrao.mdfeConfig.tpAmb == 1 ? TipoAmbiente.Producao : TipoAmbiente.Homologacao);

            // The emitter's numeric state code is cast straight to the Estado enum, so it must
            // match one of that enum's values.
            MDFeConfiguracao.Instancia.VersaoWebService.UfEmitente = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;

            // One timeout value is applied to every web service call made through this
            // configuration.
            MDFeConfiguracao.Instancia.VersaoWebService.TimeOut = 10000;

            // Enables the QR code on generated documents.
            MDFeConfiguracao.Instancia.IsAdicionaQrCode = true;
        }
        #endregion

        /// <summary>
        /// Consultar o Status da SEFAZ
        /// </summary>
        public void ConsultarStatusServico()
        {
            try
            {
                // Needs no manifest; MF?.DataLog tolerates a null MF.
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Consultando Status da SEFAZ para MDF-e. Aguarde...", false);
                CarregarConfiguracoesMDFe();

                var servicoMDFeStatusServico = new ServicoMDFeStatusServico();
                // The service reports its answer as a status code and reason, and both are only
                // logged.
                MDFeRetConsStatServ retorno = servicoMDFeStatusServico.MDFeStatusServico();

                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{ retorno.CStat} - { retorno.XMotivo}", false);
            }
            catch (Exception ex)
            {
                // Unlike the other operations, failures here are only logged and not rethrown, so
                // callers cannot detect them by exception.
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{ex.Message}", false);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when MF.Percursos is null or empty, so the route
        /// element is left out. Otherwise it makes one entry per route state, in list order,
        /// through CriarInfPercurso.
        /// </summary>
        private List<MDFeInfPercurso> ObterPercurso => MF.Percursos?.Any() != true ? null : MF.Percursos?.Select(percurso => this.CriarInfPercurso(percurso))?.ToList();

        /// <summary>
        /// Montar, assinar e validar o MDF-e
        /// </summary>
        private MDFe.Classes.Informacoes.MDFe ObterMDFe()
        {
            // Builds the complete manifest from MF and the global default emitter, then signs it,
            // validates it against the schemas and writes it to the temp folder. Any of these
            // steps may throw, and Enviar's catch handles that.
            var mdfe = new MDFe.Classes.Informacoes.MDFe();
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Configurando seção IDE...", false);
            mdfe.InfMDFe.Ide.CUF = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;
            // The environment written into the document comes from MF.TpAmb. The service endpoint
            // environment comes separately from the emitter's tpAmb in CarregarConfiguracoesMDFe,
            // so the two are set independently.
            mdfe.InfMDFe.Ide.TpAmb = (MF.TpAmb == Modelos.AmbienteMDFe.Homologacao ? TipoAmbiente.Homologacao : TipoAmbiente.Producao);
            mdfe.InfMDFe.Ide.TpEmit = (MF.TpEmit == Modelos.TipoEmitenteMDFe.TerceiroTransportadorCarga ? MDFeTipoEmitente.TransportadorCargaPropria : MDFeTipoEmitente.PrestadorServicoDeTransporte);
            mdfe.InfMDFe.Ide.Mod = DFe.Classes.Flags.ModeloDocumento.MDFe;
            mdfe.InfMDFe.Ide.Serie = MF.Serie;
            mdfe.InfMDFe.Ide.NMDF = MF.Numero;
            mdfe.InfMDFe.Ide.CMDF = 99;
            mdfe.InfMDFe.Ide.Modal = MDFeModal.Rodoviario;
            mdfe.InfMDFe.Ide.DhEmi = MF.Emissao;
            mdfe.InfMDFe.Ide.TpEmis = MDFeTipoEmissao.Normal;
            mdfe.InfMDFe.Ide.ProcEmi = MDFeIdentificacaoProcessoEmissao.EmissaoComAplicativoContribuinte;
            mdfe.InfMDFe.Ide.VerProc = "201910";

            mdfe.InfMDFe.Ide.UFIni = (DFe.Classes.Entidades.Estado)MF.EstadoCarreg.codEstado;
            mdfe.InfMDFe.Ide.UFFim = (DFe.Classes.Entidades.Estado)MF.EstadoDescar.codEstado;
            // TpTransp is only written when it is greater than zero; zero leaves the tag absent
            // from the XML.
            if (MF.TpTransp > 0) // Se N for de operação própria, a TAG deve ser exibida no XML.
                mdfe.InfMDFe.Ide.TpTransp = (MDFeTpTransp)MF.TpTransp;

            // Only one loading municipality is added, taken from MF.CidadeCarreg.
            mdfe.InfMDFe.Ide.InfMunCarrega.Add(new MDFeInfMunCarrega { CMunCarrega = MF.CidadeCarreg.codCidade.ToString(), XMunCarrega = MF.CidadeCarreg.Descricao });

            // A null route means a manifest whose start and end states need no states in between.
            mdfe.InfMDFe.Ide.InfPercurso = ObterPercurso;
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Seção IDE configurada.", false);

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Carregando dados do emitente...", false);

            // Formatting characters are stripped from CNPJ and IE so that only digits reach the
            // XML.
            mdfe.InfMDFe.Emit.CNPJ = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.CNPJ);
            mdfe.InfMDFe.Emit.IE = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.IE);
            mdfe.InfMDFe.Emit.XNome = Modelos.Util.EmitentePadrao.RazaoSocial;
            mdfe.InfMDFe.Emit.XFant = Modelos.Util.EmitentePadrao.NomeFantasia;
            mdfe.InfMDFe.Emit.EnderEmit.XLgr = Modelos.Util.EmitentePadrao.Logradouro;
            mdfe.InfMDFe.Emit.EnderEmit.Nro = Modelos.Util.EmitentePadrao.Numero;

            // The complement is only set when present, so an empty value does not produce an empty
            // element.
            if (!String.IsNullOrEmpty(Modelos.Util.EmitentePadrao.Complemento))
                mdfe.InfMDFe.Emit.EnderEmit.XCpl = Modelos.Util.EmitentePadrao.Complemento;

            mdfe.InfMDFe.Emit.EnderEmit.XBairro = Modelos.Util.EmitentePadrao.Bairro;
            mdfe.InfMDFe.Emit.EnderEmit.CMun = Modelos.Util.EmitentePadrao.CodCidade.CodigoIBGE;
            mdfe.InfMDFe.Emit.EnderEmit.XMun = Modelos.Util.EmitentePadrao.Cidade;
            // long.Parse accepts digits only, so the emitter CEP must already be stored without a
            // hyphen or it throws FormatException.
            mdfe.InfMDFe.Emit.EnderEmit.CEP = long.Parse(Modelos.Util.EmitentePadrao.CEP);
            mdfe.InfMDFe.Emit.EnderEmit.UF = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;

            mdfe.InfMDFe.Emit.EnderEmit.Fone = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.Fone);
            mdfe.InfMDFe.Emit.EnderEmit.Email = Modelos.Util.EmitentePadrao.Email;

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Emitente configurado.", false);

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Configurando modal rodoviário...", false);

            MDFeProp proprietario = null;
            // An owner block is only built when the vehicle is marked as not owned. For owned
            // vehicles Prop stays null and is left out.
            if (MF.Veiculo.xNaoProprio)
            {
                proprietario = new MDFeProp();
                // Chooses between CNPJ and CPF by the length of the formatted text. A formatted
                // CPF such as "000.000.000-00" has 14 characters and goes to CPF, while a
                // formatted CNPJ "00.000.000/0000-00" has 18 characters and goes to CNPJ.
                if (MF.Veiculo.CPFCNPJ.Length > 14)
                    proprietario.CNPJ = Auxiliar.Converter.toNumeros(MF.Veiculo.CPFCNPJ);
                else
                    proprietario.CPF = Auxiliar.Converter.toNumeros(MF.Veiculo.CPFCNPJ);
                proprietario.XNome = MF.Veiculo.Nome;
                // RNTRC is zero-padded to eight digits, so 1234 becomes "00001234".
                proprietario.RNTRC = MF.Veiculo.RNTRC.ToString("D8");
                proprietario.IE = Auxiliar.Converter.toNumeros(MF.Veiculo.IE);
                proprietario.UF = (DFe.Classes.Entidades.Estado)MF.Veiculo.IEUF.codEstado;
                proprietario.MDFeTpProp = (MDFeTpProp)MF.Veiculo.tpProp;
            }

            List<MDFeVeicReboque> listReboques = null;
            // At most one trailer is sent, and only when MF.Reboque is set. Otherwise VeicReboque
            // stays null.
            if (MF.Reboque != null)
            {
                MDFeProp proprietarioReboque = null;
                if (MF.Reboque.xNaoProprio)
                {
                    proprietarioReboque = new MDFeProp();
                    if (MF.Reboque.CPFCNPJ.Length > 14)
                        proprietarioReboque.CNPJ = Auxiliar.Converter.toNumeros(MF.Reboque.CPFCNPJ);
                    else
                        proprietarioReboque.CPF = Auxiliar.Converter.toNumeros(MF.Reboque.CPFCNPJ);
                    proprietarioReboque.XNome = MF.Reboque.Nome;
                    proprietarioReboque.RNTRC = MF.Reboque.RNTRC.ToString("D8");
                    proprietarioReboque.IE = Auxiliar.Converter.toNumeros(MF.Reboque.IE);
                    proprietarioReboque.UF = (DFe.Classes.Entidades.Estado)MF.Reboque.IEUF.codEstado;
                    proprietarioReboque.MDFeTpProp = (MDFeTpProp)MF.Reboque.tpProp;
                }

                // The (int) casts below truncate toward zero, so a tare of 1500.9 is sent as 1500.
                // The same holds for the traction vehicle.
                listReboques = new List<MDFeVeicReboque>
                    {
                         new MDFeVeicReboque
                         {
                             Placa = MF.Reboque.Placa,
                             RENAVAM = !string.IsNullOrEmpty(MF.Reboque.RENAVAM) ? MF.Reboque.RENAVAM : null,
                             UF = (DFe.Classes.Entidades.Estado)MF.Reboque.UF.codEstado,
                             Tara = (int)MF.Reboque.Tara,
                             CapM3 = (int)MF.Reboque.CapacidadeM3,
                             CapKG = (int)MF.Reboque.CapacidadeKG,
                             TpCar = (MDFeTpCar)MF.Reboque.TipoCarroceria,
                             Prop = proprietarioReboque,
                        }
                    };
            }

            // Every conductor in MF.Condutores is sent with digits-only CPF. An empty collection
            // yields an empty list, not null.
            List<MDFeCondutor> listCondutores = new List<MDFeCondutor>();
            foreach (var item in MF.Condutores)
            {
                var condutor = new MDFeCondutor();
                condutor.CPF = Auxiliar.Converter.toNumeros(item.CPF);
                condutor.XNome = item.Nome;
                listCondutores.Add(condutor);
            }

            List<infCIOT> listCIOT = new List<infCIOT>();
            // A CIOT entry needs both number and document; if either is empty, no entry is built
            // and infCIOT is later sent as null.
            if (!String.IsNullOrEmpty(MF.CIOT_Numero) && !String.IsNullOrEmpty(MF.CIOT_CPFCNPJ))
            {
                var ciot = new infCIOT();
                ciot.CIOT = MF.CIOT_Numero;
                // Here the test is on the digits-only length: 14 digits is a CNPJ, and any other
                // length, such as the 11 digits of a CPF, goes to CPF.
                if (Auxiliar.Converter.toNumeros(MF.CIOT_CPFCNPJ).Length == 14)
                    ciot.CNPJ = Auxiliar.Converter.toNumeros(MF.CIOT_CPFCNPJ);
                else
                    ciot.CPF = Auxiliar.Converter.toNumeros(MF.CIOT_CPFCNPJ);
                listCIOT.Add(ciot);
            }

            // Modal version 3.00, matching the layout version in the configuration.
            mdfe.InfMDFe.InfModal.VersaoModal = MDFeVersaoModal.Versao300;
            // Road modal block. Traction vehicle, conductors, optional trailer and ANTT data are
            // all assembled here from the pieces built above.
            mdfe.InfMDFe.InfModal.Modal = new MDFeRodo
            {
                VeicTracao = new MDFeVeicTracao
                {
                    Placa = MF.Veiculo.Placa,
                    RENAVAM = !String.IsNullOrEmpty(MF.Veiculo.RENAVAM) ? MF.Veiculo.RENAVAM : null,
                    UF = (DFe.Classes.Entidades.Estado)MF.Veiculo.UF.codEstado,
                    Tara = (int)MF.Veiculo.Tara,
                    CapM3 = (int)MF.Veiculo.CapacidadeM3,
                    CapKG = (int)MF.Veiculo.CapacidadeKG,
                    Condutor = listCondutores,
                    TpRod = (MDFeTpRod)MF.Veiculo.TipoRodado,
                    TpCar = (MDFeTpCar)MF.Veiculo.TipoCarroceria,
                    Prop = proprietario
                },
                VeicReboque = listReboques,
                infANTT = new MDFeInfANTT()
                {
                    RNTRC = MF.Veiculo.RNTRC > 0 ? MF.Veiculo.RNTRC.ToString("D8") : null,
                    infCIOT = listCIOT?.Count > 0 ? listCIOT : null,
                    infContratante = MF.Veiculo.RNTRC <= 0 ? null : new List<infContratante>()
                    {
                        new infContratante
                        {
                            // When the vehicle has an RNTRC greater than zero, the contracting
                            // party and payment blocks are filled in, both with the emitter's
                            // unformatted CNPJ. With RNTRC zero or less, RNTRC, contratante and
                            // infPag are all null.
                            CNPJ = Modelos.Util.EmitentePadrao.CNPJ_SemFormatacao
                        }
                    },
                    infPag = MF.Veiculo.RNTRC <= 0 ? null : new List<infPag>()
                    {
                        new infPag
                        {
                           // The payment block declares a zero-valued cash payment carrying one
                           // zero "Outros" component and the emitter CNPJ as payment institution.
                           CNPJ = Modelos.Util.EmitentePadrao.CNPJ_SemFormatacao,
                           indPag = indPag.PagamentoAVista,
                           vContrato = 0.00M,
                           Comp = new List<Comp>
                           {
                               new Comp
                               {
                                   // The component text states that no payment took place, which
                                   // is consistent with the zero values around it.
                                   tpComp = tpComp.Outros,
                                   vComp = 0.00M,
                                   xComp = "NAO HOUVE PAGAMENTO"
                               }
                           },
                           infBanc = new infBanc
                           {
                               CNPJIPEF = Modelos.Util.EmitentePadrao.CNPJ_SemFormatacao,
                           }
                        }
                    },
                }
            };

            // Insurance is optional. A null MF.Seguro sends no Seg element; otherwise exactly one
            // insurance entry is built from its fields.
            mdfe.InfMDFe.Seg = MF.Seguro == null ? null : new List<MDFeSeg>
            {
                new MDFeSeg
                {
                    InfResp = new MDFeInfResp
                    {
                        RespSeg = (MDFeRespSeg)MF.Seguro.RespSeg,
                        CNPJ = MF.Seguro.CNPJResp_SemFormatacao
                    },
                    InfSeg = new MDFeInfSeg
                    {
                        XSeg = MF.Seguro.XSeg,
                        CNPJ = MF.Seguro.CNPJXSeg_SemFormatacao
                    },
                    NAver = MF.Seguro.Averbacoes,
                    NApol = MF.Seguro.NApol,
                }
            };

            // The predominant product block is only sent when both a description and a cargo type
            // greater than zero are set. Otherwise it is explicitly cleared.
            if (!String.IsNullOrEmpty(MF.xProd) && MF.tpCarga > 0)
            {
                mdfe.InfMDFe.prodPred = new prodPred
                {
                    tpCarga = (tpCarga)MF.tpCarga,
                    xProd = MF.xProd,
                    NCM = MF.StringNCM,
                    infLotacao = new infLotacao
                    {
                        infLocalCarrega = new infLocalCarrega
                        {
                            CEP = MF.CEPLocalCarrega
                        },
                        infLocalDescarrega = new infLocalDescarrega
                        {
                            CEP = MF.CEPLocalDescarrega
                        }
                    }
                };
            }
            else
                mdfe.InfMDFe.prodPred = null;

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Montando informações de descarga...", false);
            // Sorting by IBGE code before grouping keeps documents of the same city together and
            // makes the output order deterministic.
            var itens = MF.Itens.OrderBy(o => o.Cidade.codCidade.CodigoIBGE).ToList();
            // One unloading entry per distinct IBGE city code. For example, two NF-e keys in city
            // A and one model 57 key in city B give two entries: A with two NFe and null CTe, and
            // B with one CTe and null NFe. Name and code are taken from the first item of each
            // group.
            var infMunDescargas =
                itens.GroupBy(i => i.Cidade.codCidade.CodigoIBGE)
                    .Select(g =>
                    {
                        var munDescarga = new MDFeInfMunDescarga
                        {
                            XMunDescarga = g.First().Cidade.Descricao,
                            CMunDescarga = (g.First().Cidade.codCidade).ToString(),
                            InfNFe = new List<MDFeInfNFe>(),
                            InfCTe = new List<MDFeInfCTe>()
                        };

                        foreach (var documento in g)
                        {
                            // Model "57" documents go in the CT-e list; every other model is
                            // treated as an NF-e key.
                            if (documento.DadosChave.Modelo == "57")
                                munDescarga.InfCTe.Add(new MDFeInfCTe { ChCTe = documento.ChaveNFe });
                            else
                                munDescarga.InfNFe.Add(new MDFeInfNFe { ChNFe = documento.ChaveNFe });
                        }

                        // Empty lists are nulled so that XmlSerializer leaves the element out
                        // instead of emitting an empty one.
                        if (munDescarga.InfNFe.Count == 0) munDescarga.InfNFe = null;
                        if (munDescarga.InfCTe.Count == 0) munDescarga.InfCTe = null;

                        return munDescarga;
                    }).OrderBy(m => m.CMunDescarga).ToList();

            mdfe.InfMDFe.InfDoc.InfMunDescarga = infMunDescargas;
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Configurando totais...", false);

            // Totals are copied from MF as already computed. The count, value and gross weight are
            // not recalculated from the items listed above.
            mdfe.InfMDFe.Tot.QNFe = MF.QtdNFe;
            mdfe.InfMDFe.Tot.vCarga = MF.ValorCargaTotal;
            mdfe.InfMDFe.Tot.CUnid = MDFeCUnid.KG; //Código da Unidade de Medida do Peso Bruto da Carga
            mdfe.InfMDFe.Tot.QCarga = MF.PesoBrutoTotal;

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Adicionando informações adicionais e responsável técnico...", false);

            // The additional info block exists only if at least one of the two texts is filled,
            // and each empty text inside it becomes null.
            if (!String.IsNullOrEmpty(MF.InfoContribuinte) || !String.IsNullOrEmpty(MF.InfoAdicionais))
                mdfe.InfMDFe.InfAdic = new MDFeInfAdic
                {
                    InfCpl = !String.IsNullOrEmpty(MF.InfoContribuinte) ? MF.InfoContribuinte : null,
                    InfAdFisco = !String.IsNullOrEmpty(MF.InfoAdicionais) ? MF.InfoAdicionais : null
                };

            // The technical-responsible block uses fixed values, the same for every manifest.
            mdfe.InfMDFe.infRespTec = new infRespTec
            {
                CNPJ = "00000000000000",
                email = "suporte@fornecedor.example",
                fone = "1100000000",
                xContato = "RESPONSAVEL TECNICO"
            };

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Assinando o MDF-e digitalmente. Aguarde...", false);
            // Signing happens before validation and saving, so the file written to the temp folder
            // is the signed document.
            mdfe.Assina();
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Assinatura Ok!", false);

            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Validando o XML do MDF-e de acordo com os Schemas da SEFAZ. Aguarde...", false);
            // Schema validation uses the files under DiretorioSchemas configured earlier. A schema
            // error throws here, before anything is sent.
            mdfe.Valida();
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Validação Ok!", false);

            // Writes "<key>-mdfe.xml" into the temp folder, which ArquivoXMLRecibo later merges
            // with the protocol.
            mdfe.SalvarXmlEmDisco();

            return mdfe;
        }

        /// <summary>
        /// Enviar o documento MDFe
        /// </summary>
        public void Enviar()
        {
            // Configuration is loaded outside the try, so a certificate or configuration failure
            // propagates without the "Erro:" log line.
            CarregarConfiguracoesMDFe();
            try
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Iniciando emissão do MDF-e...", false);

                var mdfe = ObterMDFe();
                // A contingency manifest that is not already AU is not sent. It is reported as
                // code 100 with status AU, pointing at the temp XML, and the method returns before
                // any web service call.
                if (mdfe.InfMDFe.Ide.TpEmis == MDFeTipoEmissao.Contingencia && (MF?.Status ?? "MF") != "AU")
                {
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Emissão em Contigência...", false);
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Deverá ser enviado a SEFAZ no prazo máximo de 168 horas (7 dias)...", false);

                    DFeEventHub.RaiseRetDFe(this, new DFeRetorno
                    {
                        Codigo = 100,
                        Status = "AU",
                        Data = DateTime.Now,
                        Chave = MF.ChaveMDFe,
                        PathXML = System.IO.Path.Combine(DiretorioTemp, MF.ChaveMDFe + "-mdfe.xml")
                    });

                    // This early return skips the final RaiseRetDFe, so the contingency result is
                    // published only once.
                    return;
                }

                var svcRecepcaoMDFe = new ServicoMDFeRecepcao();
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"Enviando MDF-e {mdfe.InfMDFe.Ide.NMDF} para SEFAZ. Aguarde...", false);
                // Synchronous reception: the response carries either the final result directly or
                // a batch code with the protocol inside.
                var retornoEnvio = svcRecepcaoMDFe.MDFeRecepcaoSinc(mdfe);

                // Status starts as "MF" and keeps that value for any return code not handled
                // below. The code and reason are still copied so the caller sees the rejection.
                DFeRetorno dFeRetorno = new DFeRetorno { Status = "MF", Chave = MF.ChaveMDFe };

                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"Retorno SEFAZ: {retornoEnvio.CStat} - {retornoEnvio.XMotivo}", false);
                dFeRetorno.Codigo = retornoEnvio.CStat;
                dFeRetorno.Motivo = retornoEnvio.XMotivo;

                // Code 100 means authorized. The protocol number and reception time are read from
                // ProtMdFe, so that block must be present.
                if (retornoEnvio.CStat == 100)
                {
                    dFeRetorno.Codigo = 100;
                    dFeRetorno.Status = "AU";
                    dFeRetorno.Protocolo = retornoEnvio.ProtMdFe.InfProt.NProt;
                    dFeRetorno.Motivo = retornoEnvio.XMotivo;
                    dFeRetorno.Data = retornoEnvio.ProtMdFe.InfProt.DhRecbto;

                    // MF is updated directly as well as the return object, so the caller's model
                    // reflects the authorization even before it handles the event.
                    MF.Status = "AU";

                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "100 - Autorizado o uso do MDF-e | Protocolo: " + retornoEnvio.ProtMdFe.InfProt.NProt, false);

                    // Writes the response and the merged procMDFe. If the merge fails this throws,
                    // and the authorization result is never raised.
                    dFeRetorno.PathXML = this.ArquivoXMLRecibo(retornoEnvio);
                }
                else if (retornoEnvio.CStat == 104)
                {
                    // For 104 the outcome is decided by the inner protocol's status. Without an
                    // inner protocol nothing changes, and the result goes out with status MF and
                    // code 104.
                    if (retornoEnvio.ProtMdFe?.InfProt != null)
                    {
                        DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{retornoEnvio.ProtMdFe.InfProt.CStat} - {retornoEnvio.ProtMdFe.InfProt.XMotivo}", false);

                        // An inner 100 is handled exactly like a direct 100, including writing the
                        // procMDFe file.
                        if (retornoEnvio.ProtMdFe.InfProt.CStat == 100)
                        {
                            dFeRetorno.Codigo = 100;
                            dFeRetorno.Status = "AU";
                            dFeRetorno.Protocolo = retornoEnvio.ProtMdFe.InfProt.NProt;
                            dFeRetorno.Motivo = retornoEnvio.ProtMdFe.InfProt.XMotivo;
                            dFeRetorno.Data = retornoEnvio.ProtMdFe.InfProt.DhRecbto;

                            MF.Status = "AU";
                            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "100 - Autorizado o uso do MDF-e | Protocolo: " + retornoEnvio.ProtMdFe.InfProt.NProt, false);

                            dFeRetorno.PathXML = this.ArquivoXMLRecibo(retornoEnvio);
                        }
                        else if (retornoEnvio.ProtMdFe.InfProt.CStat == 105)
                        {
                            dFeRetorno.Codigo = 105;
                            dFeRetorno.Status = "PR";
                            dFeRetorno.Motivo = retornoEnvio.ProtMdFe.InfProt.XMotivo;

                            MF.Status = "PR";
                            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "105 - Em processamento.", false);
                        }
                        else
                        {
                            // Any other inner code is treated as a rejection. It is logged with
                            // the SEFAZ reason and code and thrown, so no result is raised.
                            var msgErro = $"ATENÇÃO!\n\n{retornoEnvio.ProtMdFe.InfProt.XMotivo}\n\nCódigo de retorno da SEFAZ: {retornoEnvio.ProtMdFe.InfProt.CStat}";
                            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, msgErro, false);
                            throw new Exception(msgErro);
                        }
                    }
                }
                else if (retornoEnvio.CStat == 105)
                {
                    // A direct 105 is handled like the inner one: status PR and no protocol.
                    dFeRetorno.Codigo = 105;
                    dFeRetorno.Status = "PR";
                    dFeRetorno.Motivo = retornoEnvio.XMotivo;

                    MF.Status = "PR";
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "105 - Em processamento.", false);
                }

                // Every path that reaches this point raises exactly one result carrying MF,
                // whatever code SEFAZ returned.
                dFeRetorno.MF = MF;
                DFeEventHub.RaiseRetDFe(this, dFeRetorno);
            }
            catch (Exception ex)
            {
                // All failures are logged with an "Erro:" prefix and rethrown as a new Exception
                // that carries only the original message.
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Erro: " + ex.Message, false);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Cancelar o Envio
        /// </summary>
        public void Cancelar()
        {
            // No try block here: service or configuration exceptions reach the caller without
            // being logged.
            CarregarConfiguracoesMDFe();
            var svcCancela = new ServicoMDFeEvento();
            var mdfe = new MDFe.Classes.Informacoes.MDFe();
            // The event only needs the manifest identity, so a bare MDFe is filled with the
            // "MDFe"-prefixed key, the emitter CNPJ and the UF.
            mdfe.InfMDFe.Id = "MDFe" + MF.ChaveMDFe; // ID do envio para ser cancelado
            mdfe.InfMDFe.Emit.CNPJ = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.CNPJ);
            mdfe.InfMDFe.Emit.EnderEmit.UF = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;

            // Sequence 1 is passed as the event sequence number, together with the authorization
            // protocol and the cancellation reason from MF.
            var retornoCancelamento = svcCancela.MDFeEventoCancelar(mdfe, 1, MF.ProtAutorizacao, MF.MotivoCancelamento);

            // The return starts from MF's current status, which only becomes CA on code 101.
            DFeRetorno dFeRetorno = new DFeRetorno { Status = MF.Status, Chave = MF.ChaveMDFe };
            if (retornoCancelamento != null && retornoCancelamento.InfEvento != null)
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{retornoCancelamento.InfEvento.CStat} - {retornoCancelamento.InfEvento.XMotivo}", false);
                dFeRetorno.Codigo = retornoCancelamento.InfEvento.CStat;
                dFeRetorno.Motivo = retornoCancelamento.InfEvento.XMotivo;

                // Only code 101 updates MF and raises a result. Other codes just log, apart from
                // the ones below that trigger a query.
                if (retornoCancelamento.InfEvento.CStat == 101)
                {
                    dFeRetorno.Codigo = 101;
                    dFeRetorno.Status = "CA";
                    dFeRetorno.Protocolo = retornoCancelamento.InfEvento.NProt;
                    dFeRetorno.Data = retornoCancelamento.InfEvento.DhRegEvento;

                    MF.Status = "CA";
                    MF.CancelamentoData = retornoCancelamento.InfEvento.DhRegEvento;
                    MF.ProtCancelamento = retornoCancelamento.InfEvento.NProt;

                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "101 - MDF-e Cancelado | Protocolo: " + retornoCancelamento.InfEvento.NProt, false);

                    dFeRetorno.MF = MF;
                    DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                }

                // For these codes the actual state is fetched again through Consultar, which
                // raises its own result for authorized, cancelled or closed manifests.
                if (retornoCancelamento.InfEvento.CStat == 135
                    || retornoCancelamento.InfEvento.CStat == 609
                    || retornoCancelamento.InfEvento.CStat == 631
                    || retornoCancelamento.InfEvento.CStat == 657)
                    this.Consultar();
            }
            else
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Não foi possível executar o cancelamento deste MDF-e", false);
        }

        /// <summary>
        /// Consultar o MDF-e
        /// </summary>
        /// <param name="chave">[Não obrigatória] Chave de acesso do Envio</param>
        public void Consultar(string chave = null)
        {
            try
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Consultando MDF-e. Aguarde...", false);
                CarregarConfiguracoesMDFe();

                var svcConsulta = new ServicoMDFeConsultaProtocolo();
                // An explicit key takes precedence over MF.ChaveMDFe. With a key given, the query
                // runs even when MF is null.
                var retorno = svcConsulta.MDFeConsultaProtocolo(chave ?? MF.ChaveMDFe);

                // Without an MF, the initial status assumed for the return is AU.
                DFeRetorno dFeRetorno = new DFeRetorno() { Status = MF?.Status ?? "AU", Chave = (chave ?? MF.ChaveMDFe) };

                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{retorno.CStat} - {retorno.XMotivo}", false);
                dFeRetorno.Codigo = retorno.CStat;
                dFeRetorno.Motivo = retorno.XMotivo;

                // Code 100: the manifest is authorized. MF, when present, receives the status AU,
                // the protocol and the authorization time.
                if (retorno.CStat == 100)
                {
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "100 - Autorizado o uso do MDF-e | Protocolo: " + retorno.ProtMDFe.InfProt.NProt, false);

                    if (MF != null)
                    {
                        MF.Status = "AU";
                        MF.ProtAutorizacao = retorno.ProtMDFe.InfProt.NProt;
                        MF.AutorizacaoData = retorno.ProtMDFe.InfProt.DhRecbto;
                    }

                    dFeRetorno.Codigo = 100;
                    dFeRetorno.Status = "AU";
                    dFeRetorno.Protocolo = retorno.ProtMDFe.InfProt.NProt;
                    dFeRetorno.Data = retorno.ProtMDFe.InfProt.DhRecbto;

                    dFeRetorno.MF = MF;
                    DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                    //calcelado sefaz
                }
                else if (retorno.CStat == 101)
                {
                    // For 101 and 132 the protocol and time are taken from the first event in
                    // ProcEventoMDFe, so the response must contain at least one event or First()
                    // throws.
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "101 - MDF-e Cancelado | Protocolo: " + retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt, false);
                    if (MF != null)
                    {
                        MF.Status = "CA";
                        MF.ProtCancelamento = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt;
                        MF.CancelamentoData = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.DhRegEvento;
                    }

                    dFeRetorno.Codigo = 101;
                    dFeRetorno.Status = "CA";
                    dFeRetorno.Protocolo = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt;
                    dFeRetorno.Data = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.DhRegEvento;

                    dFeRetorno.MF = MF;
                    DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                    //encerrado sefaz
                }
                else if (retorno.CStat == 132)
                {
                    // Code 132: the manifest is closed. MF gets status EN together with the
                    // closing protocol and time.
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "132 - MDF-e Encerrado | Protocolo: " + retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt, false);
                    if (MF != null)
                    {
                        MF.Status = "EN";
                        MF.ProtEncerramento = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt;
                        MF.EncerramentoData = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.DhRegEvento;
                    }

                    dFeRetorno.Codigo = 132;
                    dFeRetorno.Status = "EN";
                    dFeRetorno.Protocolo = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.NProt;
                    dFeRetorno.Data = retorno.ProcEventoMDFe.First().RetEventoMDFe.InfEvento.DhRegEvento;

                    dFeRetorno.MF = MF;
                    DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                }
                else if (retorno.CStat == 631) //Cancelamento homologado fora de prazo
                {
                    // For 631 every event in the response is examined. Each cancellation (101) or
                    // closing (132) event raises its own result, so one query may publish two
                    // results.
                    foreach (var evento in retorno.ProcEventoMDFe)
                    {
                        if (evento.RetEventoMDFe.InfEvento.CStat == 101)
                        {
                            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "101 - MDF-e Cancelado | Protocolo: " + evento.RetEventoMDFe.InfEvento.NProt, false);
                            if (MF != null)
                            {
                                MF.Status = "CA";
                                MF.ProtCancelamento = evento.RetEventoMDFe.InfEvento.NProt;
                                // DhRegEvento is nullable in this path, and .Value throws if an
                                // event arrives without a registration time.
                                MF.CancelamentoData = evento.RetEventoMDFe.InfEvento.DhRegEvento.Value;
                            }

                            dFeRetorno.Codigo = 101;
                            dFeRetorno.Status = "CA";
                            dFeRetorno.Protocolo = evento.RetEventoMDFe.InfEvento.NProt;
                            dFeRetorno.Data = evento.RetEventoMDFe.InfEvento.DhRegEvento.Value;
                            dFeRetorno.MF = MF;
                            // The same DFeRetorno instance is reused within the loop, so each
                            // raise carries the fields of the event being handled at that moment.
                            DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                        }
                        else if (evento.RetEventoMDFe.InfEvento.CStat == 132)
                        {
                            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "132 - MDF-e Encerrado | Protocolo: " + evento.RetEventoMDFe.InfEvento.NProt, false);
                            if (MF != null)
                            {
                                MF.Status = "EN";
                                MF.ProtEncerramento = evento.RetEventoMDFe.InfEvento.NProt;
                                MF.EncerramentoData = evento.RetEventoMDFe.InfEvento.DhRegEvento.Value;
                            }

                            dFeRetorno.Codigo = 132;
                            dFeRetorno.Status = "EN";
                            dFeRetorno.Protocolo = evento.RetEventoMDFe.InfEvento.NProt;
                            dFeRetorno.Data = evento.RetEventoMDFe.InfEvento.DhRegEvento.Value;
                            dFeRetorno.MF = MF;
                            DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Codes other than those above only log the reason; no result is raised.
                // Exceptions are logged and rethrown with their message only.
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Erro: " + ex.Message, false);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Encerrar o MDF-e
        /// </summary>
        /// <param name="protocolo">[Não obrigatório] Protocolo do Envio</param>
        /// <param name="chave">[Não obrigatório] Chave de acesso do Envio</param>
        public void Encerrar(string protocolo = null, string chave = null)
        {
            try
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Encerrando MDF-e. Aguarde...", false);

                CarregarConfiguracoesMDFe();
                var svcEvento = new ServicoMDFeEvento();

                var mdfe = new MDFe.Classes.Informacoes.MDFe();
                // Key and protocol can be passed in for a manifest that MF does not hold. Each
                // falls back to MF when it is null.
                mdfe.InfMDFe.Id = "MDFe" + (chave ?? MF.ChaveMDFe);
                mdfe.InfMDFe.Emit.CNPJ = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.CNPJ);
                mdfe.InfMDFe.Emit.EnderEmit.UF = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;
                // Closing also sends the emitter's IBGE city code, which the other events built
                // here leave out.
                mdfe.InfMDFe.Emit.EnderEmit.CMun = Modelos.Util.EmitentePadrao.CodCidade.CodigoIBGE;

                // Sequence 1 again; the protocol is the authorization protocol of the manifest
                // being closed.
                var retorno = svcEvento.MDFeEventoEncerramentoMDFeEventoEncerramento(mdfe, 1, protocolo ?? MF.ProtAutorizacao);

                DFeRetorno dFeRetorno = new DFeRetorno() { Status = MF?.Status ?? "AU", Chave = (chave ?? MF.ChaveMDFe) };
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{retorno.InfEvento.CStat} - {retorno.InfEvento.XMotivo}", false);
                dFeRetorno.Codigo = retorno.InfEvento.CStat;
                dFeRetorno.Motivo = retorno.InfEvento.XMotivo;

                // Code 132 marks MF and the return as EN with the event protocol and time, then
                // raises.
                if (retorno.InfEvento.CStat == 132)
                {
                    dFeRetorno.Codigo = 132;
                    dFeRetorno.Status = "EN";
                    dFeRetorno.Protocolo = retorno.InfEvento.NProt;
                    dFeRetorno.Data = retorno.InfEvento.DhRegEvento;
                    if (MF != null)
                    {
                        MF.Status = "EN";
                        MF.ProtEncerramento = retorno.InfEvento.NProt;
                        MF.EncerramentoData = retorno.InfEvento.DhRegEvento;
                    }

                    dFeRetorno.MF = MF;
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "135 - MDF-e Encerrado | Protocolo: " + retorno.InfEvento.NProt, false);
                    DFeEventHub.RaiseRetDFe(this, dFeRetorno);
                }
                else if (retorno.InfEvento.CStat == 135
                    || retorno.InfEvento.CStat == 631)
                {
                    // For 135 or 631 the result is confirmed by querying with the same explicit
                    // key, which may be null and then falls back to MF.ChaveMDFe. Other codes only
                    // log.
                    Consultar(chave);
                }
            }
            catch (Exception ex)
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Erro " + ex.Message, false);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Incluir um condutor ao Envio
        /// </summary>
        /// <param name="condutor">Classe de Entidades > Envio > Características > Condutor</param>
        public void IncluirCondutor(Modelos.MDFeCondutores condutor)
        {
            // The conductor's name and CPF are logged before any call, so they appear in the log
            // even if the event fails.
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Incluindo Condutor no MDF-e. Aguarde...", false);
            DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{condutor.Nome} - {condutor.CPF}", false);
            CarregarConfiguracoesMDFe();

            var svcEvento = new ServicoMDFeEvento();
            var mdfe = new MDFe.Classes.Informacoes.MDFe();
            mdfe.InfMDFe.Id = "MDFe" + MF.ChaveMDFe; // ID do MDF-e
            mdfe.InfMDFe.Emit.CNPJ = Auxiliar.Converter.toNumeros(Modelos.Util.EmitentePadrao.CNPJ);
            mdfe.InfMDFe.Emit.EnderEmit.UF = (DFe.Classes.Entidades.Estado)Modelos.Util.EmitentePadrao.codEstado;

            // Sends the name and the digits-only CPF as sequence 1 of the conductor-inclusion
            // event.
            var retorno = svcEvento.MDFeEventoIncluirCondutor(mdfe, 1, condutor.Nome, Auxiliar.Converter.toNumeros(condutor.CPF));

            if (retorno != null && retorno.InfEvento != null)
            {
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, $"{retorno.InfEvento.CStat} - {retorno.InfEvento.XMotivo}", false);

                // Only 135 counts as success here. The protocol and time are written onto the
                // condutor object the caller passed, and a result is raised without a Status
                // value.
                if (retorno.InfEvento.CStat == 135)
                {
                    DFeEventHub.RaiseLogDFe(this, MF?.DataLog, "Número do Protocolo de Inclusão de Condutor: " + retorno.InfEvento.NProt, false);

                    condutor.Protocolo = retorno.InfEvento.NProt;
                    condutor.ProtData = retorno.InfEvento.DhRegEvento;

                    DFeEventHub.RaiseRetDFe(this, new DFeRetorno()
                    {
                        MF = MF,
                        Codigo = retorno.InfEvento.CStat,
                        Protocolo = retorno.InfEvento.NProt,
                        Data = retorno.InfEvento.DhRegEvento,
                        Motivo = retorno.InfEvento.XMotivo
                    });
                }
            }
            else
            {
                // Throws only when the service returns nothing usable. A response with another
                // code is just logged.
                var erro = "Não foi possível incluir condutor neste MDF-e";
                DFeEventHub.RaiseLogDFe(this, MF?.DataLog, erro, false);
                throw new Exception(erro);
            }
        }

        /// <summary>
        /// Listar Chaves dos Envios não encerrados do CPFCNPJ
        /// </summary>
        public List<Modelos.MDFeNaoEncerrado> ListarNaoEncerrados()
        {
            var lista = new List<Modelos.MDFeNaoEncerrado>();
            try
            {
                CarregarConfiguracoesMDFe();

                var svc = new ServicoMDFeConsultaNaoEncerrados();
                // Lists open manifests for the emitter's unformatted CNPJ, independent of MF.
                var retorno = svc.MDFeConsultaNaoEncerrados(Modelos.Util.EmitentePadrao.CNPJ_SemFormatacao);

                foreach (var item in retorno.InfMDFe)
                {
                    // Each key is broken into its parts to fill the list columns without extra
                    // queries.
                    Auxiliar.ChaveNFe ch = new Auxiliar.ChaveNFe(item.ChMDFe);

                    // MesAno takes the first two characters of the key's emission field as the
                    // year, written after "20", and the next two as the month, giving "MM/20YY".
                    lista.Add(new Modelos.MDFeNaoEncerrado
                    {
                        MesAno = $"{ch.Emissao.Substring(2, 2)}/20{ch.Emissao.Substring(0, 2)}",
                        Numero = ch.Numero,
                        Serie = ch.Serie,
                        Protocolo = item.NProt,
                        Chave = item.ChMDFe
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a new Exception with the message only; nothing is
                // logged here.
                throw new Exception(ex.Message);
            }

            return lista;
        }

        /// <summary>
        /// Gera e imprime o DAMDFE
        /// </summary>
        /// <returns>Retorna o Caminho do arquivo</returns>
        public string GerarPDFdoDAMDFe(string procMDFeXML = null)
        {
            string file;

            //Verifica se o arquivo XML procMDFe foi passado como parãmetro, se não foi monta o mesmo
            if (String.IsNullOrEmpty(procMDFeXML))
            {
                // With no path given, the default points to the procMDFe file that
                // ArquivoXMLRecibo writes for MF's key in its monthly folder.
                string pathMensal = System.IO.Path.Combine(DiretorioProc, String.Format("{0:yyyyMM}", MF.Emissao));
                if (!System.IO.Directory.Exists(pathMensal)) System.IO.Directory.CreateDirectory(pathMensal);
                procMDFeXML = System.IO.Path.Combine(pathMensal, MF.ChaveMDFe + "-procMDFe.xml");
            }

            //Verificar se o arquivo xml existe, se não existir execute os procedimentos para gerar
            if (!System.IO.File.Exists(procMDFeXML) && MF?.idMDFe > 0)
            {
                // A null stream means nothing is stored for this manifest, and that is reported
                // with the expected path.
                var stream = ObjMDFe.RetornarArquivoXML(MF.idMDFe);
                if (stream != null)
                    Utils.SalvarMemoryStream(stream, procMDFeXML);
                else
                    throw new Exception("Arquivo XML não encontrado:\n\n" + procMDFeXML);
            }

            //Gerar o pdf
            file = Utils.SalvarMemoryStreamEmTemp(new MemoryStream(Resources.frxMDFeRetrato), "frx");
            try
            {
                MDFeProcMDFe mdfe;

                // A manifest without an authorization protocol is refused, even when a procMDFe
                // file exists.
                if (!String.IsNullOrWhiteSpace(MF.ProtAutorizacao))
                {
                    mdfe = FuncoesXml.ArquivoXmlParaClasse<MDFeProcMDFe>(procMDFeXML, false);
                }
                else
                {
                    throw new Exception("MDF-e sem protocolo de autorização!");
                }

                // The logo is read from "logo.jpg" in DiretorioArquivos, and ReadAllBytes throws
                // if it is missing. The cancelled and closed flags mark the document accordingly.
                var damdfe = new DamdfeFrMDFe(mdfe, new ConfiguracaoDamdfe
                {
                    Logomarca = File.ReadAllBytes(Path.Combine(DiretorioArquivos, "logo.jpg")),
                    DocumentoCancelado = MF.Cancelado,
                    DocumentoEncerrado = MF.Encerrado,
                    Desenvolvedor = "Genoma ERP | www.fornecedor.example",
                    QuebrarLinhasObservacao = true
                }, file);

                if (damdfe != null)
                {
                    // The file name pads series to three digits and number to nine, so series 1
                    // and number 42 give "MDFe-001-58-000000042.pdf".
                    file = System.IO.Path.Combine(DiretorioPdf, $"MDFe-{MF.Serie:D3}-58-{MF.Numero:D9}.pdf");
                    // Export writes into DiretorioPdf, and the returned value is that full PDF
                    // path.
                    damdfe.ExportarPdf(file);
                    return file;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return null;
        }

        private MDFeInfPercurso CriarInfPercurso(Modelos.MDFePercursos percurso)
        {
            // Called once per route entry through ObterPercurso, so each state adds a log line.
            // Unlike other calls it uses MF.DataLog directly and so needs MF.
            DFeEventHub.RaiseLogDFe(this, MF.DataLog, "Verificando percurso informado...", false);
            return new MDFeInfPercurso
            {
                UFPer = (DFe.Classes.Entidades.Estado)percurso.UF.codEstado
            };
        }
    }
}
