/*
 * Lets a user check a signed document by its token and then view or save the stored file.
 * btnVerificarDoc_Click uppercases the typed token into codTokenDocumento and calls validaToken.
 * validaToken reads the first row of prcDeclaracaoAssinadaLista, shows the detail controls and
 * fills them. The view and download handlers reuse that field, reload the record through
 * carregaDeclaracaoAssinada and build paths by appending file names to Conexao.destinoPath.
 */
using System;
using AssinaturaDigital.br.DTO;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Data;

namespace AssinaturaDigital.br.View
{
    /// <summary>
    /// Interaction logic for validador.xaml
    /// </summary>
    public partial class validador : Page
    {
        /// <summary>
        /// The token is shared by every handler. It starts empty and is set only by
        /// btnVerificarDoc_Click.
        /// </summary>
        private string codTokenDocumento = "";
        
        public validador()
        {
            InitializeComponent();
        }

        public void validaToken()
        {
            SqlConnection conn = null;

            try
            {
                conn = Conexao.obterConexao();

                SqlCommand cmd = new SqlCommand("prcDeclaracaoAssinadaLista", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@codTokenDocumento", SqlDbType.VarChar).Value = this.codTokenDocumento;

                SqlDataReader dr = cmd.ExecuteReader();
                DeclaracaoHistorico hisDeclaracao = null;

                // Only the first row is used. With no row a message is shown, and the return still
                // passes through finally, which closes the connection.
                if (dr.Read())
                {
                    hisDeclaracao = new DeclaracaoHistorico
                    {
                        aluno = new Aluno
                            {
                                matricula = dr["matricula"].ToString(),
                                alunome = dr["alunome"].ToString()
                            },
                        docAssinado = new DocumentosAssinados
                            {
                                dataAssinatura = dr["dataAssinatura"].ToString(),
                                codTokenDocumento = this.codTokenDocumento,
                                tipoDocumento = new TipoDocumentos
                                    {
                                        TipoDocumentoNome = dr["TipoDocumentoNome"].ToString()
                                    },
                                nomeArquivo = dr["nomearquivo"].ToString(),
                                txtArquivo = dr["txtarquivo"].ToString()

                            }
                    };
                }
                else
                {
                    MessageBox.Show("Código não encontrado", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                ShowInfoDeclaracao();
                txtnome.Text = hisDeclaracao.aluno.alunome;
                txtMatricula.Text = hisDeclaracao.aluno.matricula;
                txtData.Text = hisDeclaracao.docAssinado.dataAssinatura;
                txtTipoDoc.Text = hisDeclaracao.docAssinado.tipoDocumento.TipoDocumentoNome;
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is handled here. A SqlException or the exception
                // from a failed open propagates out of the click handler.
                MessageBox.Show(e.Message);
            }
            finally
            {
                Conexao.fecharConexao();
            }
        }

        /// <summary>
        /// Copies txtnome's visibility to all ten detail controls, turning Hidden into Visible. A
        /// Collapsed or Visible value is copied unchanged, so a Collapsed txtnome leaves every
        /// control collapsed.
        /// </summary>
        public void ShowInfoDeclaracao()
        {
            Visibility toggleView = txtnome.Visibility;

            if (toggleView == Visibility.Hidden)
            {
                toggleView = Visibility.Visible;
            }

            txtnome.Visibility = toggleView;
            txtMatricula.Visibility = toggleView;
            txtData.Visibility = toggleView;
            txtTipoDoc.Visibility = toggleView;
            lbNome.Visibility = toggleView;
            lbMatricula.Visibility = toggleView;
            lbData.Visibility = toggleView;
            lbTipoDoc.Visibility = toggleView;
            btnBaixarDoc.Visibility = toggleView;
            btnVerDoc.Visibility = toggleView;
        }

        private void btnVerificarDoc_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected. The token is then looked up in uppercase, so "ab12"
            // is searched as "AB12".
            if (txtCodToken.Text != "")
            {
                this.codTokenDocumento = txtCodToken.Text.ToUpper();
                validaToken();
            }
            else
            {
                MessageBox.Show("Informe o código para validação!", "Atenção", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void btnVerDoc_Click(object sender, RoutedEventArgs e)
        {
            string pathDestino = Conexao.destinoPath;

            DeclaracaoHistorico hisDeclaracao = new DeclaracaoHistorico();
            hisDeclaracao = hisDeclaracao.carregaDeclaracaoAssinada(codTokenDocumento);

            // The paths are plain concatenation, so destinoPath needs its trailing separator:
            // "X:\docs\" plus "T1" gives "X:\docs\T1".
            string caminhoNomeArquivo = pathDestino + hisDeclaracao.docAssinado.nomeArquivo;
            string caminhoTXTNomeArquivo = pathDestino + hisDeclaracao.docAssinado.txtArquivo;

            try
            {
                if (File.Exists(caminhoNomeArquivo))
                {
                    // The stored file is copied under its display name before the default program
                    // opens it. File.Copy without overwrite throws if that copy already exists,
                    // and the catch shows the message.
                    File.Copy(caminhoNomeArquivo, caminhoTXTNomeArquivo);

                    Process process = new Process();
                    process.StartInfo.FileName = caminhoTXTNomeArquivo;
                    process.Start();
                    // Blocks this handler until the started process exits, and only then deletes
                    // the copy.
                    process.WaitForExit();

                    File.Delete(caminhoTXTNomeArquivo);
                }
                else
                {
                    MessageBox.Show("Arquivo não encontrado!");
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // The copy is deleted whenever the stored file exists, even after an error.
                // File.Delete does not throw when the copy is missing.
                if (File.Exists(caminhoNomeArquivo))
                {
                    File.Delete(caminhoTXTNomeArquivo);
                }
            }
        }

        private void btnBaixarDoc_Click(object sender, RoutedEventArgs e)
        {
            string pathDestino = Conexao.destinoPath;

            DeclaracaoHistorico hisDeclaracao = new DeclaracaoHistorico();
            hisDeclaracao = hisDeclaracao.carregaDeclaracaoAssinada(codTokenDocumento);

            string caminhoNomeArquivo = pathDestino + hisDeclaracao.docAssinado.nomeArquivo;
            string caminhoTXTNomeArquivo = pathDestino + hisDeclaracao.docAssinado.txtArquivo;
            string arquivoSalvo = "";

            try
            {
                // FileInfo only supplies the folder that the dialog opens in. The file does not
                // have to exist for this.
                FileInfo fi = new FileInfo(caminhoNomeArquivo);
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = hisDeclaracao.docAssinado.txtArquivo; //Default file name
                saveFileDialog.DefaultExt = ".pdf"; //Default file extension
                saveFileDialog.InitialDirectory = fi.DirectoryName;

                // Show save file dialog box
                Nullable<bool> result = saveFileDialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    arquivoSalvo = saveFileDialog.FileName;
                    // Overwrites any file already at the chosen path. Success is then judged by
                    // whether that path exists.
                    File.Copy(caminhoNomeArquivo, saveFileDialog.FileName, true);

                    if (File.Exists(saveFileDialog.FileName))
                        MessageBox.Show("Concluido", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    else
                        MessageBox.Show("Erro ao gerar o arquivo.", "Atenção", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Deletes the display-named file in the storage folder unless the user saved to
                // exactly that path, compared ignoring case. With destinoPath "X:\docs\" and
                // txtArquivo "A_B.pdf", saving to "x:\DOCS\A_B.pdf" keeps the file. Saving
                // anywhere else deletes it, and so does cancelling, because arquivoSalvo stays
                // empty.
                if (File.Exists(caminhoNomeArquivo) && !String.Equals(Path.GetFullPath(caminhoTXTNomeArquivo), arquivoSalvo, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(caminhoTXTNomeArquivo);
                }
            }
        }
    }
}
