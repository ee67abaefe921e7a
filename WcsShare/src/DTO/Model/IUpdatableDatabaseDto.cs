/*
 * Adds two string-list accessors for primary key data to the generic database DTO contract.
 */
using System.Collections.Generic;

namespace WcsShare.DTO.Model
{
    public interface IUpdatableDatabaseDto : IGenericDatabaseDto
    {
        List<string> GetPrimaryKey();
        List<string> GetPrimaryKeyHeader();
    }
}
