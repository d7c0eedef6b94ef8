using System.Windows;
using AssinaturaDigital.br.DTO;

namespace AssinaturaDigital
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Empty constructor adds no startup work beyond what Application itself does.
        /// </summary>
        public App()
        {
        }
    }
}
