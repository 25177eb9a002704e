// Stand-in for the outside NF-e library (NFe.Servicos.Retorno), written from WelvaRa's calls.
using System.Collections.Generic;
using NFe.Classes.Servicos.Consulta;
using NFe.Classes.Servicos.Evento;
using NFe.Classes.Servicos.Inutilizacao;
using NFe.Classes.Servicos.Recepcao;
using NFe.Classes.Servicos.Status;

namespace NFe.Servicos.Retorno
{
    // Resposta de um serviço: o XML enviado, o XML devolvido (sem envelope SOAP, RetornoStr = RetornoCompletoStr) e o objeto lido dele.
    public abstract class RetornoBasico<T>
    {
        protected RetornoBasico(string envioStr, string retornoStr, string retornoCompletoStr, T retorno)
        {
            EnvioStr = envioStr;
            RetornoStr = retornoStr;
            RetornoCompletoStr = retornoCompletoStr;
            Retorno = retorno;
        }

        public string EnvioStr { get; }
        public string RetornoStr { get; }
        public string RetornoCompletoStr { get; }
        public T Retorno { get; }
    }

    public class RetornoNfeStatusServico : RetornoBasico<retConsStatServ>
    {
        public RetornoNfeStatusServico(string envioStr, string retornoStr, string retornoCompletoStr, retConsStatServ retorno)
            : base(envioStr, retornoStr, retornoCompletoStr, retorno) { }
    }

    public class RetornoNFeAutorizacao : RetornoBasico<retEnviNFe>
    {
        public RetornoNFeAutorizacao(string envioStr, string retornoStr, string retornoCompletoStr, retEnviNFe retorno)
            : base(envioStr, retornoStr, retornoCompletoStr, retorno) { }
    }

    public class RetornoNfeConsultaProtocolo : RetornoBasico<retConsSitNFe>
    {
        public RetornoNfeConsultaProtocolo(string envioStr, string retornoStr, string retornoCompletoStr, retConsSitNFe retorno)
            : base(envioStr, retornoStr, retornoCompletoStr, retorno) { }
    }

    public class RetornoRecepcaoEvento : RetornoBasico<retEnvEvento>
    {
        public RetornoRecepcaoEvento(string envioStr, string retornoStr, string retornoCompletoStr, retEnvEvento retorno, List<procEventoNFe> procEventosNFe)
            : base(envioStr, retornoStr, retornoCompletoStr, retorno)
        {
            ProcEventosNFe = procEventosNFe;
        }

        // Cada evento enviado com a resposta da SEFAZ a ele.
        public List<procEventoNFe> ProcEventosNFe { get; }
    }

    public class RetornoNfeInutilizacao : RetornoBasico<retInutNFe>
    {
        public RetornoNfeInutilizacao(string envioStr, string retornoStr, string retornoCompletoStr, retInutNFe retorno)
            : base(envioStr, retornoStr, retornoCompletoStr, retorno) { }
    }
}
