/*
 * Opens SQL Server connections from the connString app setting and exposes the destinoPath
 * setting. obterConexao keeps its newest connection in a static field, and fecharConexao closes
 * only that one.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;


namespace AssinaturaDigital
{
    class Conexao 
    {
        
        private static string connString = ConfigurationManager.AppSettings["connString"];
        private static SqlConnection conn = null;

        public static string destinoPath = ConfigurationManager.AppSettings["destinoPath"];

        public static SqlConnection obterConexao()
        {
            conn = new SqlConnection(connString);

            try
            {
                conn.Open();
            }
            catch (SqlException)
            {
                // The field is cleared so that a following fecharConexao does nothing. Only
                // SqlException is rewrapped.
                conn = null;
                throw new Exception("String de conexão não localizada.");
            }

            return conn;
        }   

        public static void fecharConexao()
        {
            if (conn != null)
            {
                conn.Close();
            }
        }
    }
}
