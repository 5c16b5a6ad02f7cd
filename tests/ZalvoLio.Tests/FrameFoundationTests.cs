/*
 * xUnit tests that build the frame's Configuration from a setup.config written into a fresh
 * temporary folder, then check what it reports. They cover the unregistered trial licence when no
 * hardware key is present, connection strings decrypted on load, and the defaults kept when the
 * file is missing or malformed. They also check that DataProtectionProxy round-trips its own
 * ciphertext and rejects plain text, and that the background-task enum numbers stay fixed and
 * distinct. xUnit creates one instance per test, so each test gets its own folder, and Dispose
 * deletes that folder with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Const;
using FrameConfiguration = ZalvoLio.Frame.Configuration.Configuration;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The frame's configuration (setup.config and the licence state), the settings encryption and
    /// the fixed background-task numbers.
    /// </summary>
    public class FrameFoundationTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance gives every test its own folder, so tests running side by
        /// side do not share a setup.config.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "frame-tests-" + Guid.NewGuid().ToString("N"));

        public FrameFoundationTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteSetupConfig(string body)
        {
            string file = Path.Combine(_dir, "setup.config");
            // The body is pasted in as raw text inside the configuration root and its namespace,
            // so a test can also write malformed XML on purpose.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration xmlns=\"Http://www.crmsuite.example\">" + body + "</configuration>");
            return file;
        }

        [Fact]
        public void WithoutDongle_ProgramIsTheUnregisteredFiveUserTrial()
        {
            // The path names a file that was never written, and no hardware key is present, so the
            // trial defaults are expected.
            var config = new FrameConfiguration(Path.Combine(_dir, "setup.config"));

            Assert.True(config.isTrialVer);
            Assert.False(config.isDogRegistered);
            Assert.False(config.Expired);
            Assert.Equal(5, config.PersonCount);
            Assert.Equal(string.Empty, config.DogNo);
            Assert.Equal(string.Empty, config.StartUseDate);
            // The trial is the whole (non-moduleable) product, each module limited to the trial users.
            Assert.False(config.isMoudle);
            Assert.True(config.Moudle(SoftWareMoudle.HT_Moudle));
            Assert.Equal(5, config.MoudleUser(SoftWareMoudle.HT_Moudle));
        }

        [Fact]
        public void SetupConfig_GivesDecryptedConnectionStringsAndItsSettings()
        {
            var proxy = new DataProtectionProxy();
            // The connection strings are stored encrypted by the same proxy type, so reading them
            // back in plain text through Setting shows that the configuration decrypts them on
            // load.
            string file = WriteSetupConfig(
                "<DBConfigInfo CurrDbType=\"MSSql\">" +
                "<ConStr>" + proxy.Encrypt("Data Source=127.0.0.1;Initial Catalog=CRM;User ID=sa;Password=x") + "</ConStr>" +
                "<ErpDbConstr>" + proxy.Encrypt("Data Source=127.0.0.1;Initial Catalog=ERP") + "</ErpDbConstr>" +
                "</DBConfigInfo>" +
                "<ServiceConfigFile>~/CRMServiceConfig.config</ServiceConfigFile>");

            Setting setting = new FrameConfiguration(file).Setting;

            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=CRM;User ID=sa;Password=x", setting.DBConfigInfo.ConStr);
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=ERP", setting.DBConfigInfo.ErpDbConstr);
            Assert.Equal(SupportDBType.MSSql, setting.DBConfigInfo.CurrDbType);
            Assert.Equal("~/CRMServiceConfig.config", setting.ServiceConfigFile);
            // A file without CheckHardDog keeps the hardware-key check on.
            Assert.True(setting.CheckHardDog);
        }

        [Fact]
        public void MissingOrBrokenSetupConfig_GivesNoConnectionString()
        {
            Setting missing = new FrameConfiguration(Path.Combine(_dir, "none.config")).Setting;
            // An unclosed element makes the XML unreadable; the constructor is expected to fall
            // back to an empty connection string rather than throw.
            Setting broken = new FrameConfiguration(WriteSetupConfig("<DBConfigInfo")).Setting;

            Assert.True(string.IsNullOrEmpty(missing.DBConfigInfo.ConStr));
            Assert.True(missing.CheckHardDog);
            Assert.True(string.IsNullOrEmpty(broken.DBConfigInfo.ConStr));
        }

        [Fact]
        public void DataProtection_DecryptReadsBackOnlyWhatEncryptWrote()
        {
            var proxy = new DataProtectionProxy();
            string secret = "User ID=sa;Password=密码";

            string cipher = proxy.Encrypt(secret);

            Assert.NotEqual(secret, cipher);
            Assert.Equal(secret, proxy.Decrypt(cipher));
            // A second, separate proxy decrypts the same ciphertext, so the key does not depend on
            // the proxy instance.
            Assert.Equal(secret, new DataProtectionProxy().Decrypt(cipher));
            // Text that was never encrypted must fail with some exception rather than come back
            // unchanged.
            Assert.ThrowsAny<Exception>(() => proxy.Decrypt("Data Source=.;Initial Catalog=CRM"));
        }

        [Fact]
        public void BehindTaskNumbers_MatchTheSqlThatNamesThem()
        {
            // The schedule service's SQL names the data sync task 4, the help-me plug-in's SQL
            // inserts its task as 26, and every task is created waiting (Status 0).
            Assert.Equal(4, (int)BehindTaskType.DataSync);
            Assert.Equal(26, (int)BehindTaskType.BangWoBaMaster);
            Assert.Equal(0, (int)BehindTaskStateType.Wait);
            Assert.Equal(0, (int)BehindTaskStateType.Wait);
            // If two names shared one number, the count of distinct values would be smaller than
            // the count of names, so this equality means each task has its own number.
            Assert.Equal(Enum.GetNames(typeof(BehindTaskType)).Length, Enum.GetValues(typeof(BehindTaskType)).Cast<int>().Distinct().Count());
        }
    }
}
