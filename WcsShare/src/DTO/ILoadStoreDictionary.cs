/*
 * Declares a contract for exporting an object's values and their types as string-keyed
 * dictionaries, and loading values back from one.
 */
using System;
using System.Collections.Generic;

namespace WcsShare.DTO
{
    public interface ILoadStoreDictionary
    {
        Dictionary<string, object> SaveValuesToDictionary();

        Dictionary<string, Type> SaveTypesToDictionary();

        void LoadValuesFromDictionary(Dictionary<string, object> dict);
    }
}
