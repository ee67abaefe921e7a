using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Core;

namespace WcsShare.Util
{
    /// <summary>
    /// Helpers that render key-value collections and object properties as single-line text for
    /// logging.
    /// </summary>
    public static class DebugUtil
    {
        /// <summary>
        /// Converts a dictionary to a string.
        /// </summary>
        public static string ValuesToDebugString<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> dictionary)
        {
            // Keeps the source order of pairs; a null key or value renders as an empty string
            // after the equals sign.
            return "{" + string.Join(",", dictionary.Select(kv => string.Format("{0}={1}", kv.Key, kv.Value))) + "}";
        }

        /// <summary>
        /// Converts a dictionary to a string with values replaced with type names.
        /// </summary>
        public static string TypesToDebugString<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> dictionary)
        {
            // Throws if any key or value is null; values are reduced to their runtime type name
            // only.
            var kvsl = dictionary.Select(a => new KeyValuePair<string, string>(a.Key.ToString(), a.Value.GetType().Name)).ToList();
            // Ordinal sort on the key text gives a stable output regardless of enumeration order,
            // so two dumps can be compared line by line.
            kvsl.Sort((a, b) => string.Compare(a.Key, b.Key, StringComparison.Ordinal));
            return "{" + string.Join(",", kvsl.Select(kv => string.Format("{0}={1}", kv.Key, kv.Value))) + "}";
        }

        /// <summary>
        /// Dumps the non-recursive contents of an instance to the logger window
        /// at level DEBUG.
        /// </summary>
        /// <param name="logger">logger instance</param>
        /// <param name="data">data to show</param>
        public static void LogFieldData(ILog logger, object data)
        {
            LogFieldData(logger, Level.Debug, data);
        }

        /// <summary>
        /// Dumps the non-recursive contents of an instance to the logger window
        /// at the given level.
        /// </summary>
        /// <param name="logger">logger instance</param>
        /// <param name="level">log level</param>
        /// <param name="instance">data to show</param>
        public static void LogFieldData(ILog logger, Level level, object instance)
        {
            // Checked first so that no reflection or getter call happens when the level is off.
            if (!logger.Logger.IsEnabledFor(level))
            {
                return;
            }

            if (instance == null)
            {
                // The declaring type is passed as the caller boundary so log4net reports the
                // caller's location rather than this helper.
                logger.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, level, "Instance is null", null);
                return;
            }
            var type = instance.GetType();
            // Only public instance and static properties are listed; fields are not logged.
            var properties = type.GetProperties();
            foreach (var p in properties)
            {
                if (p.CanRead)
                {
                    try
                    {
                        var get = p.GetGetMethod();
                        // Indexed properties throw here because no index arguments are passed, and
                        // land in the catch below.
                        var value = get.Invoke(instance, null);
                        var valueAsArray = value as Array;
                        if (valueAsArray != null)
                        {
                            var valueAsString = new StringBuilder();
                            valueAsString.Append("[");
                            // Elements are joined with their own ToString; nested arrays show only
                            // their type name.
                            valueAsString.Append(string.Join(",", valueAsArray.Cast<object>()));
                            valueAsString.Append("]");
                            logger.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, level, string.Format("{0} = {1}", p.Name, valueAsString.ToString()), null);
                        }
                        else
                        {
                            // A null value throws on GetType below, so null properties are
                            // silently skipped.
                            string valueAsString = null;
                            // ReSharper disable LoopCanBeConvertedToQuery
                            foreach (var interfaceType in value.GetType().GetInterfaces())
                            {
                                if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                                {
                                    // The generic helper is built at run time from the
                                    // dictionary's key and value types, since they are unknown
                                    // statically.
                                    valueAsString = typeof(DebugUtil).GetMethod("ValuesToDebugString").MakeGenericMethod(interfaceType.GetGenericArguments()).Invoke(null, new object[] {value}) as string;
                                    break;
                                }
                            }
                            // ReSharper restore LoopCanBeConvertedToQuery
                            logger.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, level, string.Format("{0} = {1}", p.Name, valueAsString ?? value), null);
                        }
                    }
                    catch (Exception)
                    {
                        // hope that we just couldn't read the property
                    }
                }
            }
        }
    }
}
