/*
 * Holds a student's contract amounts, each with its spelled-out text, plus a currency symbol and
 * an installment count. ContratoAluno builds a new instance from FUN_FIN_CONTRATO_ALUNO for the
 * student's matricula and returns null on any error.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

using System.Data;
using System.Windows;

namespace AssinaturaDigital.br.DTO
{
    public class Contrato
    {
        public decimal vlrContrato { get; set; }
        public string extensoContrato { get; set; }

        public decimal vlrMatricula { get; set; }
        public string extensoMatricula { get; set; }

        public decimal vlrMensalidade { get; set; }
        public string extensoMensalidade { get; set; }

        public int qtdParcelas { get; set; }
        public string fmoedSimbolo { get; set; }

        public Contrato ContratoAluno(Aluno a)
        {
            Contrato cont = new Contrato();

            try
            {
                string sqlStr = "select * from FUN_FIN_CONTRATO_ALUNO(@matricula)";
                SqlConnection conn = Conexao.obterConexao();

                SqlCommand cmd = new SqlCommand(sqlStr, conn);
                cmd.CommandType = CommandType.Text;
                // A null matricula is sent as DBNull instead of making the command fail.
                cmd.Parameters.AddWithValue("@matricula", (object)a.matricula ?? DBNull.Value);

                SqlDataReader result = cmd.ExecuteReader();

                // Each row overwrites every field, so the last row wins. With no rows the amounts
                // and count stay 0 and the strings stay null.
                while (result.Read())
                {
                    cont.vlrContrato = Convert.ToDecimal(result["vlr_contrato"]);
                    cont.extensoContrato = result["Extenso_Contrato"].ToString();

                    cont.vlrMatricula = Convert.ToDecimal(result["VLR_MATRICULA"]);
                    cont.extensoMatricula = result["Extenso_Matricula"].ToString();

                    cont.vlrMensalidade = Convert.ToDecimal(result["VLR_MENSALIDADE"]);
                    cont.extensoMensalidade = result["Extenso_Mensalidade"].ToString();

                    cont.fmoedSimbolo = result["fmoeda_chr_simbolo"].ToString();
                    cont.qtdParcelas = Convert.ToInt32(result["qtdParcelas"]);
                }
                // This is reached only on success. The connection opened through Conexao is closed
                // directly here.
                conn.Close();

            }
            catch (Exception e)
            {
                // Any failure is shown and turns the result into null, including a failed open or
                // a value that cannot be converted.
                MessageBox.Show(e.Message);
                cont = null;
            }
            return cont;
        }
    }
}
