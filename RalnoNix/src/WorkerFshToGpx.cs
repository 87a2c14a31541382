using FSHToGPX;
using System.ComponentModel;
using System.Windows;

namespace RalnoNix
{
    // Summary:
    //     Provides methods for converting a fish file to a gpx file.
    internal sealed class WorkerFshToGpx : BackgroundWorker
    {
        // reference to file name/path
        private string m_filefsh;

        // reference to output directory/path
        private string m_fileGpx;

        public WorkerFshToGpx(string fileFsh, string fileGpx)
        {
            // ReportProgress throws unless WorkerReportsProgress is true.
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;


            m_filefsh = fileFsh;
            m_fileGpx = fileGpx;
        }




        /// <summary>
        /// Runs on the worker thread. e.Result must be a bool, because the completion handler casts
        /// it.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            //This will be done whenever the BackgroundWorker is told to start work.

            if (CancellationPending)
            {
                e.Cancel = true;       // zeg maar dat 't genoeg is.
                return;
            }

            // initialize convertor, OnConvertorProgressEvent will set progress
            FSHToGPX.FSHToGPXClass.OnConvertorProgressEvent = new FSHToGPX.ConvertorProgressEvent(reportProgress);


            // do work
            e.Result = FSHToGPX.FSHToGPXClass.ConvertFshToGpx(m_filefsh, m_fileGpx);

            // done
        }

   
        /// <summary>
        /// Converts the converter's counts to a percentage, e.g. total 200, done 50 gives 25.
        /// </summary>
        private void reportProgress(double total, double done)
        {
            double percent = (100.0 / total) * done;
            ReportProgress((int)percent);
        }

    }
}
