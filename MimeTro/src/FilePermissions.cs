/*
 * Windows file access rights as combinable bit flags: single rights, aliases that share a bit, and
 * named composites built by OR-ing them. Because aliases share values, Enum.ToString and HasFlag
 * cannot tell, say, FILE_READ_DATA from FILE_LIST_DIRECTORY.
 */
using System;

namespace MimeTro
{
	///<summary>
	///Flagged enum of the Windows file system permissions.
	///</summary>
	[Flags]
	public enum FilePermissions
	{
		/// <summary>
		/// With every bit set, this value makes HasFlag report true for any flag, so compare it
		/// with == rather than testing bits.
		/// </summary>
		ErrorOccured							= -1,
		MAXIMUM_ALLOWED							= 0x02000000,
		DELETE									= 0x00010000,
		READ_CONTROL							= 0x00020000,
		WRITE_DAC								= 0x00040000,
		WRITE_OWNER								= 0x00080000,
		SYNCHRONIZE								= 0x00100000,

		STANDARD_RIGHTS_READ					= (READ_CONTROL),
		STANDARD_RIGHTS_WRITE					= (READ_CONTROL),
		STANDARD_RIGHTS_EXECUTE					= (READ_CONTROL),
		STANDARD_RIGHTS_REQUIRED				= (DELETE | READ_CONTROL | WRITE_DAC | WRITE_OWNER),

		/// <summary>
		/// Directory and file meanings reuse the same low bits, so each pair here is one value
		/// under two names.
		/// </summary>
		FILE_READ_DATA							= (0x0001),
		FILE_LIST_DIRECTORY						= (0x0001),
		FILE_ADD_FILE							= (0x0002),
		FILE_WRITE_DATA							= (0x0002),
		FILE_CREATE_PIPE_INSTANCE				= (0x0004),
		FILE_ADD_SUBDIRECTORY					= (0x0004),
		FILE_APPEND_DATA						= (0x0004),

		FILE_READ_EA							= (0x0008),

		FILE_READ_PROPERTIES					= (0x0008),
		FILE_WRITE_EA							= (0x0010),
		FILE_WRITE_PROPERTIES					= (0x0010),
		FILE_EXECUTE							= (0x0020),
		FILE_TRAVERSE							= (0x0020),
		FILE_DELETE_CHILD						= (0x0040),
		FILE_READ_ATTRIBUTES					= (0x0080),
		FILE_WRITE_ATTRIBUTES					= (0x0100),

		/// <summary>
		/// OR-ing 0x20000, 0x1, 0x80, 0x8 and 0x100000 gives 0x120089.
		/// </summary>
		FILE_GENERIC_READ						= (STANDARD_RIGHTS_READ     |
												FILE_READ_DATA            |
												FILE_READ_ATTRIBUTES      |
												FILE_READ_EA              |
												SYNCHRONIZE),

		FILE_GENERIC_WRITE						= (STANDARD_RIGHTS_WRITE    |
												FILE_WRITE_DATA           |
												FILE_WRITE_ATTRIBUTES     |
												FILE_WRITE_EA             |
												FILE_APPEND_DATA          |
												SYNCHRONIZE),

		FILE_GENERIC_EXECUTE					= (STANDARD_RIGHTS_EXECUTE  |
												FILE_READ_ATTRIBUTES      |
												FILE_EXECUTE              |
												SYNCHRONIZE),

		/// <summary>
		/// DELETE through WRITE_OWNER make 0xF0000; adding SYNCHRONIZE and all nine low bits gives
		/// 0x1F01FF.
		/// </summary>
		FILE_ALL_ACCESS							= (STANDARD_RIGHTS_REQUIRED |
												SYNCHRONIZE               |
												0x1FF),

		/// <summary>
		/// 0x80000000 overflows int, so the unchecked cast stores it as int.MinValue.
		/// </summary>
		GENERIC_READ							= unchecked((int)0x80000000),
		GENERIC_WRITE							= 0x40000000,
		GENERIC_EXECUTE							= 0x20000000,
		GENERIC_ALL								= 0x10000000
	}
}
