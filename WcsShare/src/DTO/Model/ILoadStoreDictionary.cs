/*
 * Declares conversion of an object's values to and from string-keyed dynamic dictionaries, plus a
 * map from each key to an AnnotatedType.
 */
using System.Collections.Generic;

namespace WcsShare.DTO.Model
{
    public interface ILoadStoreDictionary
    {
        Dictionary<string, dynamic> SaveValuesToDictionary();
        Dictionary<string, AnnotatedType> SaveTypesToDictionary();
        void LoadValuesFromDictionary(Dictionary<string, dynamic> dict);
    }
}
