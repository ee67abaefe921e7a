 

namespace WcsShare.DTO
{
    /// <summary>
    /// Signature for object which can be compared based on their content.
    /// This is used to check against the counterpart in the database to see if it was modified. 
    /// </summary>
    public interface IContentComparable
    {
        /// <summary>
        /// Checks if two objects are matching in terms of their content.
        /// </summary>
        /// <param name="other">Other instance which is tested.</param>
        /// <returns>True if they are matching, false otherwise.</returns>
        bool CompareContent(IContentComparable other);
    }
}
