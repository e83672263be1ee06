/*
 * Declares ten shared static byte buffers of 8192 bytes each, which start zero-filled when the
 * type is initialized. Their MarshalAs attributes describe each one as a fixed-length array of
 * unsigned bytes. Because the fields are internal and static, all code in the assembly reads and
 * writes the same arrays, and nothing in this class fills them.
 */
using System.Runtime.InteropServices;

namespace Zallelor.EPrime.EStudio.License
{
	/// <summary>
	/// Data related class exported from protected module.
	/// </summary>
	internal class DataSegment1
	{
		/// <summary>
		/// The constructor does nothing, and instances carry no state of their own because every
		/// field is static.
		/// </summary>
		public DataSegment1() {}

		// Wrapped Global variable
		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA0 = new byte[8192];

		/// <summary>
		/// Each buffer repeats this layout, with SizeConst equal to the allocated length so the
		/// declared and actual sizes agree.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA1 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA2 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA3 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA4 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA5 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA6 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA7 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA8 = new byte[8192];

		/// <summary>
		/// This is the last of the ten buffers, which together take 10 × 8192 = 81920 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT1_DATA9 = new byte[8192];
	}
}
