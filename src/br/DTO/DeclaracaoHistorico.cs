/*
 * Generates PDF declarations and academic transcripts for a student request. carregaDeclaracao
 * loads the request by id, DadosAlunosDeclaracaoListar adds enrollment data and builds the private
 * periodo text, and geraDocumento fills an HTML template's #NNN markers and converts it with
 * iTextSharp's HTMLWorker. The PDF is written under Conexao.destinoPath, and geraDocumento returns
 * its path, or "" when it gives up. For transcripts (type 2), geraDocumento also calls
 * carregaDadosHistorico and historicoAluno to build the subject table. Because periodo is kept on
 * the instance, DadosAlunosDeclaracaoListar must run on the same object before geraDocumento.
 * carregaDeclaracaoAssinada separately loads a signed document by token, and the database methods
 * report errors through MessageBox.
 */
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

namespace AssinaturaDigital.br.DTO
{
    public class DeclaracaoHistorico
    {
        /// <summary>
        /// Period text such as "3º e 4º", built by DadosAlunosDeclaracaoListar and read by
        /// geraDocumento for #008 and the adaptation test. It lives on this instance, not on the
        /// dec argument, so both calls must use the same object.
        /// </summary>
        private string periodo = "";
        /// <summary>
        /// Template file name under destino\template, chosen in geraDocumento from course code,
        /// student situation and document type.
        /// </summary>
        private string templateDocumento;
        /// <summary>
        /// Base folder for the output PDF, the HTML templates and the logo images referenced inside
        /// the generated HTML.
        /// </summary>
        private string destino = Conexao.destinoPath;
        public int idSolicitacao { get; set; }
        public bool checkbox { get; set; }
        public Aluno aluno { get; set; }
        public string situacao { get; set; }
        public string dataSolicitacao { get; set; }
        public string dataAutorizacao { get; set; }
        public int usuarioLiberacao { get; set; }
        public string ano { get; set; }
        public string semestre { get; set; }
        public string observacao { get; set; }
        public string obsResposta { get; set; }
        public string obsDeclaracao { get; set; }
        public bool correioAtivo { get; set; }
        public int usuarioEnvioCorreio { get; set; }
        public string dataEnvioCorreio { get; set; }
        public string comentario { get; set; }
        public string formdesc { get; set; }
        public string curnom { get; set; }
        public string descSituac { get; set; }
        /// <summary>
        /// Filled only by carregaDeclaracaoAssinada.
        /// </summary>
        public DocumentosAssinados docAssinado { get; set; }

        /// <summary>
        /// Formats a date as "day de Month de year" with the Portuguese month name; for example day
        /// 5 of month 3 gives "5 de Março de " followed by the year.
        /// </summary>
        private string exibeData(DateTime data)
        {
            string mes, diaSemana, dataCompleta = "";

            // DIA DA SEMANA
            diaSemana = data.DayOfWeek.ToString();

            switch (diaSemana)
            {
                case "1":
                    diaSemana = "Domingo";
                    break;
                case "2":
                    diaSemana = "Segunda-Feira";
                    break;
                case "3":
                    diaSemana = "Terça-Feira";
                    break;
                case "4":
                    diaSemana = "Quarta-Feira";
                    break;
                case "5":
                    diaSemana = "Quinta-Feira";
                    break;
                case "6":
                    diaSemana = "Sexta-Feira";
                    break;
                case "7":
                    diaSemana = "Sábado";
                    break;
            }

            // MES
            mes = data.Month.ToString();

            // Month is always 1 to 12, so every value reaches one of these cases.
            switch (mes)
            {
                case "1":
                    mes = "Janeiro";
                    break;
                case "2":
                    mes = "Fevereiro";
                    break;
                case "3":
                    mes = "Março";
                    break;
                case "4":
                    mes = "Abril";
                    break;
                case "5":
                    mes = "Maio";
                    break;
                case "6":
                    mes = "Junho";
                    break;
                case "7":
                    mes = "Julho";
                    break;
                case "8":
                    mes = "Agosto";
                    break;
                case "9":
                    mes = "Setembro";
                    break;
                case "10":
                    mes = "Outubro";
                    break;
                case "11":
                    mes = "Novembro";
                    break;
                case "12":
                    mes = "Dezembro";
                    break;
            }

            // DATA COMPLETA
            dataCompleta = data.Day.ToString() + " de " + mes + " de " + data.Year.ToString();
            return dataCompleta;
        }

        /// <summary>
        /// Not a registered page event: geraDocumento calls it directly to draw one line of 8-point
        /// Arial at x = right margin, y = bottom margin on the writer's current page.
        /// </summary>
        public void OnEndPage(PdfWriter writer, Document document, string situac, int numPages)
        {
            // DEFINI O CABEÇALHO A SER INSERIDO NO FINAL DE CADA PAGINA NO DOCUMENTO (CÓD FORMULÁRIO)
            PdfContentByte cb = writer.DirectContent;
            ColumnText ct = new ColumnText(cb);

            string txt_adicion = "";
            // Situation "FR" selects the RA015 form-code line; any other situation, including
            // empty, starts with the RA009 line.
            if (situac == "FR")
            {
                txt_adicion = "RA015" +
                              "                      Versão 07                           Vigência 12/06/2015                                                  CI02 Versão 03 Vigência 06/04/2011";
            }
            else
            {
                txt_adicion = "RA009" +
                              "     Versão 08 Vigência 12/06/2015" +
                              "                                                                                            CI02 Versão 03 Vigência 06/04/2011";
            }
            

            // An empty situation with a positive page total replaces the form code with
            // "current/total", for example "2/2"; geraDocumento uses this only for transcripts.
            if ((situac == "") && (numPages> 0))
            {
                txt_adicion = writer.PageNumber.ToString() + "/" + numPages;
            }

            
            cb.BeginText();
            // IDENTITY_H with embedding lets accented Portuguese characters render in the footer.
            cb.SetFontAndSize(BaseFont.CreateFont("C:\\Windows\\Fonts\\arial.ttf", BaseFont.IDENTITY_H, true), 8);
            cb.SetTextMatrix(document.RightMargin, document.BottomMargin);
            cb.ShowText(txt_adicion);
            cb.EndText();
        }

        /// <summary>
        /// Returns a new object rather than filling this one. Each row overwrites the fields, so
        /// the last row wins; with no rows aluno stays null and idSolicitacao stays 0. On any
        /// error, including a non-numeric id in Convert.ToInt32, it shows the message and returns
        /// whatever was filled so far.
        /// </summary>
        public DeclaracaoHistorico carregaDeclaracao(string idSolicitacao)
        {
            DeclaracaoHistorico declaracao = new DeclaracaoHistorico();
            try
            {
                string selectDeclaracao = "select * from tbl_declaracao_matricula_historico where id_solicitacao = @id_solicitacao";
                SqlConnection conexao = Conexao.obterConexao();
                SqlCommand cmdDeclaracao = new SqlCommand(selectDeclaracao, conexao);
                cmdDeclaracao.CommandType = CommandType.Text;
                cmdDeclaracao.Parameters.Add("@id_solicitacao", SqlDbType.VarChar).Value = idSolicitacao;
                SqlDataReader readDeclaracao = cmdDeclaracao.ExecuteReader();
                while (readDeclaracao.Read())
                {
                    Aluno aluno = new Aluno();
                    declaracao.aluno = aluno.carregaAlunoPorMatricula(readDeclaracao["matricula"].ToString());
                    declaracao.ano = readDeclaracao["ano"].ToString();
                    declaracao.semestre = readDeclaracao["semestre"].ToString();
                    declaracao.idSolicitacao = Convert.ToInt32(idSolicitacao);
                    declaracao.observacao = readDeclaracao["observacao"].ToString();
                    declaracao.obsResposta = readDeclaracao["observacao_resposta"].ToString();
                    declaracao.obsDeclaracao = readDeclaracao["Observacao_declaracao"].ToString();
                }
                conexao.Close();
            } catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return declaracao;
        }

        /// <summary>
        /// Looks up a signed document by its token through a stored procedure. The returned aluno
        /// carries only matricula. Only InvalidOperationException is caught here; other exceptions
        /// propagate after the finally block closes the connection through Conexao.
        /// </summary>
        public DeclaracaoHistorico carregaDeclaracaoAssinada(string codTokenDocumento)
        {
            DeclaracaoHistorico declaracao = new DeclaracaoHistorico();
            try
            {
                SqlConnection conexao = Conexao.obterConexao();
                SqlCommand cmdDeclaracao = new SqlCommand("prcDeclaracaoAssinadaLista", conexao);
                cmdDeclaracao.CommandType = CommandType.StoredProcedure;
                cmdDeclaracao.Parameters.Add("@codTokenDocumento", SqlDbType.VarChar).Value = codTokenDocumento;
                SqlDataReader readDeclaracao = cmdDeclaracao.ExecuteReader();
                while (readDeclaracao.Read())
                {
                    Aluno aluno = new Aluno();
                    aluno.matricula = readDeclaracao["matricula"].ToString();
                    DocumentosAssinados doc = new DocumentosAssinados();
                    doc.codTokenDocumento = readDeclaracao["codTokenDocumento"].ToString();
                    doc.nomeArquivo = readDeclaracao["nomeArquivo"].ToString();
                    doc.txtArquivo = readDeclaracao["txtArquivo"].ToString();
                    doc.dataAssinatura = readDeclaracao["dataAssinatura"].ToString();
                    
                    declaracao.aluno = aluno;
                    declaracao.docAssinado = doc;
                }
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                Conexao.fecharConexao();
            }
            return declaracao;
        }

        /// <summary>
        /// tipoDocumento 2 produces a transcript and any other value a declaration. It expects the
        /// fields filled by carregaDeclaracao and DadosAlunosDeclaracaoListar. It returns "" when a
        /// center that needs a contract has none, or when the transcript query fails.
        /// </summary>
        public string geraDocumento(DeclaracaoHistorico dec, int tipoDocumento)
        {
            string sexo;
            string frase3 = "";
            string txtObs = "";
            string dataGer = "";
            string txtAdaptacao = "";
            string curso = "";
            string nomeArquivo;
            string historicoEscolar = "";
            int centro = dec.aluno.centro;

            // Definindo sexo (o/a)
            if (dec.aluno.alusex == 1)
            {
                // alusex 1 gives the ending "a", any other value "o"; the letter fills #004 in the
                // template.
                sexo = "a";
            }
            else
            {
                sexo = "o";
            }

            // Fora dos centros 600, 601, 602 e 900 informa o valor do semestre
            if (centro != 600 && centro != 601 && centro != 602 && centro != 900)
            {
                // Centers other than 600, 601, 602 and 900 need a contract for the value sentence;
                // without one no document is produced.
                Contrato contratoAluno = new Contrato().ContratoAluno(dec.aluno);
                if (contratoAluno == null)
                {
                    return "";
                }
                // States the semester total, the first (enrollment) installment and five further
                // installments, each with its amount in words.
                frase3 = "<br><p>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;\r\n\t\t\t\t" +
                         "        Declaramos, ainda, que o valor total do semestre é de " + contratoAluno.fmoedSimbolo + contratoAluno.vlrContrato + " (" + contratoAluno.extensoContrato +
                         "), sendo a 1ª parcela (matrícula) no valor de " + contratoAluno.fmoedSimbolo + contratoAluno.vlrMatricula + " (" + contratoAluno.extensoMatricula + 
                         ") e as demais 05 parcelas no valor de " + contratoAluno.fmoedSimbolo + contratoAluno.vlrMensalidade + " (" + contratoAluno.extensoMensalidade + ") cada uma, conforme cláusula 6 do seu contrato de prestação de serviços para o " + dec.semestre + "º semestre de " + dec.ano + ".</p>";
            }

            // Se for ProUni
            if (dec.aluno.alutipocod == 47)
            {
                // Overrides the contract sentence when the student type is 47, so a student who
                // meets both conditions gets only this text.
                frase3 = "<br><p>Declaramos, ainda, que o(a) aluno(a) faz parte como bolsista do Programa Universidade Para Todos - ProUni, criado pelo Governo Federal em 2004 e institucionalizado pela Lei nº. 11.096 de 13 de janeiro de 2005.</p>";
            }

            // Se tiver observação
            if (dec.obsDeclaracao != "")
            {
                // A non-empty observation becomes its own paragraph for #010.
                txtObs = "<br><p> " + dec.obsDeclaracao + " </p>";
            }

            // Definindo data da assinatura
            if (dec.dataAutorizacao == "")
            {
                // Without an authorization date the document is dated today; otherwise the stored
                // date is parsed with Convert.ToDateTime under the current culture.
                dataGer = "Brasília-DF, " + exibeData(DateTime.Now);
            }
            else
            {
                dataGer = "Brasília-DF, " + exibeData(Convert.ToDateTime(dec.dataAutorizacao));
            }

            // Definindo o curso
            switch (dec.aluno.curcod)
            {
                // Only course codes 101, 125 and 126 set a template and course name here; other
                // codes leave templateDocumento and curso unchanged.
                case 101:
                    templateDocumento = "templateADM.html";
                    curso = "graduação em Administração";
                    break;
                case 125:
                    templateDocumento = "templateTADS.html";
                    curso = "Tecnologia em Análise e Desenvolvimento de Sistemas";
                    break;
                case 126:
                    templateDocumento = "templateTGF.html";
                    curso = "Tecnologia em Gestão Financeira";
                    break;
            }

            // Situation "FR" overrides the course template.
            if (dec.aluno.alusituac == "FR")
            {
                templateDocumento = "templateFormado.html";
            }

            // The transcript template overrides both earlier choices. carregaDadosHistorico must
            // run first because historicoAluno reads aluno.curriculo, which that method sets.
            if (tipoDocumento == 2)
            {
                carregaDadosHistorico(dec);
                templateDocumento = "templateHistorico.html";

                // Definindo o historico do aluno.
                historicoEscolar = historicoAluno(dec.aluno.matricula.ToString(), dec.aluno.curriculo.ToString());
                // null means the transcript query failed.
                if (historicoEscolar == null)
                {
                    return "";
                }
            }
            
            // Se mais de um período no semestre
            if (periodo.Length > 3)
            {
                // A single period such as "3º" or "10º" has at most 3 characters, while two joined
                // as "3º e 4º" (7 characters) pass the test and add the adaptation phrase.
                txtAdaptacao = "em sistema de adaptação de grade curricular ";
            }


            // Folder, name and matricula are joined with no separator, so destino has to end with
            // one. FileMode.Create below overwrites any earlier file with the same name.
            nomeArquivo = this.destino + dec.aluno.alunome + dec.aluno.matricula + ".pdf";

            // Create the Document object
            Document document = new Document(PageSize.A4);

            if (tipoDocumento == 2)
            {
                // Transcripts use margins of 30/25 points and declarations 50/35, leaving more
                // room for the subject table.
                document.SetMargins(30, 30, 25, 25);
            } else
            {
                document.SetMargins(50, 50, 35, 35);
            }
            
            document.AddCreationDate();

            // Create the PDF Writer
            FileStream os = new FileStream(nomeArquivo, FileMode.Create);
            // The writer has to be attached before document.Open.
            PdfWriter pdfWriter = PdfWriter.GetInstance(document, os);
                        
            // Open the Document for writing
            document.Open();
            // Last page number that received a transcript footer; starting at 0 makes the first
            // page get one.
            int i = 0;

            WebClient wc = new WebClient();
            // Reads the whole template as text; the logo img tags inserted next also point into
            // destino.
            string htmlText = wc.DownloadString(destino + "template\\" + templateDocumento);
            htmlText = htmlText.Replace("#001", "<img align='right' src='" + destino + "template\\bibliotecas\\img\\logo_nova.gif' style='width: 150px: height: 50px;'>");
            htmlText = htmlText.Replace("#002", dec.aluno.alunome);
            htmlText = htmlText.Replace("#003", dec.aluno.matricula);
            htmlText = htmlText.Replace("#004", sexo);
            htmlText = htmlText.Replace("#005", dec.semestre);
            htmlText = htmlText.Replace("#006", dec.ano);
            htmlText = htmlText.Replace("#007", txtAdaptacao);
            htmlText = htmlText.Replace("#008", periodo);
            htmlText = htmlText.Replace("#009", frase3);
            htmlText = htmlText.Replace("#010", txtObs);
            htmlText = htmlText.Replace("#011", dataGer);
            htmlText = htmlText.Replace("#012", curso);
            htmlText = htmlText.Replace("#013", "<img align='left' src='" + destino + "template\\bibliotecas\\img\\logo_nova_menor.gif' width=80 height=25>");
            // For declarations carregaDadosHistorico is not called, so descSituac, formdesc and
            // curnom may be null; String.Replace with a null value removes the marker. #012 and
            // #018 both receive the course name.
            htmlText = htmlText.Replace("#014", dec.descSituac);
            htmlText = htmlText.Replace("#015", dec.formdesc);
            htmlText = htmlText.Replace("#016", dec.curnom);
            htmlText = htmlText.Replace("#017", dec.aluno.centro_str_cidade);
            htmlText = htmlText.Replace("#018", curso);
            htmlText = htmlText.Replace("#019", historicoEscolar);
            // Current date and time in the current culture's default format.
            htmlText = htmlText.Replace("#020", DateTime.Now.ToString());

            //HTMLWorker doesn't read a string directly but instead needs a TextReader (which StringReader subclasses)
            var parsedHtmlElements = HTMLWorker.ParseToList(new StringReader(htmlText), null);
            // The page total is estimated from the HTML length: over 13000 characters counts as 2
            // pages, otherwise 1. For example, 15000 characters gives the footers "1/2" and "2/2".
            int numPages = 1;
            if (htmlText.Length > 13000)
            {
                numPages = 2;
            }
            
            // After each element is added in transcript mode, a change in the writer's page number
            // means a new page has started. Its footer is written once and the page is recorded in
            // i.
            for (var k = 0; k < parsedHtmlElements.Count; k++)
            {
                document.Add(parsedHtmlElements[k]);
                if (i != pdfWriter.PageNumber && tipoDocumento == 2)
                {
                    OnEndPage(pdfWriter, document, "", numPages);
                    i = pdfWriter.PageNumber;
                }
            }

            // Declarations get a single form-code footer, drawn on the page that is current after
            // all content is added.
            if (tipoDocumento != 2)
            {
                OnEndPage(pdfWriter, document, dec.aluno.alusituac, 0);
            }
            // Closing finishes the PDF; it must happen before the path is returned, since callers
            // open the file right away.
            document.Close();

            return nomeArquivo;

        }

         /// <summary>
         /// Fills dec from one row per class period; the other fields are overwritten per row, so
         /// the last row wins. Rows with turperiodo 3 and 4 build periodo "3º e 4º" on this
         /// instance.
         /// </summary>
         public void DadosAlunosDeclaracaoListar(DeclaracaoHistorico dec)
        {
            try
            {
                SqlConnection conexao = Conexao.obterConexao();
                SqlCommand cmdDados = new SqlCommand("PRC_DECLARACAO_MATRICULA_DADOS_ALUNOS", conexao);
                cmdDados.CommandType = CommandType.StoredProcedure;
                cmdDados.Parameters.Add("@ano", SqlDbType.VarChar).Value = dec.ano;
                cmdDados.Parameters.Add("@semestre", SqlDbType.VarChar).Value = dec.semestre;
                cmdDados.Parameters.Add("@matricula", SqlDbType.VarChar).Value = dec.aluno.matricula;
                cmdDados.Parameters.Add("@id_solicitacao", SqlDbType.VarChar).Value = dec.idSolicitacao;
                SqlDataReader readDados = cmdDados.ExecuteReader();
                int c = 0;
                while (readDados.Read())
                {
                    dec.aluno.alusex = Convert.ToInt32(readDados["alusex"]);
                    // c counts rows, so the first row restarts periodo and drops any value left
                    // from an earlier call.
                    if (c > 0)
                    { 
                        periodo = periodo + " e " + readDados["turperiodo"].ToString() + "º";
                    }
                    else
                    {
                        periodo = readDados["turperiodo"].ToString() + "º";
                    }

                    dec.aluno.turperiodo = Convert.ToInt32(readDados["turperiodo"]);
                    dec.obsDeclaracao = readDados["observacao_declaracao"].ToString();
                    dec.dataAutorizacao = readDados["data_autorizacao"].ToString();

                    dec.aluno.curcod = Convert.ToInt32(readDados["curcod"]);
                    dec.aluno.centro = Convert.ToInt32(readDados["centro"]);
                    c = c + 1;
                }
                conexao.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

         /// <summary>
         /// Loads the transcript header fields and the curriculum into dec; with several rows the
         /// last wins.
         /// </summary>
         public void carregaDadosHistorico(DeclaracaoHistorico dec)
         {
            try
            {
                 SqlConnection conexao = Conexao.obterConexao();
                SqlCommand cmdDeclaracao = new SqlCommand("PROC_PAGINA_HISTORICO_IMPRESSAO_RSALUNO", conexao);
                cmdDeclaracao.CommandType = CommandType.StoredProcedure;
                cmdDeclaracao.Parameters.Add("@matricula", SqlDbType.VarChar).Value = dec.aluno.matricula;
                SqlDataReader readDeclaracao = cmdDeclaracao.ExecuteReader();
                while (readDeclaracao.Read())
                {
                    dec.formdesc = readDeclaracao["FORMDESCR"].ToString();
                    dec.aluno.alutipocod = Convert.ToInt32(readDeclaracao["ALUTIPO_COD"]);
                    dec.aluno.centro_str_cidade = readDeclaracao["centro_str_cidade"].ToString();
                    dec.curnom = readDeclaracao["curnom"].ToString();
                    dec.descSituac = readDeclaracao["DESC_SIT"].ToString();
                    dec.aluno.curriculo = Convert.ToInt32(readDeclaracao["alucurric"]);
                 }        
                conexao.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
         }

        /* Baseado nos parametros informados, retornando dados do HISTORICO ESCOLAR do usuário */
        public string historicoAluno(string matricula, string curriculo)
        {
            // Builds the subject table as HTML for #019. It returns null on any error and a
            // header-only table when the procedure returns no rows.
            string historico = "";
            string tdColor="";
            int qtdDisciplinas = 0;
            try
            {
                SqlConnection conexao = Conexao.obterConexao();
                SqlCommand cmdHistorico = new SqlCommand("ProcHistorico", conexao);
                cmdHistorico.CommandType = CommandType.StoredProcedure;
                cmdHistorico.Parameters.Add("@matricula", SqlDbType.VarChar).Value = matricula;
                cmdHistorico.Parameters.Add("@curriculo", SqlDbType.VarChar).Value = curriculo;
                SqlDataReader readHistorico = cmdHistorico.ExecuteReader();
                historico = "<table border=0>";
                // #01 and #02 are markers for opening and closing centered font tags, replaced
                // once the whole table is built.
                historico = historico + "<tr bgcolor=#000000 color=#FFFFFF><td width=5%>#01Código#02</td><td width=30%>#01Disciplina#02</td><td width=3%>#01Pe.#02</td><td width=5%>#01C.H#02</td><td width=5%>#01Créditos#02</td><td width=5%>#01Sem/Ano#02</td><td width=5%>#01Me.#02</td><td width=3%>#01F.#02</td></tr>";
                while (readHistorico.Read())
                {
                    // Rows whose DISSEM is even get a gray background; for example values 2 and 4
                    // are shaded while 1 and 3 are not.
                    if (Convert.ToInt32(readHistorico["DISSEM"]) % 2 == 0)
                    {
                        tdColor = "bgcolor=#CCCCCC";
                    } else {
                        tdColor = "" ;
                    }
                    historico = historico + "<tr " + tdColor + ">";
                    historico = historico + "<td>#01" + readHistorico["DISCOD"].ToString() + "#02</td>";
                    historico = historico + "<td>" + readHistorico["DISNOM"].ToString() + "</td>";
                    historico = historico + "<td>#01" + readHistorico["DISSEM"].ToString() + "#02</td>";
                    historico = historico + "<td>#01" + readHistorico["HISALR"].ToString() + "#02</td>";
                    historico = historico + "<td>#01" + readHistorico["DISCRE"].ToString() + "#02</td>";
                    historico = historico + "<td>#01" + readHistorico["Hissem"].ToString() + "/" + readHistorico["Hisano"].ToString() + "#02</td>";
                    historico = historico + "<td>#01" + readHistorico["NOTCOD"].ToString() + "#02</td>";
                    historico = historico + "<td>#01" + readHistorico["HISFAL"].ToString() + "#02</td>";
                    historico = historico + "</tr>";
                    qtdDisciplinas = qtdDisciplinas + 1;
                }
                conexao.Close();
                historico = historico + "</table>";
                // Every cell except the discipline name ends up wrapped in <font align=center>.
                historico = historico.Replace("#01", "<font align=center>");
                historico = historico.Replace("#02", "</font>");
            } catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // null makes geraDocumento return "" and produce no file.
                historico = null;
            }
            return historico;
        }
    }
}
