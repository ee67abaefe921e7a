namespace WcsShare.DTO.Model
{
    /// <summary>
    /// A result of a command that the service answers with one of several DTO types.
    /// </summary>
    public interface IDynamicCommandResultDto { }

    /// <summary>
    /// A decoded status of a central device or a component.
    /// </summary>
    public interface IDynamicStatusDto { }

    /// <summary>
    /// A decoded status that a notification reports.
    /// </summary>
    public interface INotificationStatus { }

    /// <summary>
    /// The details view of either the central device or a component.
    /// </summary>
    public interface IDynamicViewComponentDetailsDto { }

    /// <summary>
    /// A record whose table name follows a naming convention.
    /// </summary>
    public interface INameConvention { }

    /// <summary>
    /// A record kept in one table per central device: type name plus serial number.
    /// </summary>
    public interface IDeviceTableName : INameConvention { }

    /// <summary>
    /// A record kept in one system-wide table named after its type.
    /// </summary>
    public interface ISystemTableName : INameConvention { }
}
