using System.Runtime.InteropServices;

namespace MimeTro
{
	/// <summary>
	/// GetVersionEx's answer; 148 bytes with its 128-character service pack text, the size that
	/// IsNT puts in dwOSVersionInfoSize. The field order must match the native layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
	internal struct OSVERSIONINFO 
	{
		public int dwOSVersionInfoSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public int dwPlatformId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
		public string szCSDVersion;
	}
}
