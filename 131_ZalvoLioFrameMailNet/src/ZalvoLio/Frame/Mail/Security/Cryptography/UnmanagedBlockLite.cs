/*
 * Holds unmanaged memory, either allocated with AllocHGlobal or an adopted pointer, and offers
 * byte-range copies plus 32-bit and pointer reads and writes at byte offsets; Dispose or the
 * finalizer frees it with FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalvoLio.Frame.Mail.Security.Cryptography
{
	internal class UnmanagedBlockLite : IDisposable
	{
		private IntPtr _ptr;

		public UnmanagedBlockLite( int length )
		{
			_ptr = Marshal.AllocHGlobal( length );
		}

		/// <summary>
		/// Disposal frees the adopted pointer with FreeHGlobal, so it should come from
		/// AllocHGlobal.
		/// </summary>
		public UnmanagedBlockLite( IntPtr ptr )
		{
			_ptr = ptr;
		}

		internal void CopyFrom( byte[] source, int sourceOffset, int length, int blockOffset )
		{
			// The byte offset is added to the base through a 64-bit sum; callers keep offset plus
			// length inside the block.
			IntPtr ptr = new IntPtr( _ptr.ToInt64( ) + blockOffset );
			Marshal.Copy( source, sourceOffset, ptr, length );
		}

		internal void CopyTo( int blockOffset, int length, byte[] dest, int destOffset )
		{
			IntPtr ptr = new IntPtr( _ptr.ToInt64( ) + blockOffset );
			Marshal.Copy( ptr, dest, destOffset, length );
		}

		#region IDisposable Members

		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if ( _ptr != IntPtr.Zero )
			{
				Marshal.FreeHGlobal( _ptr );
				// Zeroing the pointer makes any later Dispose call do nothing.
				_ptr = IntPtr.Zero;
			}
		}

		~UnmanagedBlockLite( )
		{
			Dispose( false );
		}
		#endregion

		#region Public API

		public int ReadInt32( int ofs )
		{
			return Marshal.ReadInt32( _ptr , ofs );
		}

		/// <summary>
		/// The pointer stays valid only until Dispose.
		/// </summary>
		public IntPtr ToIntPtr( )
		{
			return _ptr;
		}

		public void WriteInt32( int ofs , int val )
		{
			Marshal.WriteInt32( _ptr , ofs , val );
		}

		public void WriteIntPtr( int ofs , IntPtr val )
		{
			Marshal.WriteIntPtr( _ptr , ofs , val );
		}

		#endregion
	}
}
