/*
 * Splash window whose timer adds 1 to the progress bar every 15 ms and then opens MainWindow. The
 * timer fires on a thread-pool thread, so each tick runs its work on the UI thread through the
 * Dispatcher. From 0, reaching 100 takes 100 ticks, about 1.5 seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

using AssinaturaDigital.br.DTO;
using AssinaturaDigital.Properties;

namespace AssinaturaDigital
{
    /// <summary>
    /// Interaction logic for loading.xaml
    /// </summary>
    public partial class loading : Window
    {
        private System.Timers.Timer timer1 = new System.Timers.Timer();

        public loading()
        {   
            InitializeComponent();
            loadProgressBar();
        }

        private void loadProgressBar()
        {
            timer1 = new System.Timers.Timer(15);
            timer1.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer1.Start();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
           this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                  delegate()
                  {
                      if (progressBar1.Value < 100)
                      {
                          progressBar1.Value += 1;
                      }
                      else if (timer1.Enabled)
                      {
                          timer1.Stop();
                          LoadingWindow.Hide();
                          new MainWindow().Show();
                      }
                  }
            ));
        }
    }
}
