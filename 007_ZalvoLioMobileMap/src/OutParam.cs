/*
 * Serializable name and value of one output parameter. These are collected into
 * FetchResult.OutParams after commands run in FetchScalar and Save.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Map
{
  [DataContract]
  public class OutParam
  {
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public Object value { get; set; }
  }
}
