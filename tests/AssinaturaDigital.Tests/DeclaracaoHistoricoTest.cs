using System;
using System.IO;
using System.Linq;
using AssinaturaDigital.br.DTO;
using UglyToad.PdfPig;
using Xunit;

namespace AssinaturaDigital.Tests
{
    public class DeclaracaoHistoricoTest
    {
        // A folder with the shipped templates and a font under the Windows names that the code gives,
        // which Linux takes as literal file names; the working folder, where the font is looked for.
        private static string Destino()
        {
            string destino = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(destino);
            string template = Path.Combine(AppContext.BaseDirectory, "template");
            foreach (string arquivo in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
                File.Copy(arquivo, destino + "template\\" + Path.GetRelativePath(template, arquivo).Replace('/', '\\'));
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", destino + "C:\\Windows\\Fonts\\arial.ttf");
            Directory.SetCurrentDirectory(destino);
            return destino;
        }

        private static string Texto(string arquivo)
        {
            using (var pdf = PdfDocument.Open(arquivo))
                return string.Join("\n", pdf.GetPages().Select(p => p.Text));
        }

        [Theory]
        [InlineData("", "RA009")]
        [InlineData("FR", "RA015")]
        public void GeraDocumentoPreencheOTemplateComRodape(string alusituac, string codigoRodape)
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

            Assert.Contains("Maria da Silva", texto);
            Assert.Contains("20191234", texto);
            Assert.Contains("5 de Março de 2019", texto);
            Assert.Contains(codigoRodape, texto);
        }
    }
}
