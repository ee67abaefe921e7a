using System.Drawing;
using System.Globalization;

namespace QuaraTro.OEM
{
    /// <summary>
    /// The OEM of the product. The company's real texts are not in the repo: these are plain
    /// placeholders (see README). Name is part of the registry paths of activation and demo.
    /// </summary>
    public class QuaraTroOEM : IOEM
    {
        private readonly Image logo = QuaraTro.Product.AssTELVENIA.LoadImage("Blank.png");

        public string Name
        {
            get { return "QuaraTro"; }
        }

        public string FullName
        {
            get { return "QuaraTro"; }
        }

        public string Address
        {
            get { return "(address)"; }
        }

        public RegionInfo Region
        {
            get { return new RegionInfo("DE"); }
        }

        public string Phone
        {
            get { return "(phone)"; }
        }

        public string Fax
        {
            get { return "(fax)"; }
        }

        public string ActivationEmail
        {
            get { return "activation@example.com"; }
        }

        public string SupportEmail
        {
            get { return "support@example.com"; }
        }

        public Image Logo
        {
            get { return logo; }
        }
    }
}
