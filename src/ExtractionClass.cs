/*
 * Worker that takes archive jobs from the shared search controller and runs an external extractor
 * for each. It keeps polling until IsComplete is set from outside, reporting IDLE when no job was
 * available. Each job unpacks into a timestamped folder next to the archive. That folder's path
 * then goes back through QueuePackFiles, whether or not extraction succeeded.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace BuildsKeyWordSearchTool
{
    class ExtractionClass
    {
        /// <summary>
        /// If RS_TOOLSROOT is unset, these paths begin with a bare backslash.
        /// </summary>
        private string _rpfExtractor = Environment.GetEnvironmentVariable("RS_TOOLSROOT") + "\\ironlib\\lib\\RSG.Pipeline.RpfExtract.exe";
        private string _zipExtractor = Environment.GetEnvironmentVariable("RS_TOOLSROOT") + "\\ironlib\\lib\\RSG.Pipeline.ZipExtract.exe";
        private string _clipExtractor = Environment.GetEnvironmentVariable("RS_TOOLSROOT") + "\\bin\\anim\\clipdump.exe";

        public bool IsComplete { get; set; }
        public ExtractState CurState;

        internal void BeginExtraction()
        {
            CurState = ExtractState.WORKING;
            IsComplete = false;

            while(IsComplete == false)
            {
                ExtractJobClass curJob;
                // A job is taken and the state set under the controller's lock, which its completion
                // check also holds, so a job just taken is never seen as IDLE.
                lock (BuildsKeyWordSearchToolApp.Current.SearchController)
                {
                    curJob = BuildsKeyWordSearchToolApp.Current.SearchController.GetExtractJob();
                    CurState = (curJob != null) ? ExtractState.WORKING : ExtractState.IDLE;
                }
                if(curJob != null)
                {
                    Extract(curJob);
                }
            }
        }

        private void Extract(ExtractJobClass curJob)
        {
            string path = curJob.fileName;
            string parentPath = Directory.GetParent(path).FullName;
            string fileName = Path.GetFileName(path);
            // Archives from an earlier extraction already sit under temp_extract, so they unpack
            // beside themselves rather than under another temp_extract level.
            string extractFolder = (parentPath.Contains("temp_extract")) ? "" : "temp_extract/";
            // Example: C:/a/b.rpf handled at 14:03:07 UTC gives C:/a/temp_extract/14-03-07_b.rpf/.
            string outputPath =  Path.Combine(parentPath, extractFolder + DateTime.UtcNow.ToString("HH-mm-ss") + "_" + fileName + "/").Replace('\\', '/');
            string extractorPath = "";
            string arguments = "";

            switch (curJob.type)
            {
                case PackType.RPF:
                    extractorPath = _rpfExtractor;
                    arguments = "--output \"" + outputPath + "\" --overwrite \"" + path.Replace('/', '\\') + "\"";
                    break;
                case PackType.ZIP:
                    extractorPath = _zipExtractor;
                    arguments = "--outputdir \"" + outputPath + "\" \"" + path.Replace('/', '\\') + "\"";
                    break;
                case PackType.CLIP:
                    extractorPath = _clipExtractor;
                    // Clip jobs pass no output folder to clipdump; their outputPath is still
                    // queued below.
                    arguments = "-clip \"" + path.Replace('/', '\\') + "\"";
                    break;
            }

            bool failed = false;
            // A pack type with no case above leaves extractorPath empty. No process starts, the
            // job is not marked failed, and its path is still queued.
            if (!string.IsNullOrEmpty(extractorPath))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(extractorPath, arguments);
                Process proc = new Process();
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                proc.StartInfo = startInfo;
                proc.EnableRaisingEvents = true;
                try
                {
                    proc.Start();
                    proc.WaitForExit();
                    // A non-zero exit code, or a Win32Exception at launch, records the archive
                    // through AddExtractError.
                    failed = proc.ExitCode != 0;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    failed = true;
                }
                proc.Dispose();
            }
            if(failed)
            {
                BuildsKeyWordSearchToolApp.Current.SearchController.AddExtractError(path);
            }
            BuildsKeyWordSearchToolApp.Current.SearchController.QueuePackFiles(outputPath);
        }
    }
}
