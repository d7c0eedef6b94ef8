using System;
using System.Data.SqlClient;


namespace AssinaturaDigital
{
    class Conexao 
    {
        
        private static string connString = "Data Source=vsrvsql.campus.example; Initial Catalog=SOLROREL_ACAD; Trusted_Connection=yes;";
        private static SqlConnection conn = null;

        public static string destinoPath = @"\\10.0.0.233\assinaturadigital$\";

        public static SqlConnection obterConexao()
        {
            conn = new SqlConnection(connString);

            try
            {
                conn.Open();
            }
            catch (SqlException)
            {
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
