/*
 * Defines a discovery contract: Discover receives the already known connection entries, and two
 * events report each found entry or a general change.
 */
using QuaraTro.Connection.Data;
using System.ComponentModel;

namespace QuaraTro.Connection.Discovery
{
    public delegate void DiscoveredDataHandler(ConnectionData data);
    public delegate void DiscoveryDataChangedHandler();

    /// <summary>
    /// Generic Disovery Interface
    /// </summary>
    public interface IDiscovery
    {
        /// <summary>
        /// Gets the caller's bindable list of known entries; how it is used is left to each
        /// implementation.
        /// </summary>
        void Discover(BindingList<ConnectionData> existing);

        event DiscoveryDataChangedHandler DiscoveryDataChanged;
        event DiscoveredDataHandler DiscoveredData;
    }
}
