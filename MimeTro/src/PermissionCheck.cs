using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;

namespace MimeTro
{
	/// <summary>
	/// Wrapper around windows calls to check permissions.
	/// </summary>
	public class PermissionCheck
	{
		#region Security descriptor types.
		private const int OWNER_SECURITY_INFORMATION = (0x00000001);
		private const int GROUP_SECURITY_INFORMATION = (0x00000002);
		private const int DACL_SECURITY_INFORMATION	= (0x00000004);
		private const int VER_PLATFORM_WIN32_NT = 2;
		private const int FS_PERSISTENT_ACLS = 0x00000008;
		private const uint READ_CONTROL = 0x00020000;
		private const uint STANDARD_RIGHTS_REQUIRED	= (0x000F0000);
		private const uint STANDARD_RIGHTS_READ = (READ_CONTROL);
		private const uint STANDARD_RIGHTS_WRITE = (READ_CONTROL);
		private const uint STANDARD_RIGHTS_EXECUTE = (READ_CONTROL);
		private const uint PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | 0x000C);
		private const uint PRINTER_READ = (STANDARD_RIGHTS_READ | 0x0008);
		private const uint PRINTER_WRITE = (STANDARD_RIGHTS_WRITE | 0x0008);
		private const uint PRINTER_EXECUTE = (STANDARD_RIGHTS_EXECUTE | 0x0008);
		#endregion

		#region Windows interop.
		[DllImport("advapi32.dll", EntryPoint="GetFileSecurity", SetLastError=true)]
		private static extern int GetFileSecurity(string lpFileName, int RequestedInformation,byte[] pSecurityDescriptor,int nLength,out int lpnLengthNeeded);			

		[DllImport("advapi32.dll", EntryPoint="AccessCheck", SetLastError=true)]
		private static extern int AccessCheck(byte[] pSecurityDescriptor,int ClientToken,int DesiredAccess,ref GENERIC_MAPPING GenericMappin, out PRIVILEGE_SET PrivilegeSet,ref int PrivilegeSetLength, out int GrantedAccess, out int Status);			

		[DllImport("advapi32.dll", EntryPoint="ImpersonateSelf") ]
		private static extern int ImpersonateSelf(short ImpersonationLevel);

		[DllImport("advapi32.dll", EntryPoint="RevertToSelf") ]
		private static extern int RevertToSelf();

		[DllImport("advapi32.dll", EntryPoint="MapGenericMask")]
		private static extern void MapGenericMask(ref int AccessMask,ref GENERIC_MAPPING GenericMapping);		

		[DllImport("advapi32.dll", EntryPoint="DuplicateToken", SetLastError=true)]
		private static extern int DuplicateToken(int ExistingTokenHandle, int ImpersonationLevel, ref int DuplicateTokenHandle);

		[DllImport("advapi32.dll", EntryPoint="OpenThreadToken")]
		private static extern int OpenThreadToken(int ThreadHandle,int DesiredAccess, int OpenAsSelf,ref int TokenHandle);	

		[DllImport("kernel32.dll", EntryPoint="GetCurrentThread")]
		private static extern int GetCurrentThread();	

		[DllImport("kernel32.dll", EntryPoint="CloseHandle")]
		private static extern int CloseHandle(int hObject);

		[DllImport("kernel32.dll", EntryPoint="GetVersionEx")]
		private static extern int GetVersionEx(ref OSVERSIONINFO lpVersionInformation);

		[DllImport("kernel32.dll", EntryPoint="GetVolumeInformation")]
		private static extern int GetVolumeInformation(string lpRootPathName, string lpVolumeNameBuffer, int nVolumeNameSize, out int lpVolumeSerialNumber, out int lpMaximumComponentLength, out int lpFileSystemFlags, string lpFileSystemNameBuffer, int nFileSystemNameSize); 

		[DllImport("winspool.drv", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall, EntryPoint="OpenPrinterA", SetLastError=true)] 
		private static extern bool OpenPrinter(string pPrinterName, ref int phPrinter, int pDefault);

		[DllImport("winspool.drv", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall, EntryPoint="ClosePrinter", SetLastError=true)] 
		private static extern bool ClosePrinter(int hPrinter);

		[DllImport("winspool.drv", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.StdCall, EntryPoint="GetPrinterA", SetLastError=true)]
		private static extern bool GetPrinter(
			int hPrinter, 
			uint level,
			byte[] printerInfo,
			uint bufferSize, 
			ref uint bytesNeeded);
		#endregion

		/// <summary>
		/// Check the access any file other than a printer.
		/// </summary>
		/// <param name="filename">Filename of the file to check.</param>
		/// <param name="desiredAccess">The access to check for.</param>
		/// <returns>An object containing the permission informaiton.</returns>
		public static FilePermissions CheckFileAccess(string filename, FilePermissions desiredAccess)
		{
			return CheckFileAccess(WindowsIdentity.GetCurrent(), filename, desiredAccess);			
		}
		
		/// <summary>
		/// Check the access any file other than a printer.
		/// </summary>
		/// <param name="identity">The identity for which this resource is bring accessed.</param>
		/// <param name="filename">Filename of the file to check.</param>
		/// <param name="desiredAccess">The access to check for.</param>
		/// <returns>An object containing the permission informaiton.</returns>
		public static FilePermissions CheckFileAccess(WindowsIdentity identity, string filename, FilePermissions desiredAccess)
		{
			// Check for NT platform
			if (!IsNT()) 
			{
				throw new ApplicationException("Permission check can only be done on Windows NT 4.0 or greater.");
			}
					
			// check fs supports persistent ACLs
			string volume=null;
			int sep=-1;
			if (filename.Substring(0, 2)=="\\\\")
			{
				sep=filename.IndexOf("\\", 3);
				// A share's root is \\server\share\, up to the backslash after the share name.
				if (sep!=-1) sep=filename.IndexOf("\\", sep+1);
				if (sep==-1) 
				{
					volume=filename+"\\";
				}
				else
				{
					volume=filename.Substring(0, sep+1);
				}
			}
			else if (filename.Substring(1, 2)==":\\")
				{
					volume=filename.Substring(0, 3);
				}
			int vflags=0;
			int maxlen=0;
			int volserno=0;
			GetVolumeInformation(volume, null, 0, out volserno, out maxlen, out vflags, null, 0);		
			if ((vflags & FS_PERSISTENT_ACLS)==0) 
			{
				return FilePermissions.ErrorOccured;
			}
			
			// determine size of Security Descriptor
			int lengthNeeded;
			if (GetFileSecurity(filename, (DACL_SECURITY_INFORMATION | OWNER_SECURITY_INFORMATION | GROUP_SECURITY_INFORMATION), null, 0, out lengthNeeded)==0) 
				if (Marshal.GetLastWin32Error()!=122)
				{
					return FilePermissions.ErrorOccured;
				}
			if (lengthNeeded==0)
			{
				return FilePermissions.ErrorOccured;
			}

			// Get SD.
			byte[] sdbytes=new byte[lengthNeeded];
			if (GetFileSecurity(filename, (DACL_SECURITY_INFORMATION | OWNER_SECURITY_INFORMATION | GROUP_SECURITY_INFORMATION), sdbytes, lengthNeeded, out lengthNeeded)==0) 
			{
				return FilePermissions.ErrorOccured;
			}
			GENERIC_MAPPING map;
			map.GenericRead=(int)FilePermissions.FILE_GENERIC_READ;
			map.GenericWrite=(int)FilePermissions.FILE_GENERIC_WRITE;
			map.GenericExecute=(int)FilePermissions.FILE_GENERIC_EXECUTE;
			map.GenericAll=(int)FilePermissions.FILE_ALL_ACCESS;
			PRIVILEGE_SET priv;
			int privlen=32;
			int granted;
			int status;
			// AccessCheck takes an impersonation token, not the identity's primary one, and
			// specific rights, so the token is duplicated (SecurityImpersonation) and the generic
			// rights are mapped first.
			int token=0;
			if (DuplicateToken(identity.Token.ToInt32(), 2, ref token)==0)
			{
				return FilePermissions.ErrorOccured;
			}
			int desired=(int)desiredAccess;
			MapGenericMask(ref desired, ref map);
			int checkedAccess=AccessCheck(sdbytes, token, desired, ref map, out priv, ref privlen, out granted, out status);
			CloseHandle(token);
			if (checkedAccess==0)
			{
				return FilePermissions.ErrorOccured;
			}
			return (FilePermissions)granted;				
		}

		/// <summary>
		/// Check printer access for a given user.
		/// </summary>
		/// <param name="identity">The identity of the user for whom to chcek the access for the specific printer.</param>
		/// <param name="printer">The fully qualified name of the printer to check the permission for.</param>
		/// <param name="desiredAccess">The desired permission.</param>
		/// <returns>An object containing the permission informaiton.</returns>
		public static PrinterPermissions CheckPrinterAccess(WindowsIdentity identity, string printer, PrinterPermissions desiredAccess) 
		{
			// Check for NT platform
			if (!IsNT()) 
			{
				throw new System.ApplicationException("Permission check can only be done on Windows NT 4.0 or greater.");
			}
	
			// open printer.
			int printerhandle=0;
			OpenPrinter(printer, ref printerhandle, 0);

			// populate PRINTER_INFO_3 structure to get the security descriptor.
			int granted=0;
			try
			{ 
				uint dwNeeded=0;
				// The first GetPrinter() tells you how big the buffer should be in
				// order to hold all of PRINTER_INFO_3. Note that this should fail
				// with an error code of 122.
				if (!GetPrinter(printerhandle, 3, null, 0, ref dwNeeded)) 
				{ 
					if (Marshal.GetLastWin32Error() != 122)
					{ // ERROR_INSUFFICIENT_BUFFER
						throw new Win32Exception(Marshal.GetLastWin32Error());
					}
				} 

				// Allocate enough space for PRINTER_INFO_3.
				byte[] pBytes = new byte[dwNeeded];

				// The second GetPrinter() fills in all the current settings, so all 
				// you need to do is modify what you're interested in.
				if (!GetPrinter(printerhandle, 3, pBytes, Convert.ToUInt32(pBytes.Length), ref dwNeeded)) 
				{ 
					throw new Win32Exception(Marshal.GetLastWin32Error());
				} 


				GENERIC_MAPPING map;
				map.GenericRead=(int)PRINTER_READ;
				map.GenericWrite=(int)PRINTER_WRITE;
				map.GenericExecute=(int)PRINTER_EXECUTE;
				map.GenericAll=(int)PRINTER_ALL_ACCESS;
				PRIVILEGE_SET priv;
				int privlen=32;
				int status;

				// There are 4 empty bytes at the end of Printer_Info_3 structure. There is no item in the printer info that is in these 4 empty 
				// bytes. Copy it out to cut it out of the picture when calling AccessCheck as its pointer might cause an exception.
				byte[] descriptor = new byte[pBytes.Length-4];
				Array.Copy(pBytes, 4 ,descriptor, 0, descriptor.Length);
				WindowsImpersonationContext impersonationContext = identity.Impersonate();
				try
				{
					AccessCheck(descriptor, identity.Token.ToInt32(), (int)desiredAccess, ref map, out priv, ref privlen, out granted, out status);
				}
				catch(Exception)
				{
					// Whatever happened that is not good, assume we have no permission.
				}
				finally
				{
					impersonationContext.Undo();
				}
			} 
			finally 
			{ 
				ClosePrinter(printerhandle); 
			} 
			return (PrinterPermissions)granted;				
		}

		/// <summary>
		/// Check whether the operating system is NT based.
		/// </summary>
		/// <returns>True of the OS is NT or greater.</returns>
		private static bool IsNT()
		{
			OSVERSIONINFO os;
			os.dwOSVersionInfoSize=148;
			os.dwBuildNumber=0;
			os.dwMajorVersion=0;
			os.dwMinorVersion=0;
			os.dwPlatformId=0;
			os.szCSDVersion="";
			GetVersionEx(ref os);
			return (os.dwPlatformId == VER_PLATFORM_WIN32_NT);
		}
	}
}
