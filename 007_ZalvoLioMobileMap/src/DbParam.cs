/*
 * Serializable description of one command parameter: its data type, direction, name, size and
 * value. The login query, for example, passes a list of these inside a CmdWrapper.
 */
using System;
using ZalvoLio.Mobile.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Mobile.Model.Domain;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Map
{
  [DataContract]
  public class DbParam
  {
    [DataMember]
    public DataType Type { get; set; }
    [DataMember]
    public ParamDirection Direction { get; set; }
    [DataMember]
    public String Name { get; set; }
    [DataMember]
    public Int32 Size { get; set; }
    [DataMember]
    public Object Value { get; set; }
  }
}
