namespace QuaraTro.Connection.Discovery
{
    using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading;
    using FTD2XX_NET;
	using QuaraTro.Connection.Data;

	/// <summary>
    /// Searches for FTDI devices connected via USB cable.
    /// </summary>
	public sealed class FTDI : IDiscovery
	{
        private FTD2XX_NET.FTDI _ftdi;

		/// <summary>
        /// Initializes a new instance of the FTDI class.
        /// </summary>
		public FTDI()
        {
            _ftdi = new FTD2XX_NET.FTDI();
        }

        /// <summary>
        /// Occurs when anything significant happens on the network, requiring a UI update.
        /// </summary>
        public event DiscoveryDataChangedHandler DiscoveryDataChanged = delegate { };

        /// <summary>
        /// Occurs when a new device is found and the device name has been successfully acquired.
        /// </summary>
        public event DiscoveredDataHandler DiscoveredData = delegate { };

        /// <summary>
        /// Runs through the connected FTDI devices to find any available devices
        /// </summary>
        /// <param name="existing">Already known ConnectionData is used to set the 'present' flag of each discovery type.</param>
        public void Discover(BindingList<ConnectionData> existing)
        {
            // Collects every FTDI device seen on this pass, so that the finally block can clear
            // Present on known devices that were not seen, even after an early return.
            var discoverData = new List<QuaraTro.Connection.Data.FTDI>();

            try
            {
                // Determine the number of FTDI devices connected
			    uint numDevs = 0;

                uint tries = 0;
                FTD2XX_NET.FTDI.FT_STATUS status;
                // Polls up to five times, 500 ms apart, because the driver can report zero devices
                // for a moment. A failed status, or still zero after the fifth poll, ends the pass
                // with an empty list, so every known FTDI device is then marked absent.
                while (numDevs == 0)
                {
                    numDevs = 0;
                    status = _ftdi.GetNumberOfDevices(ref numDevs);
                    if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                    {
                        return;
                    }

                    if (numDevs > 0)
                    {
                        break;
                    }

                    if (tries++ > 3)
                    {
                        return;
                    }

                    Thread.Sleep(500);
                }

			    // The array is sized from the count returned by the last poll, which is always
			    // greater than zero at this point.
			    FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] devInfo = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numDevs];

                // Populate our device list
			    status = _ftdi.GetDeviceList(devInfo);
			    if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) 
                {
				    return;
			    }

                // There may be more FTDI devices connected, not related to the supported products.
                devInfo = devInfo.Where(d => (byte)d.Type == (byte)FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_232R).ToArray(); 

			    foreach (FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE info in devInfo)
                {
                    QuaraTro.Connection.Data.FTDI data = new QuaraTro.Connection.Data.FTDI()
                    {
                        SerialNumber = info.SerialNumber, 
                        DeviceName = info.Description,
                        Present = true,
                    };

				    discoverData.Add(data);
                    // Contains relies on the Equals of the FTDI data type to decide whether a
                    // device is already known. A device is announced and added only once, but it
                    // still counts as present on every pass.
                    if (!existing.OfType<QuaraTro.Connection.Data.FTDI>().Contains(data))
                    {
                        // So we have a new device we haven't discovered before and we were able to acquire all of its details. So tell the world!
					    DiscoveredData(data);
                        existing.Add(data);
                    }
			    }
	        }
            finally
            {
                // Signal existing ones that are not there anymore
                foreach (QuaraTro.Connection.Data.FTDI data in existing.OfType<QuaraTro.Connection.Data.FTDI>())
                {
                    // This runs even after an early return, so a failed driver call marks every
                    // known FTDI device as not present.
                    data.Present = discoverData.Contains(data);
                }
            }
        }        
    }
}
