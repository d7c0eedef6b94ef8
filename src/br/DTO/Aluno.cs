/*
 * Holds a student's record and loads one by its enrollment key with a parameterized query, copying
 * a subset of columns into a new instance that is returned even when the load fails.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data.SqlClient;
using System.Data;
namespace AssinaturaDigital.br.DTO
{
    public class Aluno
    {

        public string matricula { get; set; }
        public string alunome { get; set; }
        public int alutipocod { get; set; }
        public string alusituac { get; set; }
        public int centro { get; set; }
        public string centro_str_cidade { get; set; }
        
        public int alusex { get; set; }
        public int turperiodo { get; set; }

        public int curcod { get; set; }
        public int curriculo { get; set; }


        /// <summary>
        /// Always returns a new Aluno: with no matching row its fields keep their defaults, and
        /// with several rows the last one read wins. Any exception, including a failed conversion
        /// of a null centro, curcod or alutipo_cod column, is shown in a message box and the partly
        /// filled object is returned.
        /// </summary>
        public Aluno carregaAlunoPorMatricula(string matricula)
        {
            Aluno al = new Aluno();
            try
            {
                string strSql = "select * from alunos where matricula = @matricula";


                SqlConnection myConnection = Conexao.obterConexao();
                SqlCommand cmdSelect = new SqlCommand(strSql, myConnection);
                cmdSelect.CommandType = CommandType.Text;
                cmdSelect.Parameters.AddWithValue("@matricula", matricula);
                SqlDataReader reader = cmdSelect.ExecuteReader();
                while (reader.Read())
                {
                    al.matricula = reader["matricula"].ToString();
                    al.alunome = reader["alunome"].ToString().Trim();
                    al.alusituac = reader["alusituac"].ToString();
                    al.centro = System.Convert.ToInt32(reader["centro"]);
               
                    al.curcod = System.Convert.ToInt32(reader["curcod"]);
                    al.alutipocod = System.Convert.ToInt32(reader["alutipo_cod"]);
                }
                myConnection.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return al;
        }

   



    }
}
