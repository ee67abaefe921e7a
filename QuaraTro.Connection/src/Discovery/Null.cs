namespace QuaraTro.Connection.Discovery
{
    using System.ComponentModel;
	using System.Linq;
	using QuaraTro.Connection.Data;

    /// <summary>
    /// Sets any 'null' connections present in the device list.
    /// </summary>
	public class Null : IDiscovery
	{
		/// <summary>
        /// Checks for at least one 'null' connection, and adds it to the device list if not present.
        /// </summary>
        /// <param name="existing">Already known ConnectionData is used to check for the presence of a 'null' connection.</param>
        public void Discover(BindingList<ConnectionData> existing)
        {
            // At most one Null entry is kept in the list. Once it has been added, later passes
            // change nothing, and Present is never touched here.
            if (existing.Count(db => db is QuaraTro.Connection.Data.Null) > 0)
            {
                // There is already one of these in the list. We only ever want one added
                return;
            }

			// The Null entry is announced before it is added to the list, which is the same order
			// the other discovery types use.
			var data = new QuaraTro.Connection.Data.Null();
			DiscoveredData(data);
            existing.Add(data);
		}

        /// <summary>
        /// Occurs when anything significant happens on the network, requiring a UI update.
        /// </summary>
        public event DiscoveryDataChangedHandler DiscoveryDataChanged = delegate { };

        /// <summary>
        /// Occurs when a new device is found and the device name has been successfully acquired.
        /// </summary>
        public event DiscoveredDataHandler DiscoveredData = delegate { };
    }
}
