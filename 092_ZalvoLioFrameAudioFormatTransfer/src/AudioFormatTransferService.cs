/*
 * Runs audio conversions in the background from a bounded first-in-first-out queue and reports
 * each step to an IAudioTransferDataProvider. Start creates the cancellation token used by two
 * loops that reschedule themselves. The first loop is optional and pulls batches from the provider
 * into the queue. The second takes queued items and runs each one as its own Task. At most
 * conMaxTask conversions run at once; curTaskCount tracks them, with dispatch passes incrementing
 * it and task continuations decrementing it. Callers can also push items with AddFileTransferData,
 * and Stop cancels the token so neither loop schedules another round.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZalvoLio.Frame.AudioFormatTransfer
{
    public enum AudioFormatTransferStatus
    {
        TransferWaiting = 0,
        TransferProcessing = 1,
        TransferOK = 2,
        TransferErr = -1
    }
    public sealed class AudioFormatTransferService
    {
        /// <summary>
        /// Number of conversion slots; each dispatch pass takes at most this value minus the
        /// running count.
        /// </summary>
        const int conMaxTask = 5;
        /// <summary>
        /// Backed by a ConcurrentQueue, so items come out in insertion order; the input loop,
        /// AddFileTransferData and the dispatch loop all share it.
        /// </summary>
        BlockingCollection<AudioFormatTransferData> _waitingtransferfile = null;
        CancellationToken ct;
        CancellationTokenSource cancelTokenSource = null;
        //服务启动时会从提供方获取待转存的文件
        //任务需要是先进先出，按添加到提供方的时间顺序转换文件
        //转换文件只做转换，不涉及数据存储，转换完成后将文件名称发送到提供方，提供方再自己做相应的数据存储
        private IAudioTransferDataProvider _dataprovider = null;
        /// <summary>
        /// Changed only through Interlocked, because dispatch passes and task continuations run on
        /// different threads.
        /// </summary>
        int curTaskCount = 0;
        /// <summary>
        /// maxqueue becomes the queue's bounded capacity, and BlockingCollection rejects a value
        /// below 1 with an exception.
        /// </summary>
        public AudioFormatTransferService(IAudioTransferDataProvider dataprovider, int maxqueue)
        {
            if (dataprovider == null)
            {
                throw new Exception("文件格式转换数据提供者为null");
            }
            this._dataprovider = dataprovider;
            this._waitingtransferfile = new BlockingCollection<AudioFormatTransferData>(new ConcurrentQueue<AudioFormatTransferData>(),maxqueue);
        }
        
        /// <summary>
        /// Places the output next to the source with the same base name and an extension chosen by
        /// DestFileType. For example, C:\a\voice.wav with AUDIO_MP3 becomes C:\a\voice.mp3. A
        /// missing source returns isOk false without running the converter, and exceptions are
        /// caught into ErrMsg.
        /// </summary>
        AudioFormatTransferResult ProcessSingleFile(AudioFormatTransferData file)
        {
            AudioFormatTransferResult result = new AudioFormatTransferResult();
            result.FileKey = file.FileKey;
            if (!File.Exists(file.OrignalFileName))
            {
                result.ErrMsg = string.Format("指定的文件{0}不存在",file.OrignalFileName);
                result.isOk = false;
                return result;
            }
            
            string path = Path.GetDirectoryName(file.OrignalFileName);
            
            // Path.GetDirectoryName already returns a trailing separator for a root such as
            // C:\x.wav (giving C:\), so the check avoids doubling it.
            if (!path.EndsWith("\\"))
            {
                path+="\\";
            }
            string destfile;
            switch(file.DestFileType)
            {
                case AudioFormat.AUDIO_MP3:
                    destfile = path + Path.GetFileNameWithoutExtension(file.OrignalFileName) + ".mp3";
                    break;
                case AudioFormat.AUDIO_AMR:
                     destfile = path + Path.GetFileNameWithoutExtension(file.OrignalFileName) + ".amr";
                    break;
                // Reached only for values outside the two enum members; the output then has no
                // extension.
                default:
                    destfile = path + Path.GetFileNameWithoutExtension(file.OrignalFileName);
                    break;
            }
            try
            {
                AudioFormatTransferUti.ExecuteProcess(file.OrignalFileName, destfile);
                result.DestFileName = destfile;
                result.isOk = true;
            }
            catch (Exception ex)
            {
                result.isOk = false;
                result.ErrMsg = ex.Message;
            }
            return result;
        
        }
        
        /// <summary>
        /// One dispatch pass. Free slots are conMaxTask minus curTaskCount, capped by the current
        /// queue length. For example, with 2 running and 10 waiting the pass takes 3; with 2
        /// running and 1 waiting it takes 1.
        /// </summary>
        void ProcessFormatTransferTask(CancellationToken ct)
        {
            int maxprocesscount = conMaxTask - curTaskCount;

            if (_waitingtransferfile.Count < maxprocesscount)
                {
                    maxprocesscount = _waitingtransferfile.Count;
                }
            while (maxprocesscount >= 1)
            {
                maxprocesscount--;
                _dataprovider.NotifyProcess(string.Format("队列中等待装换{0},执行中{1}",_waitingtransferfile.Count, curTaskCount));

                AudioFormatTransferData temp;
                // Waits up to 1000 ms for an item, and throws OperationCanceledException if the
                // token is cancelled.
                if (_waitingtransferfile.TryTake(out temp, 1000, ct))
                {
                    // temp is declared inside the loop, so each task and its continuation capture
                    // their own item.
                    var task = new Task<AudioFormatTransferResult>(file=>ProcessSingleFile((AudioFormatTransferData)file),temp, ct);
                    // Incremented before Start so the next pass sees the slot as taken even if
                    // this task has not begun yet.
                    Interlocked.Increment(ref curTaskCount);
                    _dataprovider.NotifyProcess(string.Format("执行任务{0}",temp.FileKey));
                    
                    task.Start();
                    // The continuation runs whatever the outcome and frees the slot first. A fault
                    // goes to NotifyProcessException and a cancellation is silent. A completed
                    // result, including one with isOk false, goes to NotifyFileTransferFinished.
                    task.ContinueWith((Task<AudioFormatTransferResult> result) =>
                        {
                            _dataprovider.NotifyProcess(string.Format("执行任务{0}完成",temp.FileKey));
                            Interlocked.Decrement(ref curTaskCount);
                            if (result.IsFaulted)
                            {
                                _dataprovider.NotifyProcessException(temp, result.Exception);
                            }
                            else
                                if (result.IsCanceled)
                                {
                                }
                                else
                                    if (result.IsCompleted)
                                    {
                                        //回调
                                        _dataprovider.NotifyFileTransferFinished(result.Result);
                                    }
                        }
                        );
                }
                
            }
        }
        /// <summary>
        /// Loops by recursion through a continuation: it runs one pass, waits 200 ms if items
        /// remain or 1000 ms if the queue is empty, then starts another pass. WaitOne returns true
        /// once the token is cancelled, which ends the loop, and a cancelled pass ends it as well.
        /// </summary>
        void StartTransferFormatTask(CancellationToken ct)
        {
            Task task = Task.Factory.StartNew(()=>this.ProcessFormatTransferTask(ct), ct);
            task.ContinueWith((taskresult) =>
                {
                    if (taskresult.IsFaulted)
                    {
                        // A faulted pass is retried after the same delay, so one bad pass does not
                        // stop dispatching.
                        int sleepcount = _waitingtransferfile.Count == 0 ? 1000 : 200;
                        if (!ct.WaitHandle.WaitOne(sleepcount))
                        {
                           StartTransferFormatTask(ct);
                        }
                    }
                    else
                    if (taskresult.IsCanceled)
                    {
                    }
                    else
                        if (taskresult.IsCompleted)
                        {
                            int sleepcount = _waitingtransferfile.Count == 0 ? 1000 : 200;
                    if(!ct.WaitHandle.WaitOne(sleepcount))
                    {
                        StartTransferFormatTask(ct);
                    }
                        }
                    
                }
            );
        }
        /// <summary>
        /// Pulls one batch from the provider and offers each item to the queue, waiting up to 1000
        /// ms for room. Items not accepted in time are left out of the list given to
        /// NotifyFileTransferProcessing. hasmore is written inside the task and read by the
        /// continuation after the task finishes.
        /// </summary>
        void StartGetDataTask(CancellationToken ct)
        {
            bool hasmore = false;
            Task.Factory.StartNew(() =>
               {
                   List<AudioFormatTransferData> data;
                   
                   hasmore = _dataprovider.FileTransferDataInput(out data);
                   if (data != null)
                   {
                       List<AudioFormatTransferData> getdata = new List<AudioFormatTransferData>();
                       foreach (AudioFormatTransferData file in data)
                       {
                           // Throws OperationCanceledException when the token is cancelled, which
                           // ends the batch.
                           if (_waitingtransferfile.TryAdd(file, 1000, ct))
                           {
                               getdata.Add(file);
                           }
                       }
                       _dataprovider.NotifyFileTransferProcessing(getdata);
                   }
               }).ContinueWith(
               taskresult =>
               {
                   // Unlike the dispatch loop, this loop does not reschedule after a fault. It
                   // also stops once the provider returns false for more data, and only a new
                   // Start restarts it.
                   if (taskresult.IsFaulted)
                   {
                       _dataprovider.NotifyDataInputException(taskresult.Exception);
                   }
                   else
                       if (taskresult.IsCanceled)
                       {
                       }
                       else
                           if (taskresult.IsCompleted)
                           {
                               if (hasmore)
                               {
                                   // Polls again after 1000 ms when the queue is empty, or waits
                                   // 5000 ms while a backlog remains.
                                   int sleepcount = _waitingtransferfile.Count == 0 ? 1000 : 5000;
                                   if (!ct.WaitHandle.WaitOne(sleepcount))
                                   {
                                       StartGetDataTask(ct);
                                   }
                               }

                           }
               }
               );
        }

        /// <summary>
        /// Each call creates a new token source. Providers with ManualDataInput skip polling and
        /// must feed items through AddFileTransferData.
        /// </summary>
        public void Start()
        {
            cancelTokenSource = new CancellationTokenSource();
            ct = cancelTokenSource.Token;
            if (!_dataprovider.ManualDataInput)
            {
                StartGetDataTask(ct);
            }
            StartTransferFormatTask(ct);
        }
     
        /// <summary>
        /// Requires a prior Start, because the source is set to null afterwards. Conversions
        /// already running are not interrupted, since ExecuteProcess never observes the token.
        /// </summary>
        public void Stop()
        {
           
            cancelTokenSource.Cancel();
            cancelTokenSource = null;
        }

        /// <summary>
        /// The TryAdd overload without a timeout returns false at once when the queue is full. The
        /// method returns only the accepted items so the caller can resubmit the rest; a null input
        /// returns null.
        /// </summary>
        public List<AudioFormatTransferData> AddFileTransferData(List<AudioFormatTransferData> data)
        {

            if (data != null)
            {
                List<AudioFormatTransferData> addeddata = new List<AudioFormatTransferData>();
                foreach (AudioFormatTransferData file in data)
                {
                    if (_waitingtransferfile.TryAdd(file))
                    {
                        addeddata.Add(file);
                    }
                }
                return addeddata;
            }
            return null;
        }

    }




}
