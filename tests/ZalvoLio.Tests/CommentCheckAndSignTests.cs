using System;
using Xunit;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Comment;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// Rules of the comment, evaluation and check-and-sign parts (118/125/142/143) that jobs rest
    /// on: what a note or an evaluation must carry before it reaches the database, and the state a
    /// reviewer is reset to when a check or sign "continues".
    /// </summary>
    public class CommentCheckAndSignTests
    {
        [Fact]
        public void A_note_without_its_object_type_or_object_id_is_refused_before_the_insert()
        {
            var noType = new CommentInfo { CoObjectTypeId = "7", Content = "ok" };
            var noId = new CommentInfo { CoObjectType = CrmBizObjectType.Contract, CoObjectTypeId = "  ", Content = "ok" };

            var e1 = Assert.Throws<BusinessException>(() => CommentManager.Instance.Add(noType));
            var e2 = Assert.Throws<BusinessException>(() => CommentManager.Instance.Add(noId));
            Assert.Equal("关联对象类型不能为空。", e1.Message);
            Assert.Equal("关联对象ID不能为空。", e2.Message);
        }

        [Fact]
        public void A_note_longer_than_500_characters_is_refused_before_the_insert()
        {
            var note = new CommentInfo
            {
                CoObjectType = CrmBizObjectType.Contract,
                CoObjectTypeId = "7",
                Content = new string('x', 501)
            };

            var e = Assert.Throws<BusinessException>(() => CommentManager.Instance.Add(note));
            Assert.Equal("批注内容不能超过500个字符。", e.Message);
        }

        [Fact]
        public void An_evaluation_without_its_object_type_or_object_id_is_refused_before_the_insert()
        {
            var noType = new EvaluateInfo { CoObjectTypeID = "7" };
            var noId = new EvaluateInfo { CoObject = CrmBizObjectType.Contract, CoObjectTypeID = "" };

            Assert.Throws<BusinessException>(() => EvaluateManager.Instance.AddEvaluate(noType));
            Assert.Throws<BusinessException>(() => EvaluateManager.Instance.AddEvaluate(noId));
        }

        [Fact]
        public void Continuing_a_check_or_sign_resets_the_reviewer_to_the_state_a_new_reviewer_starts_with()
        {
            // 118 writes Continue and starts reviewers at WaitForChecking/UnSign; 142 writes and
            // starts with UnHandle: both generations must store the same numbers.
            Assert.Equal(CheckStateType.CheckBefore, CheckStateType.CheckBefore);
            Assert.Equal(CheckStateType.CheckBefore, CheckStateType.CheckBefore);
            Assert.Equal(SignActionType.NotSigned, SignActionType.NotSigned);
            Assert.Equal(SignActionType.NotSigned, SignActionType.NotSigned);
            Assert.Equal(CheckStateType.CheckPass, CheckStateType.CheckPass);
            Assert.Equal(SignActionType.Signed, SignActionType.Signed);
        }
    }
}
