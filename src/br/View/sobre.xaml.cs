/*
 * About page whose hyperlinks open through the system's default handler: the requested address
 * goes to Process.Start, and the event is marked handled so the page itself does not navigate.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;

namespace AssinaturaDigital.br.View
{
    /// <summary>
    /// Interaction logic for sobre.xaml
    /// </summary>
    public partial class sobre : Page
    {
        public sobre()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
