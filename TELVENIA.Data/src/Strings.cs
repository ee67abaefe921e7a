namespace TELVENIA.Data
{
	using System;

	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	///   Written for the build from the keys that Manager and the GUI use; the texts are in Strings.resx.
	/// </summary>
	public class Strings
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal Strings()
		{
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
					resourceMan = new global::System.Resources.ResourceManager("TELVENIA.Data.Strings", typeof(Strings).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		public static global::System.Globalization.CultureInfo Culture { get; set; }

		private static string Get(string name)
		{
			return ResourceManager.GetString(name, Culture);
		}

		public static string AskWriteProject { get { return Get("AskWriteProject"); } }
		public static string CreateNewFile { get { return Get("CreateNewFile"); } }
		public static string DeviceProjectFileName { get { return Get("DeviceProjectFileName"); } }
		public static string ExitProgram { get { return Get("ExitProgram"); } }
		public static string FileNameUnsavedFormat { get { return Get("FileNameUnsavedFormat"); } }
		public static string FileTransferErrorRetry { get { return Get("FileTransferErrorRetry"); } }
		public static string NewProjectName { get { return Get("NewProjectName"); } }
		public static string OpenExistingFile { get { return Get("OpenExistingFile"); } }
		public static string OpenFilter { get { return Get("OpenFilter"); } }
		public static string OpenTitle { get { return Get("OpenTitle"); } }
		public static string SaveChangesTo { get { return Get("SaveChangesTo"); } }
		public static string SaveFilter { get { return Get("SaveFilter"); } }
		public static string SaveTitle { get { return Get("SaveTitle"); } }
	}
}
