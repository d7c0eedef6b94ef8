/*
 * Checks DeclaracaoHistorico end to end. Each test builds a fresh temporary working folder, fills
 * a DeclaracaoHistorico and its Aluno, and has geraDocumento write a PDF whose path it returns;
 * that PDF's text is then read back with PdfPig and searched for expected phrases. xUnit makes a
 * new instance for each test and calls Dispose after it, and Dispose relies on the destino field
 * that Destino set. The last test skips geraDocumento and calls the footer handler directly on a
 * Document opened through the writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AssinaturaDigital.br.DTO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using Xunit;

namespace AssinaturaDigital.Tests
{
    public class DeclaracaoHistoricoTest : IDisposable
    {
        private string destino;

        // Uma pasta com os modelos que o programa leva e uma fonte, sob os nomes Windows que o código dá
        // (no Linux, nomes de arquivo literais); é a pasta de trabalho, onde a fonte é procurada.
        private string Destino()
        {
            // The GUID in N format keeps the folder name free of hyphens and unique per test; the
            // trailing slash lets later paths be formed by plain concatenation.
            destino = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(destino);
            string template = Path.Combine(AppContext.BaseDirectory, "template");
            foreach (string arquivo in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
                File.Copy(arquivo, destino + "template\\" + Path.GetRelativePath(template, arquivo).Replace('/', '\\'));
            // The source font path is absolute, so the test throws wherever DejaVu Sans is not
            // installed at that path.
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", destino + "C:\\Windows\\Fonts\\arial.ttf");
            Directory.SetCurrentDirectory(destino);
            return destino;
        }

        public void Dispose()
        {
            // Leaves the folder before deleting it, so the process's working directory is not left
            // pointing at a removed folder.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(destino, true);
        }

        // O texto do PDF, as linhas unidas por um espaço.
        private static string Texto(string arquivo)
        {
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(arquivo))
                return Regex.Replace(string.Join(" ", pdf.GetPages().Select(p => ContentOrderTextExtractor.GetText(p))), @"\s+", " ");
        }

        /// <summary>
        /// Both cases expect dataAutorizacao 2019-03-05 printed as 5 de Março de 2019; only the
        /// situation code changes, and with it the title and footer code looked for.
        /// </summary>
        [Theory]
        [InlineData("", "DECLARAÇÃO DE MATRÍCULA", "RA009")]
        [InlineData("FR", "DECLARAÇÃO DE FORMADO", "RA015")]
        public void GeraDocumentoPreencheOTemplateComRodape(string alusituac, string titulo, string codigoRodape)
        {
            Conexao.destinoPath = Destino();
            var dec = new DeclaracaoHistorico
            {
                aluno = new Aluno { alunome = "Maria da Silva", matricula = "20191234", centro = 600, curcod = 101, alusituac = alusituac },
                ano = "2019",
                semestre = "1",
                dataAutorizacao = "2019-03-05",
                obsDeclaracao = ""
            };

            string texto = Texto(dec.geraDocumento(dec, 1));

            Assert.Contains(titulo, texto);
            Assert.Contains("Maria da Silva", texto);
            Assert.Contains("20191234", texto);
            Assert.Contains("5 de Março de 2019", texto);
            Assert.Contains(codigoRodape, texto);
        }

        [Fact]
        public void GeraDocumentoDeBolsistaProUniComObservacaoSemDataDeAutorizacao()
        {
            Conexao.destinoPath = Destino();
            var dec = new DeclaracaoHistorico
            {
                aluno = new Aluno { alunome = "Ana Souza", matricula = "20185678", centro = 600, curcod = 101, alutipocod = 47, alusituac = "" },
                ano = "2019",
                semestre = "2",
                dataAutorizacao = "",
                obsDeclaracao = "Aluna transferida de outra instituição."
            };

            string texto = Texto(dec.geraDocumento(dec, 1));

            Assert.Contains("Programa Universidade Para Todos - ProUni", texto);
            Assert.Contains("Aluna transferida de outra instituição.", texto);
            // The pt-BR format gives a lower-case month, as in "5 de março de 2019", hence the
            // case-insensitive comparison; with no authorization date the expected date is
            // today's.
            string hoje = DateTime.Now.ToString("d 'de' MMMM 'de' yyyy", new CultureInfo("pt-BR"));
            Assert.Contains(hoje, texto, StringComparison.OrdinalIgnoreCase);
        }

        // Cada curso de tecnologia tem o seu modelo: o nome do curso impresso é o do modelo escolhido.
        [Fact]
        public void GeraDocumentoUsaOModeloDoCurso()
        {
            Conexao.destinoPath = Destino();
            // Written after Destino, these replace any copied templates of the same names; the
            // assertion expects the TADS one for curcod 125, with #012 filled with the course
            // name.
            File.WriteAllText(destino + "template\\templateTADS.html", "<p>TADS: #012</p>");
            File.WriteAllText(destino + "template\\templateTGF.html", "<p>TGF: #012</p>");
            var dec = new DeclaracaoHistorico
            {
                aluno = new Aluno { alunome = "Pedro Lima", matricula = "20192345", centro = 600, curcod = 125, alusituac = "" },
                ano = "2019",
                semestre = "1",
                dataAutorizacao = "2019-03-05",
                obsDeclaracao = ""
            };

            Assert.Contains("TADS: Tecnologia em Análise e Desenvolvimento de Sistemas", Texto(dec.geraDocumento(dec, 1)));
        }

        // No histórico (situação ""), o rodapé é o número da página sobre o total, no lugar do código do formulário.
        [Fact]
        public void RodapeDoHistoricoNumeraAsPaginas()
        {
            string arquivo = Destino() + "historico.pdf";
            var document = new Document(PageSize.A4);
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(arquivo, FileMode.Create));
            document.Open();

            // Open made exactly one page, so the footer expected is page 1 over the total of 2
            // passed here.
            new DeclaracaoHistorico().OnEndPage(writer, document, "", 2);
            document.Close();

            string texto = Texto(arquivo);
            Assert.Contains("1/2", texto);
            Assert.DoesNotContain("RA009", texto);
        }
    }
}
