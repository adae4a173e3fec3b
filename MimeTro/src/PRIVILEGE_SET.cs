/*
 * Fixed layout: a count, control flags, then two inline privilege entries.
 */
using System.Runtime.InteropServices;

namespace MimeTro
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct PRIVILEGE_SET 
	{
		public int PrivilegeCount;
		public int Control;
		public LUID_AND_ATTRIBUTES Privilege1;
		public LUID_AND_ATTRIBUTES Privilege2;
	}
}
