/*
 * An IChildRemover that moves every child of the given parent under the central component set at
 * construction. It always reports true.
 */
namespace TELVENIA.Device
{
    public class ChildRemoverToCentral : IChildRemover
    {
        private readonly IParent _central;

        public ChildRemoverToCentral(IParent central)
        {
            _central = central;
        }

        public bool RemoveChildren(IParent parent, Base device)
        {

            foreach (Component child in device.Components.GetChildren(parent))
            {
                child.Parent = _central;
            }
            return true;
        }
    }
}
