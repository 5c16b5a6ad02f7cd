/*
 * Runs a background conversion service. A pull loop asks the provider for pending files and puts
 * them in a bounded blocking queue. A dispatch loop takes files from that queue and converts each
 * on a pool task: first to PDF, then to SWF unless PDF was the requested format. Both loops
 * reschedule themselves through task continuations and end once Stop cancels the token that Start
 * created. curTaskCount is shared by the dispatch round and every conversion continuation, and it
 * caps how many conversions run at once. Each conversion outcome, failed or not, goes back through
 * the provider's notifications.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZalvoLio.Frame.FileFormatTransfer
{
    /// <summary>
    /// 预览文件的目标格式: PDF (made by the office converter), or Flash (made from the PDF).
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// Only AdobePDF stops at the PDF; ProcessSingleFile sends Swf, SwfLocal and any other
        /// value down the SWF branch.
        /// </summary>
        AdobePDF = 0,
        Swf = 1,
        SwfLocal = 2
    }

    /// <summary>
    /// One pending file. FileKey is copied unchanged into its result so the provider can match the
    /// two.
    /// </summary>
    public class FileFormatTransferData
    {
        public string FileKey { get; set; }
        public string OrignalFileName { get; set; }
        public FileFormat DestFileType { get; set; }
    }

    /// <summary>
    /// Outcome of one file; DestFileName lists the files made (set only on success).
    /// </summary>
    public class FileFormatTransferResult
    {
        public bool isOk { get; set; }
        public string ErrMsg { get; set; }
        public string FileKey { get; set; }
        public List<string> DestFileName { get; set; }
    }

    /// <summary>
    /// Supplier of pending files and receiver of all progress, error and result notifications
    /// (the same contract as ZalvoLio.Frame.AudioFormatTransfer.IAudioTransferDataProvider).
    /// </summary>
    public interface IFileTransferDataProvider
    {
        /// <summary>
        /// When true, Start skips the pull loop and only the dispatch loop runs.
        /// </summary>
        bool ManualDataInput { get; }
        /// <summary>
        /// The return value decides whether StartGetDataTask schedules another pull; false ends
        /// pulling until the next Start.
        /// </summary>
        bool FileTransferDataInput(out List<FileFormatTransferData> data);
        /// <summary>
        /// Receives only the files that were actually queued; a file that could not be added within
        /// one second is left out.
        /// </summary>
        void NotifyFileTransferProcessing(List<FileFormatTransferData> data);
        void NotifyDataInputException(AggregateException Err);
        bool NotifyProcessException(FileFormatTransferData data, AggregateException Err);
        /// <summary>
        /// Called for failed conversions too, with isOk false and ErrMsg set.
        /// </summary>
        void NotifyFileTransferFinished(FileFormatTransferResult data);
        /// <summary>
        /// Receives faults from a dispatch round; the dispatch loop keeps running afterwards.
        /// </summary>
        void NotifyErr(Exception Err);
        void NotifyProcess(string msg);
    }

    /// <summary>
    /// 文件格式转换服务: pulls pending files from the provider, converts a few at a time
    /// (office documents to PDF with the office converter "soffice --headless", PDF to Flash with
    /// "pdf2swf", both looked up on the PATH) and hands each result back to the provider, which
    /// stores it. Works like AudioFormatTransferService (part 092).
    /// </summary>
    public sealed class FileFormatTransferService
    {
        /// <summary>
        /// Cap on concurrent conversions, compared with curTaskCount at the start of each dispatch
        /// round.
        /// </summary>
        const int conMaxTask = 2;
        /// <summary>
        /// Milliseconds a converter may run (120000 = 2 minutes) before ExecuteProcess kills it.
        /// </summary>
        const int conProcessTimeout = 120000;
        BlockingCollection<FileFormatTransferData> _waitingtransferfile = null;
        /// <summary>
        /// Created anew by each Start and set to null by Stop; the loops hold only its token.
        /// </summary>
        CancellationTokenSource canceltoken = null;
        private IFileTransferDataProvider _dataprovider = null;
        /// <summary>
        /// Incremented when a file is taken from the queue and decremented in that file's
        /// continuation, always via Interlocked because continuations run on other threads.
        /// </summary>
        int curTaskCount = 0;

        public FileFormatTransferService(IFileTransferDataProvider dataprovider, int maxqueue)
        {
            if (dataprovider == null)
            {
                throw new Exception("文件格式转换数据提供者为null");
            }
            this._dataprovider = dataprovider;
            // maxqueue bounds the queue, so the pull loop's TryAdd waits up to one second per file
            // when it is full.
            this._waitingtransferfile = new BlockingCollection<FileFormatTransferData>(new ConcurrentQueue<FileFormatTransferData>(), maxqueue);
        }

        /// <summary>
        /// Runs a converter program; false when it cannot start, times out or exits non-zero.
        /// </summary>
        static bool ExecuteProcess(string program, string arguments)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = program;
                    p.StartInfo.Arguments = arguments;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    // WaitForExit returns false on timeout; the process is then killed and counted
                    // as a failure, so a hung converter holds a slot for at most two minutes.
                    if (!p.WaitForExit(conProcessTimeout))
                    {
                        p.Kill();
                        return false;
                    }
                    return p.ExitCode == 0;
                }
            }
            catch
            {
                // A converter missing from the PATH, or a Kill that fails because the process just
                // exited, lands here and is reported as false instead of throwing.
                return false;
            }
        }

        /// <summary>
        /// The PDF beside the source (same base name); a PDF source is its own PDF.
        /// </summary>
        static string MakePdf(string source)
        {
            if (string.Equals(Path.GetExtension(source), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return source;
            }
            string dir = Path.GetDirectoryName(source);
            // Example: "C:\in\a.docx" gives "C:\in\a.pdf", the name soffice writes into --outdir.
            string pdf = Path.Combine(dir, Path.GetFileNameWithoutExtension(source) + ".pdf");
            // The existence check also catches a zero exit that produced no PDF.
            if (!ExecuteProcess("soffice", string.Format("--headless --convert-to pdf --outdir \"{0}\" \"{1}\"", dir, source)) || !File.Exists(pdf))
            {
                throw new Exception(string.Format("文件{0}转换为PDF失败", source));
            }
            return pdf;
        }

        FileFormatTransferResult ProcessSingleFile(FileFormatTransferData file)
        {
            FileFormatTransferResult result = new FileFormatTransferResult();
            result.FileKey = file.FileKey;
            // A missing source is reported in the result rather than thrown, so the continuation
            // still sees a normal completion.
            if (!File.Exists(file.OrignalFileName))
            {
                result.ErrMsg = string.Format("指定的文件{0}不存在", file.OrignalFileName);
                result.isOk = false;
                return result;
            }
            try
            {
                // Exceptions from either converter step end up in the catch below and become
                // ErrMsg.
                string pdf = MakePdf(file.OrignalFileName);
                if (file.DestFileType == FileFormat.AdobePDF)
                {
                    result.DestFileName = new List<string> { pdf };
                }
                else
                {
                    // Example: "C:\in\a.pdf" gives "C:\in\a.swf" beside it.
                    string swf = Path.Combine(Path.GetDirectoryName(pdf), Path.GetFileNameWithoutExtension(pdf) + ".swf");
                    if (!ExecuteProcess("pdf2swf", string.Format("\"{0}\" -o \"{1}\"", pdf, swf)) || !File.Exists(swf))
                    {
                        throw new Exception(string.Format("文件{0}转换为SWF失败", pdf));
                    }
                    result.DestFileName = new List<string> { swf };
                }
                result.isOk = true;
            }
            catch (Exception ex)
            {
                result.isOk = false;
                result.ErrMsg = ex.Message;
            }
            return result;
        }

        void ProcessFormatTransferTask(CancellationToken ct)
        {
            // Free slots this round. Example: one conversion running gives 2 - 1 = 1; with an
            // empty queue the count drops to 0 and nothing is taken.
            int maxprocesscount = conMaxTask - curTaskCount;
            if (_waitingtransferfile.Count < maxprocesscount)
            {
                maxprocesscount = _waitingtransferfile.Count;
            }
            while (maxprocesscount >= 1)
            {
                maxprocesscount--;
                FileFormatTransferData temp;
                // TryTake throws OperationCanceledException once ct is cancelled. Because that
                // token was also passed to StartNew, the round ends as Canceled and the dispatch
                // loop stops.
                if (_waitingtransferfile.TryTake(out temp, 1000, ct))
                {
                    Interlocked.Increment(ref curTaskCount);
                    _dataprovider.NotifyProcess(string.Format("执行任务{0}", temp.FileKey));
                    // temp is declared inside the loop, so each continuation keeps its own file.
                    Task.Factory.StartNew(() => ProcessSingleFile(temp), ct).ContinueWith(result =>
                    {
                        // The slot is freed before the outcome is checked, so faulted and
                        // cancelled conversions release it too.
                        Interlocked.Decrement(ref curTaskCount);
                        // ProcessSingleFile catches its converter errors, so a fault here comes
                        // from code outside that catch.
                        if (result.IsFaulted)
                        {
                            _dataprovider.NotifyProcessException(temp, result.Exception);
                        }
                        else if (!result.IsCanceled)
                        {
                            _dataprovider.NotifyFileTransferFinished(result.Result);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Dispatch loop: a round every 200 ms while files wait, every second otherwise, until Stop.
        /// </summary>
        void StartTransferFormatTask(CancellationToken ct)
        {
            Task.Factory.StartNew(() => this.ProcessFormatTransferTask(ct), ct).ContinueWith(taskresult =>
            {
                if (taskresult.IsCanceled)
                {
                    return;
                }
                if (taskresult.IsFaulted)
                {
                    _dataprovider.NotifyErr(taskresult.Exception);
                }
                // A non-empty queue means the next round comes sooner.
                int sleepcount = _waitingtransferfile.Count == 0 ? 1000 : 200;
                // WaitOne returns true when Stop cancels the token, which ends the loop. Otherwise
                // a new round is scheduled as a fresh task rather than by nested calls.
                if (!ct.WaitHandle.WaitOne(sleepcount))
                {
                    StartTransferFormatTask(ct);
                }
            });
        }

        /// <summary>
        /// Pull loop: asks the provider for pending files while it reports more, until Stop.
        /// </summary>
        void StartGetDataTask(CancellationToken ct)
        {
            // Written by the pull task and read by its continuation, which runs only after the
            // pull task has finished.
            bool hasmore = false;
            Task.Factory.StartNew(() =>
            {
                List<FileFormatTransferData> data;
                hasmore = _dataprovider.FileTransferDataInput(out data);
                // A null list counts as nothing to queue, and no processing notification is sent.
                if (data != null)
                {
                    List<FileFormatTransferData> getdata = new List<FileFormatTransferData>();
                    foreach (FileFormatTransferData file in data)
                    {
                        if (_waitingtransferfile.TryAdd(file, 1000, ct))
                        {
                            getdata.Add(file);
                        }
                    }
                    _dataprovider.NotifyFileTransferProcessing(getdata);
                }
            }).ContinueWith(taskresult =>
            {
                // After a fault the pull loop is not rescheduled; pulling resumes only on the next
                // Start.
                if (taskresult.IsFaulted)
                {
                    _dataprovider.NotifyDataInputException(taskresult.Exception);
                }
                else if (!taskresult.IsCanceled && hasmore)
                {
                    // Waits 1 second when the queue is empty and 5 seconds when files are still
                    // waiting.
                    int sleepcount = _waitingtransferfile.Count == 0 ? 1000 : 5000;
                    if (!ct.WaitHandle.WaitOne(sleepcount))
                    {
                        StartGetDataTask(ct);
                    }
                }
            });
        }

        public void Start()
        {
            canceltoken = new CancellationTokenSource();
            CancellationToken ct = canceltoken.Token;
            // The dispatch loop starts either way; with manual input only it runs.
            if (!_dataprovider.ManualDataInput)
            {
                StartGetDataTask(ct);
            }
            StartTransferFormatTask(ct);
        }

        /// <summary>
        /// Stops new rounds and pulls; conversions already started run to completion.
        /// </summary>
        public void Stop()
        {
            if (canceltoken != null)
            {
                canceltoken.Cancel();
                canceltoken = null;
            }
        }
    }
}
