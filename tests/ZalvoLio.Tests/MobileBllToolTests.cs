using System;
using Xunit;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// What 079's mobile commands lean on: the abstract cut of long texts (StringExt.GetString) and
    /// the end of a task period (057's MyTaskManager.TaskEndDateTranslate).
    /// </summary>
    public class MobileBllToolTests
    {
        [Fact]
        public void GetString_KeepsShortText_CutsLongTextByWidth()
        {
            Assert.Equal("abc", StringExt.GetString(60, "abc", 120, 120));
            Assert.Equal(new string('a', 60) + "...", StringExt.GetString(60, new string('a', 130), 120, 120));
            // A non-ASCII character counts 2: 61 of them (width 122) are cut to 60.
            Assert.Equal(new string('中', 60) + "...", StringExt.GetString(60, new string('中', 61), 120, 120));
        }

        [Fact]
        public void TaskEndDateTranslate_GivesLastDayOfPeriod()
        {
            var d = new DateTime(2024, 8, 17);
            Assert.Equal(new DateTime(2024, 12, 31), ZalvoLio.Business.MyTask.MyTaskManager.TaskEndDateTranslate(TaskType.Year, d));
            Assert.Equal(new DateTime(2024, 9, 30), ZalvoLio.Business.MyTask.MyTaskManager.TaskEndDateTranslate(TaskType.Quarter, d));
            Assert.Equal(new DateTime(2024, 8, 31), ZalvoLio.Business.MyTask.MyTaskManager.TaskEndDateTranslate(TaskType.Month, d));
            Assert.Equal(d, ZalvoLio.Business.MyTask.MyTaskManager.TaskEndDateTranslate(TaskType.Day, d));
        }
    }
}
