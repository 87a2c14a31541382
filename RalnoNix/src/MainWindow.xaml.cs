/*
 * A WPF window that converts an archive file to GPX, picked through two file dialogs. The user
 * first picks the source archive, which fills CptFsh and m_fsh and enables saving. Choosing a GPX
 * target then starts a background worker that reads both paths. The worker's progress and
 * completion events update ProgressValue, report any failure, and reset the captions and the
 * archive path. Because the window is its own DataContext, every state change is pushed to the
 * XAML bindings through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace RalnoNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising the event when no binding has subscribed yet.
        /// </summary>
        private void sendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Until a file is picked, the caption shows the hint text; after that it shows the
        /// formatted path.
        /// </summary>
        private string m_cptfsh = Properties.Resources.HNT_FSH;
        public string CptFsh
        {
            get { return m_cptfsh; }
            set
            {
                // The caption holds the formatted text, while m_fsh keeps the raw path that the
                // worker uses.
                m_cptfsh = String.Format(Properties.Resources.FMT_FSH, value);
                m_fsh = value;

                // SaveEnabled is derived from m_fsh, so it must be re-announced whenever the path
                // changes.
                sendPropertyChanged("SaveEnabled");

                sendPropertyChanged("CptFsh");
            }
        }

        public string HntFsh
        {
            get { return  Properties.Resources.HNT_FSH; }
        }

        private string m_cptgpx = Properties.Resources.HNT_GPX;
        public string CptGpx
        {
            get { return m_cptgpx; }
            set
            {
                m_cptgpx = String.Format(Properties.Resources.FMT_GPX, value);
                m_gpx = value;

                sendPropertyChanged("CptGpx");
            }
        }

        public string HntGpx
        {
            get { return Properties.Resources.HNT_GPX; }
        }

        private string m_fsh;
        private string m_gpx;

        public bool SaveEnabled
        {
            // True only once an archive path has been chosen; it turns false again after a
            // conversion completes.
            get { return !String.IsNullOrEmpty(m_fsh); }
        }

        private const string cpt_SELECT = "Select Archive.FSH file";
        private const string cpt_SAVE = "Save to Cyvario GPX format";
        private const string filter_FSH = "Cyvario Archive (Archive.FSH)|*.fsh";
        private const string filter_GPX = " GPS Exchange Format (*.GPX)|*.gpx";
        private double m_progress = 0;

        public MainWindow()
        {
            InitializeComponent();

            Title = Properties.Resources.APP_TITLE;

            // Binding against the window itself lets the XAML read CptFsh, CptGpx, SaveEnabled and
            // ProgressValue directly.
            DataContext = this;
        }

        public double ProgressValue
        {
            get { return m_progress; }
            set
            {
                m_progress = value;
                sendPropertyChanged("ProgressValue");
            }
        }

        private void ButtonFsh_Click(object sender, RoutedEventArgs e)
        {
            // The state is cleared before the dialog opens, so cancelling it leaves no archive
            // selected and saving disabled.
            ProgressValue = 0;

            m_cptfsh = Properties.Resources.HNT_FSH;
            m_fsh = null;

            sendPropertyChanged("SaveEnabled");
            sendPropertyChanged("CptFsh");

            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = cpt_SELECT;
            ofd.Filter = filter_FSH;

            ofd.FileName = Properties.Resources.HNT_FSH;

            bool? b = ofd.ShowDialog();

            if (b == true)
            {
                CptFsh = ofd.FileName;
            }

        }

        private void ButtonGpx_Click(object sender, RoutedEventArgs e)
        {
            ProgressValue = 0;

            m_cptgpx = Properties.Resources.HNT_GPX;
            m_gpx = null;

            sendPropertyChanged("CptGpx");

            SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title         = cpt_SAVE;
            sfd.Filter        = " GPS Exchange Format (*.GPX)|*.gpx";
            sfd.FileName      = Properties.Resources.HNT_GPX;
            // When no archive is chosen, m_fsh is null, GetDirectoryName returns null, and no
            // initial folder is set.
            sfd.InitialDirectory = System.IO.Path.GetDirectoryName(m_fsh);

            bool? b = sfd.ShowDialog();
            if (b == true)
            {
                CptGpx = sfd.FileName;
                // The conversion starts as soon as a target is confirmed; there is no separate
                // start button.
                startConvertion();
            }

        }

        private void hyperVoyagePlanner_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URL_VOYAGEPLANNER);
        }

        private void hyperBuyCharts_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Properties.Resources.URL_BUYCHARTS);
        }

        private void startConvertion()
        {
            try
            {
                WorkerFshToGpx wfg = new WorkerFshToGpx(m_fsh, m_gpx);

                wfg.ProgressChanged += Wfg_ProgressChanged;

                wfg.RunWorkerCompleted += Wfg_RunWorkerCompleted;

                wfg.RunWorkerAsync();
            }
            catch (Exception e)
            {
                // This only catches errors raised while creating or starting the worker; errors
                // during the run arrive in Wfg_RunWorkerCompleted.
                MessageBox.Show(String.Format(Properties.Resources.MSG_ERROR, m_fsh, m_gpx, e));
            }
        }

        private void Wfg_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressValue = e.ProgressPercentage;
        }

        private void Wfg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is tested first so that Result is read only when the run succeeded; the worker
            // must set a bool Result, and false also counts as a failure.
            if (e.Error != null || !(bool)e.Result)
            {
                MessageBox.Show(String.Format(Properties.Resources.MSG_ERROR, m_fsh, m_gpx, e.Error));
            }

            // Clearing m_fsh disables saving until a new archive is picked; m_gpx is replaced on
            // the next target choice.
            m_cptfsh = Properties.Resources.HNT_FSH;
            m_cptgpx = Properties.Resources.HNT_GPX;
            m_fsh    = null;

            sendPropertyChanged("SaveEnabled");
            sendPropertyChanged("CptFsh");
            sendPropertyChanged("CptGpx");
        }
    }
}
