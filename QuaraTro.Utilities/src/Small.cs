using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Small helpers used all over the program: retries, exception handling, time formatting.
    /// </summary>
    public static class Small
    {
        /// <summary>
        /// A function for RetryThrower; it fails by throwing.
        /// </summary>
        public delegate void RetryThrowerFunc();

        /// <summary>
        /// Calls func until it returns true, at most tries times.
        /// </summary>
        public static bool Retry(int tries, Func<bool> func)
        {
            return Retry(tries, 0, func);
        }

        /// <summary>
        /// Calls func until it returns true, at most tries times, waiting delayMs between tries.
        /// </summary>
        public static bool Retry(int tries, int delayMs, Func<bool> func)
        {
            for (int i = 0; i < tries; i++)
            {
                if (i > 0 && delayMs > 0)
                {
                    Thread.Sleep(delayMs);
                }
                if (func())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls func until it returns without throwing, at most tries times.
        /// </summary>
        public static bool RetryThrower(int tries, RetryThrowerFunc func)
        {
            return RetryThrower(tries, 0, func);
        }

        /// <summary>
        /// Calls func until it returns without throwing, at most tries times, waiting delayMs
        /// between tries. Returns false when every try threw.
        /// </summary>
        public static bool RetryThrower(int tries, int delayMs, RetryThrowerFunc func)
        {
            return Retry(tries, delayMs, () =>
            {
                try
                {
                    func();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Keeps the original stack trace of an exception that is rethrown with "throw ex".
        /// </summary>
        public static void PreserveStackTrace(this Exception exception)
        {
            var preserve = typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
            if (preserve != null)
            {
                preserve.Invoke(exception, null);
            }
        }

        /// <summary>
        /// Rethrows the exception unless its type is one of the given (or derives from one).
        /// </summary>
        public static void FilterExceptions(Exception exception, List<Type> types)
        {
            if (!types.Exists(t => t.IsInstanceOfType(exception)))
            {
                exception.PreserveStackTrace();
                throw exception;
            }
        }

        /// <summary>
        /// Shows the message of an exception in an error box.
        /// </summary>
        public static void ShowException(Exception exception, IWin32Window owner, string caption)
        {
            MessageBox.Show(owner, exception.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Formats a duration for the user, e.g. "5m 30s".
        /// </summary>
        public static string FormatTime(uint seconds)
        {
            if (seconds == 0)
            {
                return Strings.FormatTimeUnderOneSecond;
            }
            if (seconds == 1)
            {
                return Strings.FormatTimeOneSecond;
            }
            if (seconds < 60)
            {
                return string.Format(Strings.FormatTimeSeconds, seconds);
            }
            if (seconds < 3600)
            {
                uint minutes = seconds / 60, rest = seconds % 60;
                if (minutes == 1 && rest != 0)
                {
                    return string.Format(Strings.FormatTimeOneMinute, rest);
                }
                return rest == 0 ? string.Format(Strings.FormatTimeMinutes, minutes) : string.Format(Strings.FormatTimeMinutesAndSeconds, minutes, rest);
            }
            uint hours = seconds / 3600, restMinutes = seconds % 3600 / 60;
            if (restMinutes == 1)
            {
                return string.Format(Strings.FormatTimeOneHour, hours);
            }
            return restMinutes == 0 ? string.Format(Strings.FormatTimeHours, hours) : string.Format(Strings.FormatTimeHours, hours) + " " + string.Format(Strings.FormatTimeMinutes, restMinutes);
        }

        /// <summary>
        /// Reads a typed value from serialization info.
        /// </summary>
        public static T Get<T>(SerializationInfo info, string name)
        {
            return (T)info.GetValue(name, typeof(T));
        }

        /// <summary>
        /// Writes a typed value to serialization info.
        /// </summary>
        public static void Add<T>(SerializationInfo info, string name, T value)
        {
            info.AddValue(name, value, typeof(T));
        }

        /// <summary>
        /// Clamps value into [min, max].
        /// </summary>
        public static T ValueInBounds<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value.CompareTo(max) > 0 ? max : value;
        }

        /// <summary>
        /// Mixes two colours; amount is the share of the first one (0..1).
        /// </summary>
        public static Color Blend(Color first, Color second, double amount)
        {
            Func<int, int, int> mix = (a, b) => (int)Math.Round(a * amount + b * (1 - amount));
            return Color.FromArgb(mix(first.A, second.A), mix(first.R, second.R), mix(first.G, second.G), mix(first.B, second.B));
        }

        /// <summary>
        /// Returns the text with its first letter in upper case.
        /// </summary>
        public static string CapitalizeFirstLetter(string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Returns every IPv4 address of the running interfaces with its subnet mask.
        /// </summary>
        public static Dictionary<IPAddress, IPAddress> GetAllIPInterfaces()
        {
            var result = new Dictionary<IPAddress, IPAddress>();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                foreach (var address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork && address.IPv4Mask != null && !IPAddress.IsLoopback(address.Address))
                    {
                        result[address.Address] = address.IPv4Mask;
                    }
                }
            }
            return result;
        }
    }
}
