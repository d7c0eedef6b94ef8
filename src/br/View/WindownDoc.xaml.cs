/*
 * Window for choosing which document to produce for a request. The constructor shows the
 * declaration button that matches the student's situation and stores the request id in each
 * button's Tag. Each click handler reloads the request from the database, fills the enrollment
 * data and calls geraDocumento. It then opens the resulting PDF with the system's default program,
 * waits for that program to exit and deletes the file.
 */
using AssinaturaDigital.br.DTO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace AssinaturaDigital.br.View
{
    /// <summary>
    /// Lógica interna para WindownDoc.xaml
    /// </summary>
    public partial class WindownDoc : Window
    {
        /// <summary>
        /// dec.aluno must be set, since ShowDocumentos reads its situation.
        /// </summary>
        public WindownDoc(DeclaracaoHistorico dec)
        {
            InitializeComponent();
            ShowDocumentos(dec);
        }

        public void ShowDocumentos(DeclaracaoHistorico dec)
        {
            // Situation "FR" shows the graduate declaration and hides the enrollment one; any
            // other value does the reverse. The transcript button stays as declared in XAML.
            if (dec.aluno.alusituac == "FR")
            {
                btnDecMat.Visibility = Visibility.Collapsed;
                btnDecForm.Visibility = Visibility.Visible;
            }
            else
            {
                btnDecMat.Visibility = Visibility.Visible;
                btnDecForm.Visibility = Visibility.Collapsed;
            }

            // Handlers read the id back from Tag and reload everything, so dec itself is not kept
            // by the window.
            btnDecForm.Tag = dec.idSolicitacao;
            btnDecMat.Tag = dec.idSolicitacao;
            btnHistEsc.Tag = dec.idSolicitacao;
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Order matters: carregaDeclaracao returns the instance, and DadosAlunosDeclaracaoListar
        /// runs on that same instance so periodo is set before geraDocumento. Type 1 is the
        /// declaration; geraDocumento picks the graduate template from alusituac itself.
        /// </summary>
        private void btnDecForm_Click(object sender, RoutedEventArgs e)
        {
            string nomeArquivo = "";
            Button btn = (Button)sender;
            DeclaracaoHistorico declaracao = new DeclaracaoHistorico();
            declaracao = declaracao.carregaDeclaracao(btn.Tag.ToString());
            declaracao.DadosAlunosDeclaracaoListar(declaracao);
            nomeArquivo = declaracao.geraDocumento(declaracao, 1);
            try
            {
                // geraDocumento returns "" on failure, File.Exists("") is false, and the user sees
                // the error message.
                if (File.Exists(nomeArquivo))
                {
                    // Starting the PDF by file name opens it in its associated program.
                    // WaitForExit blocks this UI thread until that process ends, and only then is
                    // the file deleted.
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = nomeArquivo;
                    process.Start();
                    process.WaitForExit();
                    File.Delete(nomeArquivo);
                }
                else
                {
                    MessageBox.Show ("Erro ao gerar arquivo!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Removes the file when opening or waiting threw before the delete inside try.
                if (File.Exists(nomeArquivo))
                {
                    File.Delete(nomeArquivo);
                }
            }
        }

        private void btnHistEsc_Click(object sender, RoutedEventArgs e)
        {
            string nomeArquivo = "";
            Button btn = (Button)sender;
            DeclaracaoHistorico declaracao = new DeclaracaoHistorico();
            declaracao = declaracao.carregaDeclaracao(btn.Tag.ToString());
            declaracao.DadosAlunosDeclaracaoListar(declaracao);
            // Type 2 builds the transcript, with page-number footers instead of the form code.
            nomeArquivo = declaracao.geraDocumento(declaracao, 2);
            try
            {
                if (File.Exists(nomeArquivo))
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = nomeArquivo;
                    process.Start();
                    process.WaitForExit();
                    File.Delete(nomeArquivo);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar arquivo!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (File.Exists(nomeArquivo))
                {
                    File.Delete(nomeArquivo);
                }
            }
        }

        /// <summary>
        /// Same flow as btnDecForm_Click; geraDocumento chooses the enrollment template from the
        /// course code.
        /// </summary>
        public void btnDecMat_Click(object sender, RoutedEventArgs e)
        {
            string nomeArquivo = "";
            Button btn = (Button)sender;
            DeclaracaoHistorico declaracao = new DeclaracaoHistorico();
            declaracao = declaracao.carregaDeclaracao(btn.Tag.ToString());
            declaracao.DadosAlunosDeclaracaoListar(declaracao);
            nomeArquivo = declaracao.geraDocumento(declaracao, 1);
            try
            {
                if (File.Exists(nomeArquivo))
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = nomeArquivo;
                    process.Start();
                    process.WaitForExit();
                    File.Delete(nomeArquivo);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar arquivo!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (File.Exists(nomeArquivo))
                {
                    File.Delete(nomeArquivo);
                }
            }
        }
    }
}
