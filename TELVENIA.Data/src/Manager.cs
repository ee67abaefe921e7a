/*
 * Keeps one device project in memory and ties it to a file on disk or on the device. New creates a
 * default device, the Open overloads read bytes and deserialize them, and the Save and SaveAs
 * overloads funnel into SaveAs(path, owner, syncflags) to serialize the device back. The Device
 * setter moves event subscriptions from the old device to the new one, and three handlers mark the
 * project dirty on changes that affect saved data. IsDirty, FileName and FileNameSet are shared
 * state that the save logic reads and that PropertyChanged announces. AskAboutUnsavedData guards
 * New, Open and exit by offering to save a dirty project first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;

using Commands = TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Data
{
	public class Manager : IDisposable, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Resolves the type that New instantiates once. Device stays null until New, Open or
		/// ReadFileFromDevice assigns one, so members that read Device expect one of those to have
		/// run first.
		/// </summary>
		public Manager(TypeCodes.Central defaultTypeCode, string prodName, string fileExt)
		{
			_defaultType = Base.FindTypeByTypeCode(defaultTypeCode);
			_prodName = prodName;
			_fileExt = fileExt;
		}

		public bool New()
		{
			return New(false);
		}

		/// <summary>
		/// With force true the unsaved-data prompt is skipped and any pending changes are dropped.
		/// </summary>
		public bool New(bool force)
		{
			if (!force && !AskAboutUnsavedData(Strings.CreateNewFile))
				return false;

			// Spaces are removed from the localized name, e.g. "New Project" with extension "telvenia"
			// gives "NewProject.telvenia". Because the name is not set, the first Save shows the
			// dialog.
			FileName = Strings.NewProjectName.Replace(" ", string.Empty) + "." + _fileExt;
			FileNameSet = false;

			// Activator needs a public parameterless constructor on the default type. The Device
			// setter then rewires events to the new instance.
			Device = Activator.CreateInstance(_defaultType) as Base;

			SetDirty(false);

			return true;
		}

		public bool Open()
		{
			OpenFileDialog ofd = new OpenFileDialog
			{
				Filter = string.Format(Strings.OpenFilter, _prodName, _fileExt),
				Title = Strings.OpenTitle
			};
			// The dialog result is not checked. A cancelled dialog leaves FileName empty, which
			// the next line treats as failure.
			ofd.ShowDialog(Owner);

			return !string.IsNullOrEmpty(ofd.FileName) && Open(ofd.FileName);
		}

		public bool Open(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			try
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					using (BinaryReader reader = new BinaryReader(fs))
					{
						// The buffer is sized to the whole file and filled in one Read call before
						// the bytes go to the byte-array overload.
						byte[] data = new byte[fs.Length];
						reader.Read(data, 0, data.Length);

						return Open(data, fileName);
					}
				}
			}
			catch (System.IO.IOException)
			{
				// Only I/O and permission errors become false. Other exceptions from the
				// byte-array overload reach the caller.
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		public bool Open(byte[] data, string fileName)
		{
			return Open(data, fileName, false);
		}

		public bool Open(byte[] data, string fileName, bool force)
		{
			return Open(data, fileName, force, false);
		}

		/// <summary>
		/// unsaved marks bytes that did not come from a saved file. They load as dirty with
		/// FileNameSet false, so the next Save shows the dialog.
		/// </summary>
		public bool Open(byte[] data, string fileName, bool force, bool unsaved)
		{
			if (data.Length == 0)
				return false;

			if (!force && !AskAboutUnsavedData(Strings.OpenExistingFile))
				return false;

			try
			{
				// Assigning Device runs its setter, which clears the dirty flag. SetDirty below
				// then applies the caller's unsaved choice.
				Device = Base.Deserialize(data);

				FileName = fileName;
				string fileext = Path.GetExtension(FileName);

				// If opening .bak, set FileNameSet = false to cause file dialog to be shown for save but the loaded file is left unchanged
				if (fileext == ".bak")
					FileNameSet = false;
				else
					FileNameSet = !unsaved;

				SetDirty(unsaved);
			}
			catch (System.Reflection.TargetInvocationException ex)
			{
				// Deserialization errors arrive wrapped in TargetInvocationException, so the inner
				// exception decides. A version mismatch is only shown to the user, and because
				// Device and FileName are assigned after Deserialize, the current project stays as
				// it was. Anything else is rethrown.
				if (ex.InnerException is VersionException)
				{
					MessageBox.Show(Owner, ex.InnerException.Message, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);

				}
				else
				{
					Small.PreserveStackTrace(ex);
					throw;
				}
			}

			return true;
		}

		public bool Save(IWin32Window owner)
		{
			return Save(owner, Base.SyncDataFlags.None);
		}

		public bool SaveAs()
		{
			return SaveAs(Base.SyncDataFlags.None);
		}

		public bool Save(Base.SyncDataFlags syncflags)
		{
			return Save(Owner, syncflags);
		}

		public bool SaveAs(Base.SyncDataFlags syncflags)
		{
			return SaveAs(Owner, syncflags);
		}

		public bool SaveAs(string path, Base.SyncDataFlags syncflags)
		{
			return SaveAs(path, Owner, syncflags);
		}

		public bool Save(IWin32Window owner, Base.SyncDataFlags syncflags)
		{
			// Just write the data back over the same file
			if (FileNameSet)
				return SaveAs(FileName, owner, syncflags);

			// Otherwise, show file dialog and then write data
			return SaveAs(owner, syncflags);
		}

		/// <summary>
		/// Example default name: a central whose localized short name is "Panel 4" with serial 123
		/// gives "Panel4-SN123", because spaces are stripped after formatting.
		/// </summary>
		public bool SaveAs(IWin32Window owner, Base.SyncDataFlags syncflags)
		{
			// Construct default filename from product name and serial number
			string defaultName = string.Format(
				"{0}-SN{1}",
				TypeCodes.GetLocalizedShortName(Device.CentralComponent.GetTypeCodeCentral()),
				Device.Parameters.GetParameter<SerialNumber>().CastedValue
			).Replace(" ", string.Empty);

			SaveFileDialog sfd = new SaveFileDialog
			{
				Filter = string.Format(Strings.SaveFilter, _prodName, _fileExt),
				Title = Strings.SaveTitle,
				OverwritePrompt = true,
				FileName = defaultName
			};

			// The dialog starts in the current folder only when the name came from a real save or
			// open. For a new or .bak project the default directory is used.
			if (FileNameSet)
				sfd.InitialDirectory = Path.GetDirectoryName(FileName);

			DialogResult result = sfd.ShowDialog(owner);

			// Cancelling returns false without writing anything.
			return result == DialogResult.OK && SaveAs(sfd.FileName, owner, syncflags);
		}

		/// <summary>
		/// Steps in order: back up an existing target, optionally sync data from the connected
		/// device, serialize, write, then record the path and clear the dirty flag. A failed backup
		/// copy or write reopens the Save As dialog by recursion so another path can be picked.
		/// </summary>
		public bool SaveAs(string path, IWin32Window owner, Base.SyncDataFlags syncflags)
		{
			// Backup the old file....
			if (File.Exists(path))
			{
				// The backup sits next to the target and is named after it plus the local date,
				// e.g. saving "site.telvenia" writes "site_yyyyMMdd.bak"; a second save on the same day
				// overwrites that backup.
				string backup = string.Format("{0}_{1}.bak", Path.GetFileNameWithoutExtension(path), DateTime.Now.ToString("yyyyMMdd"));
				string destPath = Path.Combine(Path.GetDirectoryName(path), backup);

				// only copy file if we are saving to a different filename. If the bfilename is same we are going to overwrite the old file anyway....
				if (path != destPath)
				{
					try
					{
						File.Copy(path, destPath, true);
					}
					catch
					{
						return SaveAs(owner, syncflags);
					}
				}
			}

			// Syncing happens only when flags are requested and the communication thread has a
			// stream. A progress dialog that does not report success ends the save before the file
			// is written, though the backup may already exist.
			if (syncflags != Base.SyncDataFlags.None && this.Device.CommunicationManager.Thread.Stream != null)
			{
				ProgressForm.StartHandler sh = new ProgressForm.StartHandler((IProgressReceiver pr) => { this.Device.SyncData(pr, syncflags); });
				var pf = new ProgressForm(sh) { Icon = Global.Get().Icon };
				pf.ShowDialog(owner);

				if (!pf.Success)
					return false;
			}

			// Files on disk are serialized with a_full true. The device upload passes false.
			byte[] data = GetSerializedDevice(true);
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create))
				using (BinaryWriter writer = new BinaryWriter(fs))
					writer.Write(data);
			}
			catch (Exception)
			{
				// User probably decided not to save, so show Save As dialog
				return SaveAs(owner, syncflags);
			}

			FileName = path; // store new filename
			FileNameSet = true;

			SetDirty(false);

			return true;
		}

		/// <summary>
		/// Writes the same full serialization with no backup, sync or dialogs, and leaves FileName,
		/// FileNameSet and the dirty flag unchanged. Any exception yields false.
		/// </summary>
		public bool SaveLocalOnly(string path)
		{
			byte[] data = GetSerializedDevice(true);
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create))
					using (BinaryWriter writer = new BinaryWriter(fs))
						writer.Write(data);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uploads the project under Strings.DeviceProjectFileName. Each failed attempt deletes the
		/// partly sent file and offers Retry, and the loop ends on success or Cancel. force skips
		/// the confirmation.
		/// </summary>
		public bool SendFileToDevice(IWin32Window owner, string caption, bool force = false)
		{
			if (force || MessageBox.Show(owner, Strings.AskWriteProject, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
			{
				// ReSharper disable RedundantAssignment
				bool success;
				string message;
				// ReSharper restore RedundantAssignment
				DialogResult result;
				do
				{
					success = false;
					message = string.Empty;

					try
					{
						FileTransferForm ftf = new FileTransferForm(Device.CommunicationManager, owner);
						// get project as memory stream
						MemoryStream dataStream = new MemoryStream(GetSerializedDevice(false));

						// Send file to device
						success = ftf.Send(Strings.DeviceProjectFileName, dataStream);
						if (!success)
						{
							message = ftf.GetErrorMessage();
							// remove the stuff we have sent already
							Device.CommunicationManager.SendAndReceive<Commands.FileOperations>(Commands.FileOperations.Delete(Strings.DeviceProjectFileName));
						}
					}
					catch (Exception ex)
					{
						message = ex.Message;
						success = false;
					}

					if (success)
						break;

					// An empty message falls back to the generic retry text.
					result = MessageBox.Show(owner, string.IsNullOrEmpty(message) ? Strings.FileTransferErrorRetry : message, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand);
				} while (result == DialogResult.Retry);

				return success;
			}

			SetDirty();

			return true;
		}

		/// <summary>
		/// Downloads the project file into memory with the same retry loop as SendFileToDevice. It
		/// then opens the bytes through Open(data, fileName) with force false, so a dirty current
		/// project still prompts first.
		/// </summary>
		public bool ReadFileFromDevice(IWin32Window owner, string caption)
		{
			// ReSharper disable RedundantAssignment
			bool success;
			string message;
			// ReSharper restore RedundantAssignment
			DialogResult result;
			MemoryStream serialData;
			do
			{
				success = false;
				message = string.Empty;

				FileTransferForm ftf = new FileTransferForm(Device.CommunicationManager, owner);
				// A fresh stream on each attempt keeps bytes from a failed partial receive out of
				// the next try.
				serialData = new MemoryStream();

				// Now transfer file from device
				try
				{
					success = ftf.Receive(Strings.DeviceProjectFileName, serialData);
					if (!success)
						message = ftf.GetErrorMessage();
				}
				catch (Exception ex)
				{
					success = false;
					message = ex.Message;
				}

				if (success)
					break;

				result = MessageBox.Show(owner, string.IsNullOrEmpty(message) ? Strings.FileTransferErrorRetry : message, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand);
			}
			while (result == DialogResult.Retry);

			if (!success)
				return false;

			if (serialData.Length == 0)
				return false;

			try
			{
				// The placeholder name is built from the global file extension. Open sets
				// FileNameSet true for any non-.bak name, so it is cleared afterwards to make the
				// first Save ask for a path.
				string fileName = string.Format(Strings.FileNameUnsavedFormat, Global.Get().FileExtension);
				if (!this.Open(serialData.ToArray(), fileName))
					return false;
				FileNameSet = false;
			}
			catch (Exception ex)
			{
				Small.ShowException(ex, owner, caption);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true when the caller may replace the current project: it is not dirty, the user
		/// chose No, or the user chose Yes and the save succeeded. Cancel, a closed box, or a
		/// failed or cancelled save return false.
		/// </summary>
		private bool AskAboutUnsavedData(string when)
		{
			if (!IsDirty)
				return true;

			DialogResult result = MessageBox.Show(Owner, string.Format(Strings.SaveChangesTo, FileName), when,
				MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

			switch (result)
			{
				case DialogResult.Yes:
					return Save(Base.SyncDataFlags.None);
				case DialogResult.No:
					return true;
				case DialogResult.Cancel:
					return false;
				default:
					return false;
			}
		}

		public bool OnExit()
		{
			return AskAboutUnsavedData(Strings.ExitProgram);
		}

		public void SetDirty()
		{
			SetDirty(true);
		}

		/// <summary>
		/// IsDirty is raised only on an actual change, so repeated calls with the same value notify
		/// no one.
		/// </summary>
		public void SetDirty(bool isDirty)
		{
			if (IsDirty == isDirty)
				return;

			IsDirty = isDirty;

			RaisePropertyChanged("IsDirty");
		}

		public IWin32Window Owner { get; set; }
		public bool IsDirty { get; private set; }

		public string FileName
		{
			get { return _fileName; }
			set
			{
				if (_fileName == value)
					return;

				_fileName = value;
				RaisePropertyChanged("FileName");
			}
		}

		/// <summary>
		/// When true, FileName is a real target that Save overwrites directly instead of showing
		/// the dialog.
		/// </summary>
		public bool FileNameSet
		{
			get { return _fileNameSet; }
			set
			{
				if (_fileNameSet == value)
					return;

				_fileNameSet = value;
				RaisePropertyChanged("FileNameSet");
			}
		}

		/// <summary>
		/// Swapping devices moves all three subscriptions from the old instance to the new one, so
		/// edits to a replaced device no longer mark this project dirty. Assigning any different
		/// instance, null included, clears the dirty flag.
		/// </summary>
		public Base Device
		{
			get { return _device; }
			set
			{
				if (ReferenceEquals(_device, value))
					return;

				if (!ReferenceEquals(_device, null))
				{
					_device.PropertyChanged -= DevicePropertyChanged;
					_device.Parameters.PropertyChanged -= DeviceParameterChanged;
					_device.Components.ListChanged -= DeviceComponentChanged;
				}

				_device = value;

				if (!ReferenceEquals(_device, null))
				{
					_device.PropertyChanged += DevicePropertyChanged;
					_device.Parameters.PropertyChanged += DeviceParameterChanged;
					_device.Components.ListChanged += DeviceComponentChanged;
				}

				RaisePropertyChanged("Device");

				SetDirty(false);
			}
		}

		public string FileExt
		{
			get { return _fileExt; }
		}

		/// <summary>
		/// Stamps the running executable's file version into the AssistantVersion parameter before
		/// serializing, and a device without that parameter is still serialized. If setting the
		/// parameter raises DeviceParameterChanged, the project is marked dirty. SaveAs clears that
		/// flag afterwards, while SaveLocalOnly and the upload leave it set.
		/// </summary>
		private byte[] GetSerializedDevice(bool a_full)
		{
			// Record Assistant version used
			FileVersionInfo version_info = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);

			try
			{
				Device.Parameters.GetParameter<AssistantVersion>().CastedValue = new Version(version_info.FileMajorPart, version_info.FileMinorPart, version_info.FileBuildPart, version_info.FilePrivatePart);
			}
			catch (KeyNotFoundException)
			{
				Console.WriteLine("Assistant version parameter does not exist.");
			}

			return Device.Serialize(a_full);
		}

		/// <summary>
		/// Names in the ignore list do not mark the project dirty, while every other device
		/// property does. All names are still forwarded to this object's listeners with a "Device."
		/// prefix.
		/// </summary>
		private void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Parameters":
				case "Components":
				case "PhysicalZones":
				case "SounderLineStatus":
				case "VirtualZones":
					// ignore
					break;
				default:
					SetDirty();
					break;
			}

			RaisePropertyChanged(string.Format("Device.{0}", e.PropertyName));
		}

		/// <summary>
		/// Parameter events carry the parameter type's full name. Changes to the three listed types
		/// do not count as edits.
		/// </summary>
		private void DeviceParameterChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals(typeof(AssistantFeatures).FullName)
				|| e.PropertyName.Equals(typeof(HomeEditionFeatures).FullName)
				|| e.PropertyName.Equals(typeof(PIN).FullName))
				return; // we don't threat this as something that will affect the saved data (At least not after we put in some hacks for the CIE to always write the feature parameter with a dummy value!)

			SetDirty();
		}

		private void DeviceComponentChanged(object sender, ListChangedEventArgs e)
		{
			// Only ItemChanged events that have a property descriptor are filtered, and additions,
			// removals, resets and other events always mark the project dirty. SoftwareVersion is
			// ignored only when it changes on the central component.
			if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null)
			{
				switch (e.PropertyDescriptor.Name)
				{
					case "SoftwareVersion":
						if (_device.Components.ElementAt(e.NewIndex) == _device.CentralComponent)
							return; // we don't treat this property as something that will affect the saved data (At least not after we introduced the printing information in the bl-zero component!)
						break;
					case "StatusString":
					case "ComponentStatus":
					case "CentralStatus":
						// ignore this property
						return;
				}
			}

			SetDirty();
		}

		public void Dispose()
		{
			throw new NotImplementedException("Dispose Manager not implemented");
		}

		string _fileName;
		Base _device;
		readonly string _fileExt;
		bool _fileNameSet;
		readonly string _prodName;
		readonly Type _defaultType;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string info)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}
	}
}
