/*
 * Declares a P/Invoke binding to the Windows GetAdaptersInfo function, plus sequential structs
 * laid out like the adapter records it writes into a caller buffer. Each AdapterInfo links to the
 * next through NextAdapter, and each IpAddressEntry links through NextEntry, so a chain is walked
 * pointer by pointer until a zero pointer. In the shown bodies, ReadAdapterName and FormatByte
 * return null.
 */
using System;
using System.Runtime.InteropServices;

namespace NetworkInterop
{
  internal class AdapterInfoNative
  {
    private static Func<byte, string> byteFormatter;

    /// <summary>
    /// The first argument is the output buffer; the second passes its byte size in and receives the
    /// required size back.
    /// </summary>
    [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
    public static extern int GetAdaptersInfo(IntPtr p0, ref long p1);

    public static string ReadAdapterName()
    {
      return (string) null;
    }

    private static string FormatByte(byte value)
    {
      return (string) null;
    }

    public struct IpAddressString
    {
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      public string Value;
    }

    public struct AdapterInfo
    {
      public IntPtr NextAdapter;
      public int ComboIndex;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string AdapterName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
      public string Description;
      /// <summary>
      /// Number of meaningful bytes in Address; the rest of the 8-byte array is unused.
      /// </summary>
      public uint AddressLength;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
      public byte[] Address;
      public int Index;
      public uint AdapterType;
      public uint DhcpEnabled;
      public IntPtr CurrentIpAddress;
      public AdapterInfoNative.IpAddressEntry IpAddressList;
      public AdapterInfoNative.IpAddressEntry GatewayList;
      public AdapterInfoNative.IpAddressEntry DhcpServer;
      public bool HaveWins;
      public AdapterInfoNative.IpAddressEntry PrimaryWinsServer;
      public AdapterInfoNative.IpAddressEntry SecondaryWinsServer;
      public int LeaseObtained;
      public int LeaseExpires;
    }

    public struct IpAddressEntry
    {
      public IntPtr NextEntry;
      public AdapterInfoNative.IpAddressString IpAddress;
      public AdapterInfoNative.IpAddressString IpMask;
      public int Context;
    }
  }
}
