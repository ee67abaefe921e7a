/*
 * Copies a record's public instance properties that can be both read and written to and from
 * dictionaries keyed by property name: one holds their current values, one their types with any
 * MaxStringLength limit, and loading writes values back by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WcsShare.DTO.Attributes;

namespace WcsShare.DTO
{
    /// <summary>
    /// Moves the public read-write properties of a record to and from name-keyed dictionaries,
    /// for the ILoadStoreDictionary members of the DTOs.
    /// </summary>
    public sealed class LoadStoreDictionaryHelper
    {
        private readonly object mOwner;

        public LoadStoreDictionaryHelper(object owner)
        {
            mOwner = owner;
        }

        /// <summary>
        /// Reflected again on each access, so every method sees the owner's runtime type rather
        /// than the declared one.
        /// </summary>
        private IEnumerable<PropertyInfo> Columns
        {
            get { return mOwner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite); }
        }

        public Dictionary<string, object> SaveValuesToDictionaryViaReflection()
        {
            return Columns.ToDictionary(p => p.Name, p => p.GetValue(mOwner, null));
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionaryViaReflection()
        {
            // Takes the first MaxStringLength found, inherited ones included, or null when the
            // property has none.
            return Columns.ToDictionary(p => p.Name,
                p => new AnnotatedType(p.PropertyType, (MaxStringLength)p.GetCustomAttributes(typeof(MaxStringLength), true).FirstOrDefault()));
        }

        public void LoadFromDictionaryViaReflection(Dictionary<string, object> dict)
        {
            foreach (PropertyInfo property in Columns)
            {
                object value;
                // A property whose name is missing from the dictionary keeps its value, and keys
                // that match no property are ignored.
                if (dict.TryGetValue(property.Name, out value))
                {
                    property.SetValue(mOwner, value, null);
                }
            }
        }
    }
}
