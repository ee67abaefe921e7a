/*
 * Extends the dictionary load/store contract with a table name and a DateTime version.
 */
using System;

namespace WcsShare.DTO.Model
{
    public interface IGenericDatabaseDto : ILoadStoreDictionary
    {
        string GetTableName();
        DateTime Version { get; set; }
    }
}
