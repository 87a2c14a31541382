/*
 * Runs the FSH-to-GPX background worker on a one-waypoint FSH file, waits for completion, and
 * checks the result flag, the GPX text and a 100% progress report. A second run on an input path
 * that does not exist expects a false result.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using RalnoNix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so runs that share the static progress
    /// handler cannot overlap.
    /// </summary>
    [Collection("FSH")]
    public class WorkerTests
    {
        [Fact]
        public void WorkerFshToGpxWritesTheGpxAndReportsProgress()
        {
            // GetTempFileName creates an empty file, but the gpx path gets an added extension, so
            // the File.Exists check only passes if the worker wrote it.
            string fsh = Path.GetTempFileName(), gpx = Path.GetTempFileName() + ".gpx";
            FSHToGPX.FSHToGPXClass.WriteFSH(fsh, new List<TalvaTro.CWaypoint> { Archive.Waypoint(1, "HOME", 50, 1) }, null, null);
            var progress = new List<int>();
            var done = new ManualResetEventSlim();
            RunWorkerCompletedEventArgs completed = null;
            var worker = new WorkerFshToGpx(fsh, gpx);
            // ProgressChanged can fire on pool threads here, so each access to the list is locked.
            worker.ProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
            worker.RunWorkerCompleted += (s, e) => { completed = e; done.Set(); };
            worker.RunWorkerAsync();
            Assert.True(done.Wait(10000));
            FSHToGPX.FSHToGPXClass.OnConvertorProgressEvent = null; // the worker leaves its handler behind
            Assert.Null(completed.Error);
            Assert.True((bool)completed.Result); // MainWindow shows MSG_ERROR only for an error or a false result
            Assert.True(File.Exists(gpx));
            Assert.Contains("HOME", File.ReadAllText(gpx));
            // Progress events may arrive after completion, so this waits up to two seconds for
            // 100.
            SpinWait.SpinUntil(() => { lock (progress) return progress.Contains(100); }, 2000);
            lock (progress) Assert.Contains(100, progress);

            // Resetting the event ensures the next wait sees only the second run's completion.
            done.Reset();
            worker = new WorkerFshToGpx(fsh + ".missing", gpx);
            worker.RunWorkerCompleted += (s, e) => { completed = e; done.Set(); };
            worker.RunWorkerAsync();
            Assert.True(done.Wait(10000));
            FSHToGPX.FSHToGPXClass.OnConvertorProgressEvent = null;
            Assert.False((bool)completed.Result);
        }
    }
}
