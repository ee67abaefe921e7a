/*
 * Wraps ResourceManager.GetString so that lookup failures come back as the text "ERROR" together
 * with a logged message, rather than as an exception.
 */
using System;
using System.Globalization;
using System.Resources;
using log4net;

namespace WcsShare.Util
{
	public static class ResourceManagerExtension
	{
		/// <summary>
		/// A CultureNotFoundException triggers one retry with the invariant culture. If that retry
		/// raises it again, the equality check stops the recursion and returns "ERROR". A missing
		/// name that raises nothing passes through as GetString's null.
		/// </summary>
		public static string GetStringSafe(this ResourceManager rm, string resourceId, CultureInfo ci)
		{
			string output;
			try
			{
				output = rm.GetString(resourceId, ci);
				return output;
			}
			catch (CultureNotFoundException)
			{
				if (Equals(ci, CultureInfo.InvariantCulture))
				{
					var logger = LogManager.GetLogger(typeof(ResourceManager));
					logger.ErrorFormat("An error occurred during retrival of a string: There is no resource with the name {0}", resourceId);
					return "ERROR";
				}

				return GetStringSafe(rm, resourceId, CultureInfo.InvariantCulture);
			}
			catch (ArgumentNullException)
			{
				var logger = LogManager.GetLogger(typeof(ResourceManager));
				logger.ErrorFormat("An error occurred during retrival of a string: The name parameter was null");
				return "ERROR";
			}
			catch (InvalidOperationException)
			{
				var logger = LogManager.GetLogger(typeof(ResourceManager));
				logger.ErrorFormat("An error occurred during retrival of the string {0} for culture {1}: The specified ressource is not a string", resourceId, ci);
				return "ERROR";
			}
			catch (MissingManifestResourceException)
			{
				var logger = LogManager.GetLogger(typeof(ResourceManager));
				logger.ErrorFormat("An error occurred during retrival of the string {0} for culture {1}: There is no usable resource", resourceId, ci);
				return "ERROR";
			}
			catch (MissingSatelliteAssemblyException)
			{
				var logger = LogManager.GetLogger(typeof(ResourceManager));
				logger.ErrorFormat("An error occurred during retrival of the string {0} for culture {1}: Could not find assembly containing the resource", resourceId, ci);
				return "ERROR";
			}
		}
	}
}
