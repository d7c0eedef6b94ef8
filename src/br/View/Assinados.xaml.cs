/*
 * Lists signed documents from the request-listing stored procedure, filtered by document type, and
 * lets the user open each stored file. AssinadosListar runs on construction with type 0 and again
 * when the type combo changes; it builds one DeclaracaoHistorico per row with its Aluno and
 * DocumentosAssinados, binds the list and shows the row count. abreDeclaracao reloads the record
 * named by the clicked button's Tag and opens a temporary copy of its file.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using System.Windows.Documents;
using AssinaturaDigital.br.DTO;
using AssinaturaDigital.br.View;

namespace AssinaturaDigital.br.View
{
    public partial class Assinados : Page
    {
        /// <summary>
        /// Rows read by the last AssinadosListar call, reset at the start of each call and shown in
        /// numRegistros.
        /// </summary>
        int countRegistros = 0;

        public Assinados()
        {
            InitializeComponent();
            AssinadosListar(0);
        }

        public void AssinadosListar(int tipo)
        {
            try
            {
                SqlConnection con = Conexao.obterConexao();
                SqlCommand cmdSelect = new SqlCommand("PRC_DECLARACAO_MATRICULA_LISTA_ALUNOS_SOLICITACAO", con);
                cmdSelect.CommandType = System.Data.CommandType.StoredProcedure;
                cmdSelect.Parameters.Add("@ano", SqlDbType.VarChar).Value = "0";
                cmdSelect.Parameters.Add("@semestre", SqlDbType.VarChar).Value = "0";
                cmdSelect.Parameters.Add("@opcao", SqlDbType.VarChar).Value = "Liberado";
                cmdSelect.Parameters.Add("@pais", SqlDbType.VarChar).Value = "0"; //0 não, 1 sim
                cmdSelect.Parameters.Add("@TipoDocumento", SqlDbType.Int).Value = tipo;

                SqlDataReader reader = cmdSelect.ExecuteReader();
                countRegistros = 0;
                List<DeclaracaoHistorico> lstAssinDoc = new List<DeclaracaoHistorico>();

                while (reader.Read())
                {
                    string nome = reader["alunome"].ToString();
                    countRegistros++;
                    Aluno aln = new Aluno();
                    aln.alunome = nome.Trim();
                    aln.matricula = reader["matricula"].ToString();
                    aln.centro_str_cidade = reader["centro_str_cidade"].ToString();

                    DocumentosAssinados docs = new DocumentosAssinados
                    {
                        codTokenDocumento = reader["codTokenDocumento"].ToString(),
                        nomeArquivo = reader["nomeArquivo"].ToString(),
                        txtArquivo = reader["txtArquivo"].ToString(),
                        dataAssinatura = reader["dataAssinatura"].ToString(),
                        tipoDocumento = new TipoDocumentos
                        {
                          TipoDocumentoNome = reader["TipoDocumentoNome"].ToString()
                        }
                    };

                    DeclaracaoHistorico declarDoc = new DeclaracaoHistorico
                    {
                        idSolicitacao = System.Convert.ToInt32(reader["id_solicitacao"]),
                        checkbox = false,
                        dataSolicitacao = reader["dataAssinatura"].ToString(),
                        aluno = aln,
                        docAssinado = docs
                    };


                    lstAssinDoc.Add(declarDoc);
                }

                lbAssinados.ItemsSource = lstAssinDoc;
                numRegistros.Content = "N° Registros: " + countRegistros;

            }
            catch (InvalidOperationException e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                Conexao.fecharConexao();
            }
        }

        /// <summary>
        /// The stored file nomeArquivo is copied under the name txtArquivo in the same
        /// Conexao.destinoPath folder, that copy is started as a process, and the method blocks
        /// until the process exits before deleting it, so the UI thread waits the whole time.
        /// </summary>
        public void abreDeclaracao(object sender, RoutedEventArgs e)
        {
            string rota = Conexao.destinoPath;
            Button btn = (Button)sender;
            DeclaracaoHistorico decHist = new DeclaracaoHistorico();
            decHist = decHist.carregaDeclaracaoAssinada(btn.Tag.ToString());

            string arquivoOrigem = rota + decHist.docAssinado.nomeArquivo;
            string arquivoDestino = rota + decHist.docAssinado.txtArquivo;
            try
            {
                
                if (File.Exists(arquivoOrigem))
                {
                    // File.Copy without overwrite throws if a file named txtArquivo already
                    // exists; the error is shown in a message box.
                    File.Copy(arquivoOrigem, arquivoDestino);
                    Process proc = new Process();
                    proc.StartInfo.FileName = arquivoDestino;
                    proc.Start();
                    proc.WaitForExit();
                    File.Delete(arquivoDestino);
                }
                else
                {
                    MessageBox.Show("Arquivo não encontrado!");
                }
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message);
            }
            finally
            {
                // The copy is deleted again here so it does not remain after a failure;
                // File.Delete does nothing when the file is already gone.
                if (File.Exists(arquivoOrigem))
                {
                    File.Delete(arquivoDestino);
                }
            }
        }

        private void slcTipoDocumento_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Matches on the item's Name, not its text; for example selecting the item named Hist
            // lists type 2.
            string selectedItem = ((ComboBoxItem)slcTipoDocumento.SelectedItem).Name;
            
            int codTipo = 0;
            switch (selectedItem)
            {
                case "DecMat":
                    codTipo = 1;
                    break;
                case "Hist":
                    codTipo = 2;
                    break;
                case "DecForm":
                    codTipo = 3;
                    break;
            }

            AssinadosListar(codTipo);
        }





    }
}
