using System.Collections.Generic;
using GENOMA.Dal;

namespace GENOMA.BLL
{
    /// <summary>
    /// CPF/CNPJ autorizados a obter o XML de todos os documentos emitidos (autXML).
    /// </summary>
    public static class BLLCPFCNPJAutorizado
    {
        public static List<string> Listar(bool somenteAtivos) =>
            Banco.Listar("SELECT cpfcnpj FROM cpfcnpjautorizado" + (somenteAtivos ? " WHERE ativo" : "") + " ORDER BY cpfcnpj",
                r => Banco.Valor<string>(r, "cpfcnpj"));
    }
}
