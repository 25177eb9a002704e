using System;
using GENOMA.Dal;

namespace GENOMA.BLL
{
    /// <summary>
    /// Each read asks the database server for its clock, so every access costs a round trip.
    /// </summary>
    public static class BLLGeral
    {
        /// <summary>
        /// Data e hora do servidor da base de dados.
        /// </summary>
        public static DateTime DataHoraServidor => Convert.ToDateTime(Banco.Escalar("SELECT now()"));
    }
}
