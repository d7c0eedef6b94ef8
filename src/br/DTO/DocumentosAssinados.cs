/*
 * Plain record of one signed document. Sign sets the token, the request id and the display file
 * name, and validador reads back the names, date and type name.
 */
using System.Windows;

using System.Data.SqlClient;

namespace AssinaturaDigital.br.DTO
{
    public class DocumentosAssinados
    {
        public int idDocumento { get; set; }

        public string codTokenDocumento { get; set; }

        public TipoDocumentos tipoDocumento { get; set; }

        public int fk_idSolicitacao { get; set; }

        public string nomeArquivo { get; set; }

        public string txtArquivo { get; set; }

        public string dataAssinatura { get; set; }
        
        public int usuarioAssinado { get; set; }
    }
}
