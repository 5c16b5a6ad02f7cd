using System;
using System.Management;


namespace ZalvoLio.IISComponent
{
    #region Standard WMI V1.0 Class Structs
    #region Component helper structs
    /// <summary>
    /// The AccessFlagsType enumeration indicates the resource access
    /// permission for Web sites and their virtual directories.
    /// The only legitimate values for these enumerations are the ones
    /// defined in the enumeration.  You cannot combine values
    /// from two different enumerations because they are measuring
    /// different properties, even though the value of the flag might
    /// be comparable.
    /// </summary>
    [Flags]
    public enum AccessFlagsType : int
    {
        /// <summary>
        /// Values follow the metabase AccessFlags bits and may be combined within this enum only.
        /// </summary>
        AccessRead   = 0x00000001,      // enable/disable read access
        AccessWrite  = 0x00000002,      // enable/disable write access
        AccessSource = 0x00000010,      // enable/disable access source files
    }

    /// <summary>
    /// The AuthFlagsType enumeration indicates the authentication methods
    /// permitted for Web sites and their virtual directories.
    /// The only legitimate values for these enumerations are the ones
    /// defined in the enumeration.  You cannot combine values
    /// from two different enumerations because they are measuring
    /// different properties, even though the value of the flag might
    /// be comparable.
    /// </summary>
    [Flags]
    public enum AuthFlagsType
    {
        /// <summary>
        /// Bits are combined with | to allow several authentication methods at once.
        /// </summary>
        Anonymous 	= 0x00000001,	// enable/disable anonymous authentication
        Basic 		= 0x00000002,	// enable/disable basic clear text authentication
        NTLM 		= 0x00000004,	// enable/disable win nt challenge/response authentication
        MD5		    = 0x00000010,	// enable/disable md5
        Passport 	= 0x00000040,	// enable/disable Passport authentication
    }

    /// <summary>
    /// The DirBrowseFlagsType enumeration indicates the content formats permitted
    /// for directory listings for Web sites and their virtual directories.
    /// The only legitimate values for these enumerations are the ones
    /// defined in the enumeration.  You cannot combine values
    /// from two different enumerations because they are measuring
    /// different properties, even though the value of the flag might
    /// be comparable.
    /// </summary>
    [Flags]
    public enum DirBrowseFlagsType : uint
    {
        /// <summary>
        /// Bit 0x00000001 is not defined, so the listing flags start at 0x00000002.
        /// </summary>
        ShowDate		= 0x00000002,	// show date field in dir listings
        ShowTime		= 0x00000004,	// show time field in dir listings
        ShowSize		= 0x00000008,	// show size field in dir listings
        ShowExtension	= 0x00000010,	// show extension field in dir listings
        ShowLongDate	= 0x00000020,	// show the extend long date field in dir listings
        /// <summary>
        /// The two top bits are switches rather than listing fields; 0x80000000 exceeds int, which
        /// is why this enum is uint.
        /// </summary>
        EnableDefaultDoc = 0x40000000,  // enable/disable default documents on the site or directory
        EnableDirBrowsing = 0x80000000, // enable/disable directory browsing on the site or directory
    }

    #endregion

    #endregion
}
