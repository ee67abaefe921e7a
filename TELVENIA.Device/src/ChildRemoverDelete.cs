/*
 * An IChildRemover that leaves children untouched and always returns true.
 */
namespace TELVENIA.Device
{
    public class ChildRemoverDelete : IChildRemover
    {
        public bool RemoveChildren(IParent parent, Base device)
        {
            return true;
        }
    }
}
