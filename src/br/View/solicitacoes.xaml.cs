/*
 * Lists pending requests for a chosen year and semester and signs documents for the checked
 * students with a token certificate. Choosing an item in slcAnoSem calls solicitacaoListar with
 * "Solicitado", which binds DeclaracaoHistorico items to lbDeclaracoes. AssinarDocumentos reads
 * the document-type check boxes and each item's checkbox flag, gets a certificate from
 * AssinaDocumentos, then for each student loads its data, generates one or two documents and signs
 * each into the folder from Conexao.destinoPath. Observation and preview buttons open separate
 * windows for the record named by their Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using AssinaturaDigital.br.DTO;
using System.Data.SqlClient;
using System.Data;

namespace AssinaturaDigital.br.View
{
    /// <summary>
    /// Interaction logic for solicitacoes.xaml
    /// </summary>
    public partial class solicitacoes : Page
    {

        /// <summary>
        /// Rows read by the last solicitacaoListar call, shown in numRegistros.
        /// </summary>
        int countRegistros = 0;
        /// <summary>
        /// Chosen document type, kept as a field between clicks: 1 and 2 are single types, 0 means
        /// both types 1 and 2.
        /// </summary>
        int tipoDocumento = 0;
        /// <summary>
        /// Path returned by the latest geraDocumento call, handed to AssinaDoc.
        /// </summary>
        string source;
        Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
        /// <summary>
        /// Read once when the page is constructed.
        /// </summary>
        string destino = Conexao.destinoPath;

        public solicitacoes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each item also records the ano, sem and situacao it was listed with. Only
        /// InvalidOperationException is caught and shown; Conexao.fecharConexao runs in every case.
        /// </summary>
        public void solicitacaoListar(string ano, string sem, string situacao)
        {
            try
            {
                SqlConnection con = Conexao.obterConexao();
                SqlCommand cmdSelect = new SqlCommand("PRC_DECLARACAO_MATRICULA_LISTA_ALUNOS_SOLICITACAO", con);
                cmdSelect.CommandType = System.Data.CommandType.StoredProcedure;
                cmdSelect.Parameters.Add("@ano", SqlDbType.VarChar).Value = ano;
                cmdSelect.Parameters.Add("@semestre", SqlDbType.VarChar).Value = sem;
                cmdSelect.Parameters.Add("@opcao", SqlDbType.VarChar).Value = situacao;
                cmdSelect.Parameters.Add("@pais", SqlDbType.VarChar).Value = "0"; //0 não, 1 sim
                // Type 0 is always sent here, unlike the signed-documents page, which passes the
                // chosen type.
                cmdSelect.Parameters.Add("@TipoDocumento", SqlDbType.Int).Value = 0;
               
                SqlDataReader reader = cmdSelect.ExecuteReader();
                countRegistros = 0;
                List<DeclaracaoHistorico> lstSolicitacoes = new List<DeclaracaoHistorico>();

                while (reader.Read())
                {
                    string nome = reader["alunome"].ToString();
                    countRegistros++;
                    DeclaracaoHistorico declarDoc = new DeclaracaoHistorico();
                    Aluno aln = new Aluno();
                    aln.alunome = nome.Trim();
                    aln.matricula = reader["matricula"].ToString();
                    aln.centro_str_cidade = reader["centro_str_cidade"].ToString();
                    declarDoc.idSolicitacao = System.Convert.ToInt32(reader["id_solicitacao"]);
                    declarDoc.checkbox = false;
                  
                    declarDoc.dataSolicitacao = reader["data_solicitacao"].ToString();
                    declarDoc.aluno = aln;
                    declarDoc.ano = ano;
                    declarDoc.semestre = sem;
                    declarDoc.situacao = situacao;
                    lstSolicitacoes.Add(declarDoc);




                }

                lbDeclaracoes.ItemsSource = lstSolicitacoes;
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

        private void toggleCheckBox(object sender, RoutedEventArgs e)
        {
            CheckAllBoxes(lbDeclaracoes, (bool)this.chkMarcarTodos.IsChecked);
        }

        /// <summary>
        /// Recursively walks the visual tree below obj with VisualTreeHelper and sets IsChecked on
        /// the CheckBox elements it reaches.
        /// </summary>
        public static void CheckAllBoxes(DependencyObject obj, bool isChecked)
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                if (obj is CheckBox)
                    ((CheckBox)obj).IsChecked = isChecked;
                else
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                    CheckAllBoxes(child, isChecked);
                }
            }
        }








        private void AssinarDocumentos(object sender, RoutedEventArgs e)
        {

            List<DeclaracaoHistorico> lstSelecionados = new List<DeclaracaoHistorico>();

            // The type is decided in order: DecMat alone gives 1, Historico alone gives 2, and
            // both checked overrides either to 0. When both are unchecked the click stops with a
            // warning.
            if (chkDecMat.IsChecked == true && chkDecMat.IsChecked != null)
                tipoDocumento = 1;
            if (chkHistorico.IsChecked == true && chkHistorico.IsChecked != null)
                tipoDocumento = 2;
            if ((chkDecMat.IsChecked == true && chkDecMat.IsChecked != null) && (chkHistorico.IsChecked == true && chkHistorico.IsChecked != null)) 
                tipoDocumento = 0;
            if ((chkDecMat.IsChecked == false) && (chkHistorico.IsChecked == false)) {
                MessageBox.Show("Selecione o tipo de documento.", "Atenção", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }




            // Selection comes from each item's checkbox property, not from the visual check boxes
            // directly.
            foreach (DeclaracaoHistorico solicitacao in lbDeclaracoes.Items)
            {
             
                if (solicitacao.checkbox == true)
                {
                  
                    
                    lstSelecionados.Add(solicitacao);
                }
            }
            if (lstSelecionados.Count == 0)
            {
                MessageBox.Show("Nenhum aluno selecionado.", "Atenção", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else {

                AssinaDocumentos assinador = new AssinaDocumentos();
                System.Security.Cryptography.X509Certificates.X509Certificate2 certToken = assinador.ObterToken();


                // A null certificate ends the click without a message from this method, before
                // frAguarde and lbAguarde are shown.
                if (certToken == null)
                {
                    return;
                }
                else {



                    

                    frAguarde.Visibility = Visibility.Visible;
                    lbAguarde.Visibility = Visibility.Visible;

                    try
                    {
                        // For each student, DadosAlunosDeclaracaoListar fills the record before
                        // generation, and docAssinado is replaced with a new object carrying the
                        // type id before each geraDocumento call. If AssinaDoc returns false the
                        // method returns at once: later students are skipped, the finally block
                        // hides the wait elements and "Concluido" is not shown.
                        foreach (DeclaracaoHistorico dh in lstSelecionados)
                        {
                            dh.DadosAlunosDeclaracaoListar(dh);
                            if (tipoDocumento == 0)
                            {
                                // Type 0 produces two signed documents per student, type 1 first
                                // and then type 2.
                                dh.docAssinado = new DocumentosAssinados() { tipoDocumento = new TipoDocumentos() { idTipoDocumento = 1 } };
                                source = dh.geraDocumento(dh, 1);
                                if (!assinador.AssinaDoc(certToken, source, destino, dh))
                                    return;
                                dh.docAssinado = new DocumentosAssinados() { tipoDocumento = new TipoDocumentos() { idTipoDocumento = 2 } };
                                source = dh.geraDocumento(dh,2);
                                if(!assinador.AssinaDoc(certToken, source, destino, dh))
                                    return;
                            }
                            else
                            {
                                dh.docAssinado = new DocumentosAssinados() { tipoDocumento = new TipoDocumentos() { idTipoDocumento = tipoDocumento } };
                                source = dh.geraDocumento(dh, tipoDocumento);
                                if(!assinador.AssinaDoc(certToken, source, destino, dh))
                                    return;
                            }
                            
                            // Reloads the Solicitado list after each student; the loop is
                            // unaffected because it runs over lstSelecionados, not
                            // lbDeclaracoes.Items.
                            string anoSem = ((ComboBoxItem)slcAnoSem.SelectedItem).Content.ToString();
                            string anoCombo = anoSem.Substring(0, 4);
                            string semCombo = anoSem.Substring(5, 1);
                            string situacao = "Solicitado";
                            solicitacaoListar(anoCombo, semCombo, situacao);


                        }
                    }
                    finally
                    {
                        // Runs on a return from inside the loop as well, so the wait elements are
                        // hidden whether signing completes, stops or throws.
                        frAguarde.Visibility = Visibility.Hidden;
                        lbAguarde.Visibility = Visibility.Hidden;
                    }
                   
                  


                    MessageBox.Show("Concluido", "Confirmação", MessageBoxButton.OK, MessageBoxImage.Asterisk);

               }


            }


        }









        /// <summary>
        /// Both buttons carry the request key in Tag, reload the full record with carregaDeclaracao
        /// and open a non-modal window for it.
        /// </summary>
        public void bntVerObservacao(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            DeclaracaoHistorico decHist = new DeclaracaoHistorico();
            decHist = decHist.carregaDeclaracao(btn.Tag.ToString());
            WindowObs windObs = new WindowObs(decHist);
            windObs.Show();
        }

        public void btnVisualizar(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            DeclaracaoHistorico decHist = new DeclaracaoHistorico();
            decHist = decHist.carregaDeclaracao(btn.Tag.ToString());
            WindownDoc windDoc = new WindownDoc(decHist);
            windDoc.Show();
        }


        /// <summary>
        /// Takes the first four characters of the item's text as the year and the sixth as the
        /// semester, so a text shorter than six characters makes Substring throw. Only "Solicitado"
        /// requests are listed.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string anoSem = ((ComboBoxItem)slcAnoSem.SelectedItem).Content.ToString();
            string anoCombo =   anoSem.Substring(0,4);
            string semCombo = anoSem.Substring(5, 1);
            string situacao = "Solicitado";
            solicitacaoListar(anoCombo, semCombo, situacao);
        }




    }
}
