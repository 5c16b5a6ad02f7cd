/*
 * Turns discussion-board queries into typed lists for the board's home and column pages. Each
 * public method calls the single data-access object created in the constructor, which returns a
 * DataTable (or a DataSet for the ranking). Each row is then wrapped in a model object, and the
 * results keep the row order the query returned. Most queries are narrowed by the logged-in user's
 * TypeID from the base class, but the outer-topic and ranking queries take no arguments. Every
 * method handles errors the same way: CrmCustomException passes through unchanged, and any other
 * exception is logged and rethrown as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Model;
namespace ZalvoLio.Business.BBS
{
  /// <summary>
  /// 讨论区操作类
  /// </summary>
  public class NewBBSDataAdapter : CrmBllBase
  {
    /// <summary>
    /// 讨论区数据访问实体类实例
    /// </summary>
    private NewBBSDataAdapterDAL DAL;
    #region 方法
      /// <summary>
      /// 实例化方法
      /// </summary>
      /// <param name="user">当前登录系统用户信息</param>
    public NewBBSDataAdapter(LoginUserInfo user)
      : base(user)
    {
      // This is the only place the data-access field is assigned, so it is never null once
      // construction finishes. All the query methods of one adapter instance share this one
      // object.
      DAL = new NewBBSDataAdapterDAL();
    }
      /// <summary>
      /// 在论坛首页获取置顶的图片主题集合
      /// </summary>
      /// <returns>图片主题集合</returns>
    public List<PictureTopicInfo> GetTopPictureTopicList(Int32? screenWidth)
    {
      try
      {
        List<PictureTopicInfo> list = new List<PictureTopicInfo>();
        // Only the current user's TypeID reaches the query, so screenWidth has no effect on the
        // rows returned. An empty table gives an empty list, never null.
        DataTable dt = DAL.SelectTopPictureTopicList(base.CurrentUserInfo.TypeID);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new PictureTopicInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        // A bare throw keeps the original stack trace. Business exceptions that are already
        // meaningful to callers skip the logger and are not wrapped.
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        // The log entry holds the full exception text, including its stack, after the generic
        // error label. The caller only gets the message and code -1 in a new ProgramException.
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取置顶的外链主题集合
      /// </summary>
      /// <returns>外链主题集合</returns>
    public List<OuterTopicInfo> GetTopOuterTopicList()
    {
      try
      {
        List<OuterTopicInfo> list = new List<OuterTopicInfo>();
        // The outer-link query takes no user scope, so every user gets the same rows.
        DataTable dt = this.DAL.SelectTopOuterTopicList();
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new OuterTopicInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }

      /// <summary>
      /// 在讨论区首页获取置顶的类型为“重要”的主题集合
      /// </summary>
      /// <returns>置顶的类型为“重要”的主题集合</returns>
    public List<TopicSimpleInfo> GetBBSImportantList(Int32? maxRowCount, FilterBaseWithPager filter)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // maxRowCount and the pager filter go to the query untouched. Any limiting or paging of
        // the rows happens there, not in this loop.
        DataTable dt = DAL.SelectBBSImportantList(base.CurrentUserInfo.TypeID, maxRowCount, filter);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }

    }
      /// <summary>
      /// 在讨论区首页获取类型为“最新”的主题集合
      /// </summary>
      /// <returns>类型为“最新”的主题集合</returns>
    public List<TopicSimpleInfo> GetBBSNewsList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // The newest-topic query has no pager filter, so maxRowCount is the only size control
        // callers can pass. With null, the row count is whatever the query decides.
        DataTable dt = DAL.SelectBBSNewsList(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取类型为“热门”的主题集合
      /// </summary>
      /// <returns>类型为“热门”的主题集合</returns>
    public List<TopicSimpleInfo> GetBBSHotList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // It has the same shape as the newest list. Only the query differs, and that query decides
        // how "hot" rows are picked and ordered.
        DataTable dt = DAL.SelectBBSHotList(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取当前登录用户的发帖纪录集合
      /// </summary>
      /// <returns>当前登录用户的发帖纪录集合</returns>
    public List<TopicSimpleInfo> GetMyPublishTopicList(Int32? maxRowCount, FilterBaseWithPager filter)
    {
      try
      {
        // This differs from the other list builders only in using var. Each row of the user's own
        // topics becomes one TopicSimpleInfo, in query order.
        var source = DAL.SelectMyBBSList(base.CurrentUserInfo.TypeID, maxRowCount, filter);
        var result = new List<TopicSimpleInfo>();
        foreach (DataRow item in source.Rows)
        {
          result.Add(new TopicSimpleInfo(item));
        }
        return result;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取当前登录用户的关注记录集合
      /// </summary>
      /// <returns>当前登录用户的关注记录集合</returns>
    public List<TopicSimpleInfo> GetMyConcernTopicList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // The row count and scope come from the current user's TypeID and maxRowCount, as with the
        // other personal lists.
        DataTable dt = DAL.SelectBBSConcernList(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取当前登录用户对讨论区的回帖集合
      /// </summary>
      /// <returns>当前登录用户的回帖集合</returns>
    public List<TopicSimpleInfo> GetMyReplyTopicList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // Reply records are mapped to TopicSimpleInfo, so each row must carry the same columns
        // that the topic lists use.
        DataTable dt = DAL.SelectBBSReplyList(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区首页获取当前登录用户的收藏夹集合
      /// </summary>
      /// <returns>当前登录用户的收藏夹集合</returns>
    public List<TopicSimpleInfo> GetFavoriteTopicList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // The favorites query follows the same TypeID-plus-limit pattern. Rows are mapped without
        // any filtering here.
        DataTable dt = DAL.SelectFavoriteTopic(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 在讨论区页面获取当前登录用户订阅的主题集合
      /// </summary>
      /// <returns>当前登录用户订阅的主题集合</returns>
    public List<TopicSimpleInfo> GetSubscribeTopicList(Int32? maxRowCount)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // This call picks the SelectSubscribeTopic overload that takes a row limit.
        // GetSubscribeTopic below calls the overload that takes a column id string instead.
        DataTable dt = DAL.SelectSubscribeTopic(base.CurrentUserInfo.TypeID, maxRowCount);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 获取讨论区的积分排行
      /// </summary>
      /// <returns>讨论区的积分排行</returns>
    public List<EmployeeIntegralInfo>[] GetIntegralRank()
    {
      try
      {
        List<EmployeeIntegralInfo> list1 = new List<EmployeeIntegralInfo>();
        List<EmployeeIntegralInfo> list2 = new List<EmployeeIntegralInfo>();
        // The DataSet must hold at least two tables. If the second is missing, the index access
        // throws, and the error comes back to the caller as a ProgramException.
        DataSet ds = DAL.SelectIntegralRank();
        // Rows from the first table fill the first ranking list.
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
          list1.Add(new EmployeeIntegralInfo(dr));
        }

        // Rows from the second table fill the second ranking list, kept apart from the first.
        foreach (DataRow dr in ds.Tables[1].Rows)
        {
          list2.Add(new EmployeeIntegralInfo(dr));
        }

        // The array always has exactly two elements, and index 0 and index 1 mirror Tables[0] and
        // Tables[1]. Callers depend on this order.
        return new List<EmployeeIntegralInfo>[] { list1, list2 };
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 获取讨论区的版块名称集合
      /// </summary>
      /// <returns>讨论区的版块名称集合</returns>
    public List<ListItem> GetSubscribeColumn()
    {
      try
      {
        List<ListItem> list = new List<ListItem>();
        // Only the columns visible to the current user's TypeID are returned, as plain value/text
        // pairs for a dropdown or list.
        DataTable dt = DAL.SelectSubscribeColumn(base.CurrentUserInfo.TypeID);
        foreach (DataRow dr in dt.Rows)
        {
          // Value comes from the TypeID column and Text from Name. A DBNull value becomes an empty
          // string through ToString. A missing column throws and is wrapped like any other
          // unexpected error.
          list.Add(new ListItem() { Value = dr["TypeID"].ToString(), Text = dr["Name"].ToString() });
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
      /// <summary>
      /// 获取讨论区某个版块的主题
      /// </summary>
      /// <returns>讨论区某个版块的主题</returns>
    public List<TopicSimpleInfo> GetSubscribeTopic(string columnTypeID)
    {
      try
      {
        List<TopicSimpleInfo> list = new List<TopicSimpleInfo>();
        // columnTypeID is passed as given, with no null or empty check here. It is typically a
        // Value taken from GetSubscribeColumn, and it narrows the topics to that one column.
        DataTable dt = DAL.SelectSubscribeTopic(base.CurrentUserInfo.TypeID, columnTypeID);
        foreach (DataRow dr in dt.Rows)
        {
          list.Add(new TopicSimpleInfo(dr));
        }
        return list;
      }
      catch (CrmCustomException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        //写异常日志
        Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
        throw new ProgramException(ex.Message, null, -1);
      }
    }
    #endregion
  }                
}
