/*
 * Four int access masks in fixed field order, one per generic right.
 */
using System.Runtime.InteropServices;

namespace MimeTro
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct GENERIC_MAPPING 
	{
		public int GenericRead;
		public int GenericWrite;
		public int GenericExecute;
		public int GenericAll;
	}
}
