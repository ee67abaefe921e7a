using System;

namespace WcsShare.DTO
{
    /// <summary>
    /// Signature for all database entries.
    /// </summary>
    public interface IGenericDatabaseDto : ILoadStoreDictionary
    {
        /// <summary>
        /// Version timestamp of the stored entry, kept with the record.
        /// </summary>
        DateTime Version { get; set; }

        /// <summary>
        /// Name of the database table this record belongs to.
        /// </summary>
        string GetTableName();
    }
}
