/*
 * Signs a PDF with a certificate the user picks and records the result in the database. ObterToken
 * lets the user choose a certificate with digital-signature key usage from the current user's
 * personal store. AssinaDoc turns that certificate into a BouncyCastle chain and calls Sign with
 * SHA-256 and CMS. Sign gets a new token through codTokenDocumentoGerar, names the output after it
 * and stamps a visible signature with a QR code on the last page. It then fills dec.docAssinado
 * and stores it through registraDocAssinado. The source PDF is deleted whether signing succeeds or
 * fails.
 */
using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security;
using System.Collections;
using System.Security.Cryptography;
using iTextSharp.text;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows;
using System.Data.SqlClient;

namespace AssinaturaDigital.br.DTO
{
    class AssinaDocumentos
    {
        public Boolean Sign(string src, string dest, DeclaracaoHistorico dec, ICollection<Org.BouncyCastle.X509.X509Certificate> chain, X509Certificate2 cert, string digestAlgorithm, iTextSharp.text.pdf.security.CryptoStandard subfilter, ICollection<iTextSharp.text.pdf.security.ICrlClient> crlList, iTextSharp.text.pdf.security.IOcspClient ocspClient, iTextSharp.text.pdf.security.ITSAClient tsaClient, int estimatedSize)
        {
            PdfReader reader = null;
            PdfStamper stamper = null;
            FileStream os = null;
            // The flag stays true unless the catch below runs, so false means no signed file
            // remains.
            bool ativo = true;

            try
            {
                // Builds the display name from the student name, with spaces turned into
                // underscores: "A B C" becomes "A_B_C.pdf". It is stored as txtArquivo, not used
                // as the name of the file written here.
                string arquivoTXT = dec.aluno.alunome.Replace(' ','_') + ".pdf";
                
                string tokenGerado = codTokenDocumentoGerar();
                // dest is a path prefix and the token becomes the file name with no extension
                // added: prefix "X:\out\" and token "T1" write "X:\out\T1".
                dest = dest + tokenGerado; 

                reader = new PdfReader(src);
                os = new FileStream(dest, FileMode.Create);
                // The '\0' version keeps the source PDF's version, and the signed copy goes to os,
                // not over src.
                stamper = PdfStamper.CreateSignature(reader, os, '\0');
                iTextSharp.text.pdf.PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                appearance.Reason = "Faculdade SOLROREL";
                appearance.Location = "Brasília-DF";
                appearance.SignatureRenderingMode = iTextSharp.text.pdf.PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;

                BarcodeQRCode qrcode = new BarcodeQRCode("http://www.campus.example/validador?cod=" + tokenGerado, 1, 1, null);
                iTextSharp.text.Image img = qrcode.GetImage();
                appearance.SignatureGraphic = img;
                // The visible text gives the certificate subject and the local signing time, and
                // repeats the token for manual entry.
                appearance.Layer2Text = "Este documento dispensa carimbo e foi assinado digitalmente por " + cert.Subject + " em " + DateTime.Now + ". Para validar a autenticidade do documento entre no endereço https://campus.example/validador e digite o código: " + tokenGerado + ", ou leia digitalmente o QRCODE com um dispositivo compatível.";

                int numPaginas = reader.NumberOfPages;
                // numPaginas is the 1-based number of the last page, so the field goes there. The
                // rectangle spans x -430 to 560 and y 50 to 80, a strip of 990 by 30 points.
                appearance.SetVisibleSignature(new iTextSharp.text.Rectangle(-430, 50, 560, 80), numPaginas, "Assinagura");

                iTextSharp.text.pdf.security.IExternalSignature pks = new iTextSharp.text.pdf.security.X509Certificate2Signature(cert, digestAlgorithm);
                
                
                // Writes the detached signature into os. An estimated size of 0 lets iText choose
                // the space it reserves.
                iTextSharp.text.pdf.security.MakeSignature.SignDetached(appearance, pks, chain, null, null, null, 0, subfilter);

                // These are set only after signing succeeds. registraDocAssinado reads them and
                // also needs dec.docAssinado.tipoDocumento set by the caller.
                dec.docAssinado.codTokenDocumento = tokenGerado;
                dec.docAssinado.fk_idSolicitacao = dec.idSolicitacao;
                dec.docAssinado.txtArquivo = arquivoTXT;

                // A failure here also reaches the catch, which deletes the signed file, so a file
                // is kept only when its record was written.
                registraDocAssinado(dec);
            }
            catch (Exception e)
            {
                // Any error is shown and the stream is closed so the partial output can be
                // deleted. The method then returns false instead of rethrowing.
                MessageBox.Show(e.Message, "Atenção", MessageBoxButton.OK, MessageBoxImage.Error);

                if (os != null)
                    os.Close();

                if (File.Exists(dest))
                {
                    File.Delete(dest);
                }

                ativo = false;
            }

            finally
            {
                if (reader != null)
                    reader.Close();

                if (os != null)
                    os.Close();

                // src is removed on success and failure alike.
                if (File.Exists(src))
                {
                    File.Delete(src);
                }
            }

            return ativo;
        }

        /// <summary>
        /// Returns the chosen certificate, or null when the dialog closes with nothing chosen. If
        /// the store or the dialog throws, the message goes only to the console and the empty
        /// certificate created first is returned instead of null.
        /// </summary>
        public X509Certificate2 ObterToken()
        {
            X509Certificate2 _X509Cert = new X509Certificate2();
            try
            {

                X509Store _X509Store = new X509Store("MY", StoreLocation.CurrentUser);

                _X509Store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection _X509CertCollect = _X509Store.Certificates;

                // validOnly false keeps certificates that fail validation, such as expired ones,
                // as long as their key usage includes digital signature.
                X509Certificate2Collection _X509CertFilterCollect = _X509CertCollect.Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, false);

                //Exibe os certificos e obtém o retorno do botão (OK ou CANCEL)
                X509Certificate2Collection _X509CertSelectedCollect = X509Certificate2UI.SelectFromCollection(_X509CertFilterCollect, "Certificado(s) Digital(is) disponível(is)", "Selecione o Certificado Digital para uso no aplicativo", X509SelectionFlag.SingleSelection);

                if (_X509CertSelectedCollect.Count == 0)
                {
                    _X509Cert.Reset();
                    MessageBox.Show("Nenhum certificado escolhido.", "Atenção", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    _X509Cert = null;
                }
                else
                {
                    _X509Cert = _X509CertSelectedCollect[0];
                }

                _X509Store.Close();
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
            }

            return _X509Cert;
        }

        /// <summary>
        /// _X509Cert must not be null, so the null that ObterToken can return has to be checked
        /// first.
        /// </summary>
        public bool AssinaDoc(X509Certificate2 _X509Cert, string src, string dest, DeclaracaoHistorico dec)
        {
            IList<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();

            X509Chain ch = new X509Chain();
            // The Build result is not checked. ChainElements holds whatever chain could be built,
            // leaf first, and each element is converted to BouncyCastle form for iText.
            ch.Build(_X509Cert);

            foreach (X509ChainElement cc in ch.ChainElements)
            {
                chain.Add(DotNetUtilities.FromX509Certificate(cc.Certificate));
            }

            iTextSharp.text.pdf.security.IOcspClient ocspClient = new iTextSharp.text.pdf.security.OcspClientBouncyCastle();

            iTextSharp.text.pdf.security.ITSAClient tsaClient = null;

            // The first certificate in chain order that carries a TSA URL wins. If none does,
            // tsaClient stays null.
            for (int i = 0; i < chain.Count; i++)
            {
                Org.BouncyCastle.X509.X509Certificate cert = chain[i];
                string tsaUrl = iTextSharp.text.pdf.security.CertificateUtil.GetTSAURL(cert);
                if (tsaUrl != null)
                {
                    tsaClient = new iTextSharp.text.pdf.security.TSAClientBouncyCastle(tsaUrl);
                    break;
                }
            }

            var crlList = new List<iTextSharp.text.pdf.security.ICrlClient>();
            crlList.Add(new iTextSharp.text.pdf.security.CrlClientOnline(chain));

            return Sign(src, dest, dec, chain, _X509Cert, "SHA-256", iTextSharp.text.pdf.security.CryptoStandard.CMS, crlList, ocspClient, tsaClient, 0);
        }

        /// <summary>
        /// Runs prcCodTokenDocumentoGerar and returns codTokenDocumento from the last row read, or
        /// an empty string when no row comes back.
        /// </summary>
        public string codTokenDocumentoGerar()
        {
            string codTokenDocumento = "";
            SqlConnection conn = null;
            
            try
            {
                conn = Conexao.obterConexao();
                SqlCommand cmd = new SqlCommand("prcCodTokenDocumentoGerar", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    codTokenDocumento = dr["codTokenDocumento"].ToString();
                }
            }
            catch (SqlException e)
            {
                // Only SqlException is shown and rethrown here. The exception Conexao throws on a
                // failed open passes through, and finally closes the connection either way.
                MessageBox.Show(e.Message);
                throw;
            }

            finally
            {
                Conexao.fecharConexao();
            }

            return codTokenDocumento;
        }

        /// <summary>
        /// dec.aluno, dec.docAssinado and dec.docAssinado.tipoDocumento must all be non-null.
        /// </summary>
        public void registraDocAssinado(DeclaracaoHistorico dec)
        {
            SqlConnection conn = null;

            try
            {
                conn = Conexao.obterConexao();

                SqlCommand cmd = new SqlCommand("prcDocumentoAssinadoRegistrar", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@matricula", SqlDbType.VarChar).Value = dec.aluno.matricula;
                cmd.Parameters.Add("@ano", SqlDbType.VarChar).Value = dec.ano;
                cmd.Parameters.Add("@semestre", SqlDbType.Char).Value = dec.semestre;
                // @usuario is always the constant 67, whichever certificate signed.
                cmd.Parameters.Add("@usuario", SqlDbType.Int).Value = 67; 
                cmd.Parameters.Add("@codTokenDocumento", SqlDbType.VarChar).Value = dec.docAssinado.codTokenDocumento;
                cmd.Parameters.Add("@fk_id_solicitacao", SqlDbType.Int).Value = dec.docAssinado.fk_idSolicitacao;
                cmd.Parameters.Add("@txtArquivo", SqlDbType.VarChar).Value = dec.docAssinado.txtArquivo;
                cmd.Parameters.Add("@tipoDocumento", SqlDbType.Int).Value = dec.docAssinado.tipoDocumento.idTipoDocumento;

                SqlDataReader dr = cmd.ExecuteReader();
            }
            catch (InvalidOperationException exLogin)
            {
                // Only InvalidOperationException is caught here. SQL errors propagate to Sign's
                // catch, which then deletes the signed file.
                MessageBox.Show(exLogin.Message);
                throw;
            }

            finally
            {
                Conexao.fecharConexao();
            }
        }    
    }
}
