/*
 * Hosts the navigable pages in the Principal content area and handles the borderless window's own
 * controls: exit, minimize and left-button dragging. The constructor and each navigation button
 * assign a freshly constructed page, so a page's constructor-time loading runs again on every
 * visit and no page state survives switching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AssinaturaDigital.br.View;

namespace AssinaturaDigital
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Principal.Content = new solicitacoes();
        }

        

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not only this window.
            Application.Current.Shutdown();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// DragMove throws unless the left mouse button is pressed, hence the button check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();

        }

        private void btnSolicitacoes_Click(object sender, RoutedEventArgs e)
        {
            Principal.Content = new solicitacoes();
        }

        private void btnAssinados_Click(object sender, RoutedEventArgs e)
        {
            Principal.Content = new Assinados();
        }

        private void btnValidador_Click(object sender, RoutedEventArgs e)
        {
            Principal.Content = new validador();
        }

        private void btnSobre_Click(object sender, RoutedEventArgs e)
        {
            Principal.Content = new sobre();
        }
    }
}
