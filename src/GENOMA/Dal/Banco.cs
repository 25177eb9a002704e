/*
 * Runs SQL over short-lived ODBC connections and maps rows to models by reflection. Executar,
 * Escalar and Listar each open a connection from Config.StringConexao, bind arguments to the ? by
 * position, run one command and dispose of everything. No connection or transaction is shared
 * between calls. Mapear and Inserir both treat matching column and property names, ignoring case,
 * as the same field, and both handle only simple types. Converter adapts each value read to the
 * type of its property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GENOMA.Modelos.Util;

namespace GENOMA.Dal
{
    /// <summary>
    /// Acesso à base PostgreSQL por ODBC, com a conexão de Config.StringConexao.
    /// Os parâmetros "?" dos comandos recebem os valores na ordem em que são passados.
    /// Colunas e propriedades dos modelos têm o mesmo nome (sem diferenciar maiúsculas).
    /// </summary>
    public static class Banco
    {
        /// <summary>
        /// IgnoreCase lets column "iddfiscal" match property idDFiscal.
        /// </summary>
        private const BindingFlags Publicas = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>
        /// The caller owns the open connection and must dispose of it.
        /// </summary>
        public static OdbcConnection AbrirConexao()
        {
            var conexao = new OdbcConnection(Config.StringConexao);
            conexao.Open();
            return conexao;
        }

        private static OdbcCommand Comando(OdbcConnection conexao, string sql, object[] parametros)
        {
            var comando = new OdbcCommand(sql, conexao);
            // ODBC binds ? by position, so the argument order must follow the SQL text. An enum is
            // sent as its int value and a null as DBNull.
            foreach (var valor in parametros)
                comando.Parameters.Add(new OdbcParameter { Value = valor is Enum ? Convert.ToInt32(valor) : valor ?? DBNull.Value });
            return comando;
        }

        /// <summary>
        /// Returns the number of rows affected.
        /// </summary>
        public static int Executar(string sql, params object[] parametros)
        {
            using var conexao = AbrirConexao();
            using var comando = Comando(conexao, sql, parametros);
            return comando.ExecuteNonQuery();
        }

        public static object Escalar(string sql, params object[] parametros)
        {
            using var conexao = AbrirConexao();
            using var comando = Comando(conexao, sql, parametros);
            var valor = comando.ExecuteScalar();
            // Gives null both for a NULL value and for an empty result. Convert.ToInt32 on that
            // null gives 0.
            return valor is DBNull ? null : valor;
        }

        public static List<T> Listar<T>(string sql, Func<IDataRecord, T> mapear, params object[] parametros)
        {
            using var conexao = AbrirConexao();
            using var comando = Comando(conexao, sql, parametros);
            using var leitor = comando.ExecuteReader();
            var lista = new List<T>();
            // mapear receives the live reader while the connection is open. It must read its
            // columns right away and must not keep the record.
            while (leitor.Read())
                lista.Add(mapear(leitor));
            return lista;
        }

        /// <summary>
        /// Novo T com as propriedades simples (números, texto, datas, enums) que têm coluna de mesmo nome na linha.
        /// </summary>
        public static T Mapear<T>(IDataRecord linha) where T : new()
        {
            // A column with no writable simple property of the same name is skipped. A NULL column
            // leaves the property at its default.
            var modelo = new T();
            for (int i = 0; i < linha.FieldCount; i++)
            {
                var propriedade = typeof(T).GetProperty(linha.GetName(i), Publicas);
                if (propriedade?.CanWrite == true && Simples(propriedade.PropertyType) && !linha.IsDBNull(i))
                    propriedade.SetValue(modelo, Converter(linha.GetValue(i), propriedade.PropertyType));
            }
            return modelo;
        }

        public static T Valor<T>(IDataRecord linha, string coluna)
        {
            var valor = linha[coluna];
            // NULL becomes default(T), so Valor<int> returns 0 and Valor<string> returns null.
            return valor is DBNull ? default : (T)Converter(valor, typeof(T));
        }

        /// <summary>
        /// INSERT das propriedades simples graváveis do modelo (menos a coluna id) e das colunas extras.
        /// Com colunaId, devolve o id gerado (RETURNING) na propriedade de mesmo nome.
        /// </summary>
        public static void Inserir(string tabela, object modelo, string colunaId, params (string coluna, object valor)[] extras)
        {
            // colunaId is excluded ignoring case. When colunaId is null, Equals is false and no
            // property is excluded. Extra columns come after the properties.
            var colunas = modelo.GetType().GetProperties(Publicas)
                .Where(p => p.CanWrite && Simples(p.PropertyType) && !p.Name.Equals(colunaId, StringComparison.OrdinalIgnoreCase))
                .Select(p => (coluna: p.Name, valor: p.GetValue(modelo)))
                .Concat(extras).ToList();
            // Properties A and B on table t give "INSERT INTO t (A, B) VALUES (?, ?)", with the
            // values in the same order.
            var sql = $"INSERT INTO {tabela} ({string.Join(", ", colunas.Select(c => c.coluna))}) VALUES ({string.Join(", ", colunas.Select(c => "?"))})";
            var valores = colunas.Select(c => c.valor).ToArray();
            if (colunaId == null)
            {
                Executar(sql, valores);
                return;
            }
            var id = modelo.GetType().GetProperty(colunaId, Publicas);
            // The generated id is converted to the property's type and written back into the
            // model.
            id.SetValue(modelo, Converter(Escalar($"{sql} RETURNING {colunaId}", valores), id.PropertyType));
        }

        private static bool Simples(Type tipo)
        {
            // A nullable type such as int? is judged and converted as its underlying type.
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            return tipo.IsPrimitive || tipo.IsEnum || tipo == typeof(string) || tipo == typeof(decimal) || tipo == typeof(DateTime);
        }

        private static object Converter(object valor, Type tipo)
        {
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            // Enums are read from integer columns.
            if (tipo.IsEnum)
                return Enum.ToObject(tipo, Convert.ToInt32(valor, CultureInfo.InvariantCulture));
            // psqlODBC devolve boolean como "1"/"0"
            if (tipo == typeof(bool) && valor is string texto)
                return texto == "1" || texto.StartsWith("t", StringComparison.OrdinalIgnoreCase);
            // Invariant culture keeps the conversion independent of the pt-BR culture set by the
            // example program.
            return Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);
        }
    }
}
