/*
 * Declares a content check against another IContentComparable that returns a bool result.
 */
namespace WcsShare.DTO.Model
{
    public interface IContentComparable
    {
        bool CompareContent(IContentComparable other);
    }
}
