using System;
using System.Linq.Expressions;

namespace SQLite4Unity3d
{
	/// <summary>
	/// Flags controlling the creation of tables.
	/// </summary>
	[Flags]
	public enum CreateFlags
	{
		/// <summary>
		/// Use the default creation flags (ImplicitPK | ImplicitIndex).
		/// </summary> 
		None = 0x000,

		/// <summary>
		/// Create a primary key index for a property called 'Id'
		/// (case-insensitive).
		/// This avoids the need for the [PrimaryKey] attribute.
		/// </summary>
		ImplicitPK = 0x001,

		/// <summary>
		/// Create indices for properties called 'Id' or ending in 'Id' 
		/// (case-insensitive).
		/// This avoids the need for the [Indexed] attribute.
		/// </summary>
		ImplicitIndex = 0x002,

		/// <summary>
		/// Create a primary key for a property called 'Id' and
		/// create an indices for properties called 'Id' or ending in 'Id' 
		/// (case-insensitive).
		/// </summary>
		AllImplicit = 0x003,

		/// <summary>
		/// Force the primary key property to be auto incrementing.
		/// This avoids the need for the [AutoIncrement] attribute.
		/// The primary key property on the class should have type int or long.
		/// </summary>
		AutoIncPK = 0x004
	}

	/// <summary>
	/// Options for how to open the database
	/// </summary>
	[Flags]
	public enum SQLiteOpenFlags
	{
		/// <summary>
		/// These values follow SQLite's open flags. ReadOnly and ReadWrite are alternatives, and
		/// Create is used together with ReadWrite.
		/// </summary>
		ReadOnly = 0x00000001,
		ReadWrite = 0x00000002,
		Create = 0x00000004,
		/// <summary>
		/// NoMutex and FullMutex exclude each other, as do SharedCache and PrivateCache.
		/// </summary>
		NoMutex = 0x00008000,
		FullMutex = 0x00010000,
		SharedCache = 0x00020000,
		PrivateCache = 0x00040000,
		ProtectionComplete = 0x00100000,
		ProtectionCompleteUnlessOpen = 0x00200000,
		/// <summary>
		/// The protection values form one field, not separate bits: 0x00300000 equals
		/// ProtectionComplete | ProtectionCompleteUnlessOpen.
		/// </summary>
		ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
		ProtectionNone = 0x00400000
	}
}
