using System.Collections.Generic;

namespace WcsShare.DTO
{
	/// <summary>
	/// Signature for entities which have a normalized primary key (regarding their direct databse table).
	/// </summary>
	public interface IUpdatableDatabaseDto : IGenericDatabaseDto
	{
		/// <summary>
		/// Primary key values of this entry as strings.
		/// </summary>
		List<string> GetPrimaryKey();

		/// <summary>
		/// Column names of the primary key, one for each value of GetPrimaryKey.
		/// </summary>
		List<string> GetPrimaryKeyHeader();
	}
}
