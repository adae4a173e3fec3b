using System;

namespace MimeTro
{

	///<summary>
	///Flagged enum of the Windows printer permissions.
	///</summary>
	[Flags]
	public enum PrinterPermissions
	{
		PRINTER_ACCESS_ADMINISTER				= 0x00000004,
		PRINTER_ACCESS_USE						= 0x00000008
	}

	/// <summary>
	/// Yes is 0 and No is 1, so a default value reads as Yes.
	/// </summary>
	public enum UserMappingsConfig
	{
		Yes,
		No
	}
}
