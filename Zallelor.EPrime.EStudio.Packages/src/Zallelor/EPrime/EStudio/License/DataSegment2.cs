/*
 * Holds ten internal static byte arrays, DATA_SEGMENT2_DATA0 to DATA_SEGMENT2_DATA9, each created
 * with 8192 bytes that the runtime sets to zero. Being static, each array exists once per process
 * and is shared by all code in the assembly that uses this class. The initializers run before any
 * of these fields is first read.
 */
using System.Runtime.InteropServices;

namespace Zallelor.EPrime.EStudio.License
{
	/// <summary>
	/// Data related class exported from protected module.
	/// </summary>
	internal class DataSegment2
	{
		/// <summary>
		/// MarshalAs describes a fixed array of 8192 one-byte unsigned elements, the same length as
		/// the initializer's array. The field is not readonly, so assembly code can replace the
		/// array, and one of another length would no longer match SizeConst.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA0 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA1 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA2 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA3 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA4 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA5 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA6 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA7 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA8 = new byte[8192];

		[MarshalAs(UnmanagedType.ByValArray, ArraySubType=UnmanagedType.U1, SizeConst=8192)]
		internal static byte[] DATA_SEGMENT2_DATA9 = new byte[8192];
	}
}
