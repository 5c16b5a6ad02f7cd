/*
 * Each test gets its own temporary directory, created in the constructor and deleted in Dispose,
 * where it writes job lists and setup.config files. RunProbe starts a private one-thread Quartz
 * scheduler that fires ProbeJob a set number of times. It waits on the shared ProbeJob.Lock until
 * every run has recorded what CheckTriggerData returned. Other tests cover the LumiSoft MIME round
 * trip the mail job uses, the failure path of the full-index build, the audio conversion poll, and
 * the file conversion service. The audio test swaps the manager's private database field by
 * reflection, and the conversion test uses a provider that hands over one file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;
using Quartz;
using Quartz.Impl;
using Xunit;
using ZalvoLio.Frame.AudioFormatTransfer;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.FileFormatTransfer;
using ZalvoLio.FullIndex;
using ZalvoLio.Model;
using ZalvoLio.Tool.QuartzJob;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The schedule task service's rules: how the job list is read, what a job checks before its
    /// database call (run by a real Quartz scheduler), and the mail and conversion pieces its jobs
    /// rest on.
    /// </summary>
    public class ScheduleServiceTests : IDisposable
    {
        private readonly string m_dir;

        public ScheduleServiceTests()
        {
            // A fresh GUID in the folder name keeps concurrent tests and repeated runs from
            // sharing files.
            m_dir = Path.Combine(Path.GetTempPath(), "schedtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Deletion errors are swallowed, so a file that is still open cannot fail a test whose
            // assertions already passed.
            try { Directory.Delete(m_dir, true); } catch { }
        }

        private string WriteSetupConfig(string connectionString)
        {
            string file = Path.Combine(m_dir, "setup.config");
            // The connection string is stored in the form DbConfig.Encrypt produces. The context
            // test below shows that the job reads it back as the plain string in DbConnectionStr.
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<configuration xmlns=\"Http://www.crmsuite.example\"><DBConfigInfo><ConStr>" +
                DbConfig.Encrypt(connectionString) + "</ConStr></DBConfigInfo></configuration>");
            return file;
        }

        [Fact]
        public void JobListIsReadFromCrmJobsXml()
        {
            string file = Path.Combine(m_dir, CRMJob.CRMJobFile);
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><CRMJobList><Job>" +
                "<CRMJobItem><JobName>A</JobName><ConfigFile>/crm/a/setup.config</ConfigFile></CRMJobItem>" +
                "<CRMJobItem><JobName>B</JobName><ConfigFile>/crm/b/setup.config</ConfigFile></CRMJobItem>" +
                "</Job></CRMJobList>");
            // Each CRMJobItem inside the single Job element becomes one list entry, in document
            // order.
            CRMJobList list = XmlSerializerHelper<CRMJobList>.GetSettings(file);
            Assert.Equal(2, list.Job.Count);
            Assert.Equal("B", list.Job[1].JobName);
            Assert.Equal("/crm/a/setup.config", list.Job[0].ConfigFile);
        }

        [Fact]
        public void EmptyJobListHasNoItems()
        {
            // the service then schedules only the auto-upgrade job
            string file = Path.Combine(m_dir, CRMJob.CRMJobFile);
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><CRMJobList />");
            CRMJobList list = XmlSerializerHelper<CRMJobList>.GetSettings(file);
            // A self-closing root can leave Job null rather than empty, so the test accepts
            // either.
            Assert.True(list.Job == null || list.Job.Count == 0);
        }

        /// <summary>
        /// Records what CRMJob.CheckTriggerData gives on each run.
        /// </summary>
        public class ProbeJob : CRMJob
        {
            /// <summary>
            /// The list is static so the scheduler thread and the waiting test see the same list.
            /// Every access to it goes through Lock.
            /// </summary>
            public static readonly List<CRMContext> Results = new List<CRMContext>();
            public static readonly object Lock = new object();

            public override void Execute(IJobExecutionContext context)
            {
                // CheckTriggerData runs outside the lock; only the update of the shared list is
                // guarded.
                CRMContext ctx = CheckTriggerData(context);
                lock (Lock)
                {
                    Results.Add(ctx);
                    // PulseAll wakes the Monitor.Wait in RunProbe as soon as a result lands,
                    // instead of leaving it to wait out its 500 ms slice.
                    Monitor.PulseAll(Lock);
                }
            }
        }

        /// <summary>
        /// Runs ProbeJob runs times on its own scheduler with the given job data and returns what
        /// each run got.
        /// </summary>
        private static List<CRMContext> RunProbe(IDictionary<string, object> data, int runs)
        {
            lock (ProbeJob.Lock)
            {
                // The list is cleared under the lock so results left over from an earlier call
                // cannot count toward this call's total.
                ProbeJob.Results.Clear();
            }
            // A unique instance name makes StdSchedulerFactory build a new scheduler for each
            // call. A single worker thread makes the runs happen one at a time.
            NameValueCollection props = new NameValueCollection
            {
                { "quartz.scheduler.instanceName", "sched-test-" + Guid.NewGuid().ToString("N") },
                { "quartz.threadPool.threadCount", "1" }
            };
            IScheduler s = new StdSchedulerFactory(props).GetScheduler().GetAwaiter().GetResult();
            try
            {
                JobBuilder jb = JobBuilder.Create<ProbeJob>().WithIdentity("probe--test", "[probe]");
                foreach (var kv in data)
                {
                    // Each key goes in through its own JobDataMap, and UsingJobData merges it into
                    // the data already on the builder.
                    jb = jb.UsingJobData(new JobDataMap((IDictionary<string, object>)new Dictionary<string, object> { { kv.Key, kv.Value } }));
                }
                IJobDetail job = jb.Build();
                // RepeatCount counts repeats after the first firing, so runs - 1 gives exactly
                // runs firings, 200 ms apart. For example, runs = 2 gives one repeat. A runs value
                // below 1 makes no sense here.
                ITrigger trigger = TriggerBuilder.Create().StartNow()
                    .WithSimpleSchedule(x => x.WithInterval(TimeSpan.FromMilliseconds(200)).WithRepeatCount(runs - 1))
                    .ForJob(job).Build();
                s.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                s.Start().GetAwaiter().GetResult();
                lock (ProbeJob.Lock)
                {
                    // The wait lasts at most 20 seconds overall and rechecks every 500 ms. On
                    // timeout the method returns whatever arrived, and the caller's count
                    // assertion then fails.
                    DateTime end = DateTime.Now.AddSeconds(20);
                    while (ProbeJob.Results.Count < runs && DateTime.Now < end)
                    {
                        Monitor.Wait(ProbeJob.Lock, 500);
                    }
                    // A copy is returned so that a later Clear of the static list cannot change
                    // the caller's results.
                    return new List<CRMContext>(ProbeJob.Results);
                }
            }
            finally
            {
                // Shutdown(true) waits for running jobs to finish, so no run from this scheduler
                // adds to Results after the method returns.
                s.Shutdown(true).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void JobWithoutConfigFileKeyGetsNoContext()
        {
            // Only the SMS flag is supplied. Without the config-file key, CheckTriggerData hands
            // back null.
            List<CRMContext> results = RunProbe(new Dictionary<string, object> { { CRMJob.CRMDisabledSMSKey, false } }, 1);
            Assert.Single(results);
            Assert.Null(results[0]);
        }

        [Fact]
        public void JobWhoseConfigFileIsMissingGetsNoContext()
        {
            List<CRMContext> results = RunProbe(new Dictionary<string, object>
            {
                { CRMJob.CRMConfigFileKey, Path.Combine(m_dir, "nosuch.config") },
                { CRMJob.CRMDisabledSMSKey, false }
            }, 1);
            Assert.Single(results);
            Assert.Null(results[0]);
        }

        [Fact]
        public void JobContextIsBuiltFromSetupConfigBeforeAnyDatabaseCallAndKept()
        {
            // with SMS off the context needs no database; the second run reuses the kept context
            string config = WriteSetupConfig("Data Source=127.0.0.1;Initial Catalog=CRM;User ID=sa;Password=");
            // Both firings come from the same job detail. Assert.Same below shows the second run
            // receives the identical context object rather than a rebuilt one.
            List<CRMContext> results = RunProbe(new Dictionary<string, object>
            {
                { CRMJob.CRMConfigFileKey, config },
                { CRMJob.CRMDisabledSMSKey, false }
            }, 2);
            Assert.Equal(2, results.Count);
            Assert.NotNull(results[0]);
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=CRM;User ID=sa;Password=", results[0].DbConnectionStr);
            Assert.Equal(config, results[0].WebConfig);
            Assert.False(results[0].EabledSMS);
            Assert.Null(results[0].SMS);
            // Job holds the job's key text, so it contains the identity name given in RunProbe.
            Assert.Contains("probe--test", results[0].Job);
            Assert.Same(results[0], results[1]);
        }

        [Fact]
        public void FullIndexObjectTypesKeepTheirOwnStoredNames()
        {
            // the full-index names are members of their own, so the existing members keep theirs
            Assert.Equal("SaleTast", CrmBizObjectType.SaleTast.ToDBString());
            Assert.Equal("SalesTask", CrmBizObjectType.SalesTask.ToDBString());
            Assert.Equal("Cost", CrmBizObjectType.Cost.ToDBString());
            Assert.Equal("Fee", CrmBizObjectType.Fee.ToString());
            Assert.Equal(CrmBizObjectType.Cquote, CrmBizObjectTypeDBMap.FromDBString("cquote"));
        }

        [Fact]
        public void AFullIndexBuildWhoseTableCannotBeClearedStopsAtTheFailureReport()
        {
            // no SQL Server answers, so emptying the index table fails first
            var results = new List<DataHandResult>();
            var second = new ManualResetEventSlim();
            // Port 1 and Connect Timeout=1 make the connection fail quickly. The value 9 is the
            // task id the failure report must carry back.
            new InitFillFullIndex("Data Source=127.0.0.1,1;Initial Catalog=CRM;User ID=sa;Password=;Connect Timeout=1")
                .FillFullindexData(9, r => { lock (results) { results.Add(r); if (results.Count > 1) second.Set(); } }, null);
            // Five seconds pass with no second report, which shows the build stops after the
            // first, failed one.
            Assert.False(second.Wait(TimeSpan.FromSeconds(5)));
            DataHandResult only = Assert.Single(results);
            Assert.False(only.isOk);
            Assert.Equal(9, only.TaskID);
        }

        [Fact]
        public void VoiceTasksWhoseFileIsGoneAreMarkedFailedAndLeaveThePendingBatch()
        {
            // The setup.config gives the manager a connection string, but its database field is
            // replaced below, so nothing connects.
            var manager = new AudioFormatTransferManager(WriteSetupConfig("Data Source=127.0.0.1;Initial Catalog=CRM;User ID=sa;Password="), AudioFormat.AUDIO_MP3);
            var db = new DalBllTests.FakeDatabase
            {
                OnExecute = c =>
                {
                    // Only the pending-task select gets rows; every other command, such as the
                    // state updates, answers null.
                    if (!c.CommandText.Contains("select top")) return null;
                    var t = new DataTable();
                    t.Columns.Add("id", typeof(int)); t.Columns.Add("SouceFilepath");
                    // Task 4 names a file that is not there and task 5 has an empty path; both are
                    // treated as missing.
                    t.Rows.Add(4, "rec/gone.amr"); t.Rows.Add(5, "");
                    var ds = new DataSet(); ds.Tables.Add(t); return ds;
                }
            };
            // Reflection reaches the manager's private dal and that object's private db field.
            // Renaming either field breaks this setup.
            object logic = typeof(AudioFormatTransferManager).GetField("dal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            logic.GetType().GetField("db", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(logic, db);

            List<AudioFormatTransferData> data;
            manager.FileTransferDataInput(out data);

            Assert.Empty(data);
            // both tasks are set to -1, so the next poll no longer selects them
            List<object> failed = db.Executed.FindAll(c => c.CommandText.Contains("TransferState=@TransferState") && (int)c.Parameters["@TransferState"].Value == -1)
                .ConvertAll(c => c.Parameters["@id"].Value);
            // The order 4 then 5 follows the row order returned by the select.
            Assert.Equal(new object[] { 4, 5 }, failed);
        }

        [Fact]
        public void SentMailIsReadBackWithItsAddressesBodyAndAttachment()
        {
            // the mail job writes messages with Mail_Message.ToStream and reads them with ParseFromByte
            Mail_Message m = new Mail_Message();
            m.Subject = "测试邮件";
            m.MessageID = MIME_Utils.CreateMessageID();
            m.Date = new DateTime(2024, 5, 6, 7, 8, 9);
            m.From = new Mail_t_MailboxList();
            m.From.Add(new Mail_t_Mailbox("张三", "zhang@example.com"));
            m.To = new Mail_t_AddressList();
            m.To.Add(new Mail_t_Mailbox(null, "li@example.com"));
            // The boundary is a GUID with its dashes turned into dots, so it is unique for each
            // message.
            MIME_b_MultipartMixed mixed = new MIME_b_MultipartMixed(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed) { Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.') });
            m.Body = mixed;
            MIME_Entity text = new MIME_Entity();
            MIME_b_Text body = new MIME_b_Text(MIME_MediaTypes.Text.html);
            text.Body = body;
            // Quoted-printable text in UTF-8 keeps the non-ASCII HTML intact through the round
            // trip.
            body.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, "<p>你好</p>");
            mixed.BodyParts.Add(text);
            mixed.BodyParts.Add(MIME_Message.CreateAttachment(new MemoryStream(new byte[] { 1, 2, 3, 4 }), "报价.xlsx"));

            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                // Headers are written as Q-encoded UTF-8 words, so the non-ASCII subject and
                // display name survive the parse below.
                m.ToStream(ms, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8), Encoding.UTF8);
                data = ms.ToArray();
            }
            Mail_Message back = Mail_Message.ParseFromByte(data);
            Assert.Equal("测试邮件", back.Subject);
            Assert.Equal("zhang@example.com", back.From[0].Address);
            Assert.Equal(1, back.To.Count);
            // Cc was never set, so the parsed message has no Cc list at all.
            Assert.Null(back.Cc);
            Assert.Contains("你好", back.BodyHtmlText);
            MIME_Entity[] attachments = back.GetAttachments(true, true);
            Assert.Single(attachments);
            Assert.Equal(MIME_DispositionTypes.Attachment, attachments[0].ContentDisposition.DispositionType);
            Assert.Equal("报价.xlsx", attachments[0].ContentDisposition.Param_FileName);
            // The four attachment bytes must come back unchanged after encoding and parsing.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, ((MIME_b_SinglepartBase)attachments[0].Body).Data);
        }

        private class OneFileProvider : IFileTransferDataProvider
        {
            private readonly string m_file;
            private bool m_given;
            /// <summary>
            /// Done is set by either the finished callback or the exception callback, so the test
            /// wakes on whichever the service reports.
            /// </summary>
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public FileFormatTransferResult Result;

            public OneFileProvider(string file) { m_file = file; }

            public bool ManualDataInput { get { return false; } }

            public bool FileTransferDataInput(out List<FileFormatTransferData> data)
            {
                // The file is handed over once: the first call gives one entry with key "7", and
                // every later call gives null.
                data = m_given ? null : new List<FileFormatTransferData> { new FileFormatTransferData { FileKey = "7", OrignalFileName = m_file, DestFileType = FileFormat.AdobePDF } };
                m_given = true;
                return false;
            }

            public void NotifyFileTransferProcessing(List<FileFormatTransferData> data) { }
            public void NotifyDataInputException(AggregateException Err) { }
            public bool NotifyProcessException(FileFormatTransferData data, AggregateException Err) { Done.Set(); return true; }
            public void NotifyFileTransferFinished(FileFormatTransferResult data) { Result = data; Done.Set(); }
            public void NotifyErr(Exception Err) { }
            public void NotifyProcess(string msg) { }
        }

        [Fact]
        public void AnnexWhoseFileIsGoneIsReportedAsFailed()
        {
            // the annex-preview job marks such an annex as failed (-1) from this result
            OneFileProvider provider = new OneFileProvider(Path.Combine(m_dir, "gone.docx"));
            FileFormatTransferService service = new FileFormatTransferService(provider, 50);
            service.Start();
            try
            {
                // The 20-second cap keeps a stuck service from hanging the test. A timeout fails
                // this assertion.
                Assert.True(provider.Done.Wait(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                // Stop runs in finally, so the service does not keep running after the test, even
                // when the wait times out.
                service.Stop();
            }
            Assert.NotNull(provider.Result);
            Assert.False(provider.Result.isOk);
            Assert.Equal("7", provider.Result.FileKey);
            // ErrMsg must contain the text the service uses for a missing file.
            Assert.Contains("不存在", provider.Result.ErrMsg);
        }
    }
}
