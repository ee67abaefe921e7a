/*
 * Declares a database DTO that also carries an unsigned logical identifier.
 */
namespace WcsShare.DTO.Model
{
    public interface IComponentDto : IGenericDatabaseDto
    {
        uint LogicalId { get; set; }
    }
}
