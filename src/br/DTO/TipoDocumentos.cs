/*
 * Document type: its id is sent when registering a signature, and its name is shown by validador.
 */
using System.Windows;

using System.Data.SqlClient;

namespace AssinaturaDigital.br.DTO
{
    public class TipoDocumentos
    {
        public int idTipoDocumento { get; set; }
        public string TipoDocumentoNome { get; set; }
    }
}
