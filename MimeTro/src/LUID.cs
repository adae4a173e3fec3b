/*
 * Splits a 64-bit identifier into two int halves, low part first.
 */
using System.Runtime.InteropServices;

namespace MimeTro
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct LUID 
	{
		public int LowPart;
		public int HighPart;
	}
}
