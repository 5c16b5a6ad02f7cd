// Stand-in for the Aladdin/SafeNet HASP dongle API (Aladdin.HASP), which no registry serves and
// which talks to a USB dongle through the HASP run-time. Written from the project's callers: only
// the members they call. There is no dongle and no HASP run-time on this machine, so the stand-in
// always finds no key: every login and every query answers HaspNotFound, and nothing is read,
// written, encrypted or decrypted.
using System;

namespace Aladdin.HASP
{
    /// <summary>Status codes of the HASP API (the values are the run-time's).</summary>
    public enum HaspStatus
    {
        StatusOk = 0,
        InvalidAddress = 1,
        InvalidFeature = 2,
        NotEnoughMemory = 3,
        TooManyOpenFeatures = 4,
        AccessDenied = 5,
        IncompatibleFeature = 6,
        HaspNotFound = 7,
        TooShort = 8,
        InvalidHandle = 9,
        InvalidFile = 10,
        FeatureNotFound = 31,
        NoDriver = 32
    }

    /// <summary>Memory files of the dongle.</summary>
    public enum HaspFileId
    {
        Main = 0xfff0,
        License = 0xfff2,
        ReadOnly = 0xfff3,
        ReadWrite = 0xfff4
    }

    /// <summary>A feature (licence slot) of the dongle.</summary>
    public struct HaspFeature
    {
        private readonly int featureId;

        public HaspFeature(int featureId)
        {
            this.featureId = featureId;
        }

        public int FeatureId
        {
            get { return featureId; }
        }

        /// <summary>The default feature (id 0).</summary>
        public static HaspFeature Default
        {
            get { return new HaspFeature(0); }
        }
    }

    /// <summary>A session with the dongle for one feature.</summary>
    public class Hasp
    {
        private readonly HaspFeature feature;

        public Hasp(HaspFeature feature)
        {
            this.feature = feature;
        }

        /// <summary>Logs in to the dongle: there is none, so it answers HaspNotFound.</summary>
        public HaspStatus Login(string vendorCode, string scope)
        {
            return HaspStatus.HaspNotFound;
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspStatus Encrypt(byte[] data)
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspStatus Decrypt(byte[] data)
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile(fileId);
        }

        /// <summary>Queries the dongles in scope: none is found, and info is left as it is.</summary>
        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info)
        {
            return HaspStatus.HaspNotFound;
        }
    }

    /// <summary>A memory file of the dongle; without a session nothing can be read or written.</summary>
    public class HaspFile
    {
        public HaspFile(HaspFileId fileId)
        {
            FileId = fileId;
        }

        public HaspFileId FileId { get; private set; }

        public int FilePos { get; set; }

        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspStatus FileSize(ref int size)
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspStatus Read(byte[] data, int offset, int count)
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspStatus Write(byte[] data, int offset, int count)
        {
            return HaspStatus.InvalidHandle;
        }
    }
}
