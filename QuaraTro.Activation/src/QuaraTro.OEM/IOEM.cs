using System.Drawing;
using System.Globalization;

namespace QuaraTro.OEM
{
    /// <summary>
    /// The company that sells a product: its name (also part of the registry paths), address and
    /// contacts.
    /// </summary>
    public interface IOEM
    {
        string Name { get; }

        string FullName { get; }

        string Address { get; }

        RegionInfo Region { get; }

        string Phone { get; }

        string Fax { get; }

        string ActivationEmail { get; }

        string SupportEmail { get; }

        Image Logo { get; }
    }
}
