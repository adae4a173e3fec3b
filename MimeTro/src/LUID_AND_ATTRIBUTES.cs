/*
 * Pairs an identifier with an int flags field in fixed order.
 */
using System.Runtime.InteropServices;

namespace MimeTro
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct LUID_AND_ATTRIBUTES 
	{
		// LUID = Locally Unique Identifier
		public LUID pLuid;
		public int Attributes;
	}
}
