using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Parameter.StartingOperation;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;
using System.Drawing;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;


namespace TELVENIA.GUI.Forms {
    public partial class ProjectReconstructionForm : Form, IInvokeHandler {
		/// <summary>
		/// Progress units for the component, extended and I/O module memory reads. One unit per
		/// cloned parameter is added to this to give the progress-bar maximum.
		/// </summary>
		private const int NUMBER_OF_ELEMENTS_IN_EEPROM = 586;

		private CommunicationManager mCommunicationManager;
		private IWin32Window mOwner;
		private bool mComponentSuccess;
		private bool mParameterSuccess;
		private bool mAbort;
		private List<DeviceParameter> mDeviceParams;
		private List<ParameterDataView> mVisibleParams;
		private BindingSource mParamBindingSource;
		private Base mReconstructedDevice;
		private uint mElementsTotal;
		private uint mElementsRead;
		private bool mInteractive;

		/// <summary>
		/// Project reconstruction form constructor
		/// </summary>
		/// <param name="communicationManager"></param>
		/// <param name="owner"></param>
		/// <param name="interactive"></param>
		public ProjectReconstructionForm(CommunicationManager communicationManager, IWin32Window owner, bool interactive) {
			this.InitializeComponent();
			this.Icon = QuaraTro.Product.Global.Get().Icon;

			this.mCommunicationManager = communicationManager;

			this.mOwner = owner;
			this.mInteractive = interactive;

			if (this.mInteractive) {
                mVisibleParams = new List<ParameterDataView>();
                mParamBindingSource = new BindingSource();

                mParamBindingSource.DataSource = mVisibleParams;
				parameterGridView.AutoGenerateColumns = false;
				parameterGridView.DataSource = mParamBindingSource;
			} else {
				interactivePanel.Visible = false;
				Height -= interactivePanel.Height;
			}
		}

		/// <summary>
		/// Reconstruct project from connected device
		/// </summary>
		/// <returns>true if successful</returns>
		public bool ReconstructProject() {
			const SyncPolicyAttribute.SyncPolicyEnum wantedPolicies =
				SyncPolicyAttribute.SyncPolicyEnum.CRCInclude |
				SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice |
				SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice;

			mAbort = false;

			mDeviceParams = new List<DeviceParameter>();
			// Clones are taken so that reading and resetting values never touches the parameters
			// of the project that is currently open. A parameter qualifies if it carries any one
			// of these three sync flags.
			foreach (DeviceParameter p in Program.DataManager.Device.Parameters.Properties.Values.Select(p => p as DeviceParameter)) {
				if ((p.SyncPolicy & wantedPolicies) > 0) {
					mDeviceParams.Add((DeviceParameter)p.Clone());
				}
			}

			// For example, with 40 matching parameters the bar runs from 0 to 626.
			mElementsTotal = (uint)(NUMBER_OF_ELEMENTS_IN_EEPROM + mDeviceParams.Count);
			mElementsRead = 0;

			ThreadStart call = () => {
                Control guiThread = this;

				try {
					this.progressBar.Invoke(new Action(() => {
						progressBar.Minimum = 0;
						progressBar.Maximum = (int)mElementsTotal;
						progressBar.Value = 0;
					}));

					this.ReconstructProjectFromDeviceEEPROM();

					// The user may have closed the dialog while the reads were running. In that
					// case there is no handle left to invoke on.
					if (this.IsHandleCreated) {
						guiThread.Invoke(new MethodInvoker(() => {
							if (mInteractive) {
								this.confirmButton.Enabled = mComponentSuccess && mParameterSuccess;
								this.confirmButton.Focus();
							} else {
								// Without user interaction, the dialog closes itself and reports
								// OK only when both passes succeeded.
								DialogResult = mComponentSuccess && mParameterSuccess ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
								Close();
							}
						}));
					}
				} catch (Exception ex) {
					try {
						if (this.IsHandleCreated) {
							guiThread.Invoke(new MethodInvoker(this.Close));
						}
					} catch (Exception) { }

					// The abort checks throw OperationCanceledException, and a form that is
					// closing can raise the other types. Only unexpected exceptions are shown to
					// the user.
					if (!(ex is InvalidOperationException) &&
						!(ex is OperationCanceledException) &&
						!(ex is CommunicationException) &&
						!(ex is ObjectDisposedException)) {
						MessageBox.Show(string.Format("{0}:\n{1}", ex.GetType(), ex.Message), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			};

			// This only hooks the Load event. The worker starts once ShowDialog creates the form,
			// so its first Invoke always finds a window handle.
			this.StartOperation(call);

			// Both of these run before ShowDialog raises Load, so the worker cannot race them.
			confirmButton.Enabled = false;
			this.DialogResult = System.Windows.Forms.DialogResult.None;
			this.ShowDialog(mOwner);

			return this.DialogResult == System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// Replaces the open project with the reconstructed one and gives it the unsaved default
		/// file name. If the name step throws, the device has already been swapped.
		/// </summary>
		public bool ApplyReconstruction() {
			try {
				Program.DataManager.Device = mReconstructedDevice;
				Program.DataManager.FileName = string.Format(TELVENIA.Data.Strings.FileNameUnsavedFormat, QuaraTro.Product.Global.Get().FileExtension).Replace(" ", string.Empty);
				Program.DataManager.FileNameSet = false;

				return true;
			} catch (Exception) {
				return false;
			}
		}

		public Base GetReconstructedDevice() {
			return mReconstructedDevice;
		}

		// Handle operation in a separate thread

		#region Threaded Operation

		private void StartOperation(ThreadStart call) {
			Thread t = new Thread(call) { Name = "project reconstruction" };

			Load += (o, args) => {
				t.Start();
			};
		}

		private void UpdateProgress() {
			if (!this.IsHandleCreated) return;

			// BeginInvoke is used so the worker never waits on the UI thread just to move the bar.
			this.progressBar.BeginInvoke((MethodInvoker)(() => {
				progressBar.Value = (int)mElementsRead;
			}));
		}

		private void UpdateStatus(string status) {
			if (!this.IsHandleCreated) return;

			this.progressBar.BeginInvoke((MethodInvoker)(() => {
				statusLabel.Text = status;
			}));
		}

		private void UpdateSuccess() {
			if (!this.IsHandleCreated) return;

			// Invoke blocks the worker until the error box is dismissed.
			if (this.InvokeRequired) {
				MethodInvoker caller = () => {
					this.UpdateSuccess();
				};

				this.Invoke(caller);
			} else {
				List<string> errors = new List<string>();
				if (!mParameterSuccess) {
					this.propertiesLabel.ForeColor = Color.Red;

					errors.Add(Strings.ReconstructionErrorParametersFailed);
				}

				if (!mComponentSuccess) {
					this.componentsLabel.ForeColor = Color.Red;

					errors.Add(Strings.ReconstructionErrorComponentsFailed);
				}

				if (errors.Count > 0) {
					errors.Add(Strings.ReconstructionErrorGeneric);

					MessageBox.Show(this, string.Join(Environment.NewLine, errors), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

    private void ReconstructProjectFromDeviceEEPROM()
    {
			if (this.mInteractive) {
				mVisibleParams.Clear();
			}

			// A fresh instance of the same device type is created, so the open project stays
			// untouched until ApplyReconstruction.
			mReconstructedDevice = (Base)Activator.CreateInstance(Program.DataManager.Device.GetType());

			if (mAbort) return;

			if (this.mInteractive) {
				this.Invoke(new MethodInvoker(() => {
					componentsDataTreeView.TreeViewNodeSorter = new TreeViewComponentSorter();
					componentsDataTreeView.DataSource = new DisplayComponentList(this, mReconstructedDevice.Components);
				}));
			}

			if (mAbort) return;

			// Parameters must be read first. The noise step later takes its channel list from the
			// reconstructed channel group parameter.
			UpdateStatus(Strings.ReconstructingParameters);
			this.ReconstructParametersFromEEPROM();
			if (mAbort) return;

			UpdateStatus(Strings.ReconstructingComponents);
			this.ReconstructComponentListFromEEPROM();
			if (mAbort) return;

			UpdateStatus(Strings.ReconstructionFinished);
			// Skipped and unread elements would otherwise leave the bar short of full.
			mElementsRead = mElementsTotal;
			UpdateProgress();

			mReconstructedDevice.ClearNeedsStartingOperation();

			UpdateSuccess();
		}

		private void ReconstructComponentListFromEEPROM(){
			if (mAbort) return;

			bool success = true;
			bool foundPC = false;

			Dictionary<Component, LogId[]> dict = new Dictionary<Component, LogId[]>();
			CentralComponent pc = mReconstructedDevice.CentralComponent;
			ComponentList comps = mReconstructedDevice.Components;

			//read 139 possible components in EEPROM (index 33..139 important for extended components)
			for (uint i = 0; i < 139; i++) {
				if (mAbort) return;

				ComponentData data = null;

				//communication with EEPROM sometimes delayed
				if (Small.RetryThrower(3, 2000, () => {
					if (mAbort) throw new OperationCanceledException();
					data = ReconstructComponentDataFromEEPROM(i);
					if (data == null) throw new CommunicationException("EEPROM read address mismatch");
				}) == false) {
					success = false;
					return;
				}

				// A slot's stored id must equal its index. An unregistered row is accepted only in
				// the slot whose index is LogId.Invalid, and only while no central component has
				// been found.
				if (data != null &&
					(data.Config.Registered ||
					(data.Id == LogId.Invalid && !foundPC)) &&
					//component valid? or row empty? or first time a central component was registered.
					(LogId)i == data.Id) {
					Component c = null;
					try {
						c = Component.Create(mReconstructedDevice, data, (uint)data.Id, string.Empty, string.Empty, null, pc);
						// Parents are resolved after all slots are read, because a parent may sit
						// in a later slot.
						c.Parent = null;

						if (c is CentralComponent) {
							foundPC = true;
						}
					} catch {
						ShowMessageBox(string.Format(Strings.UnableToReconstructComponent, data.Id), MessageBoxButtons.OK, MessageBoxIcon.Error);
						success = false;
					}

					if (c != null) {
						if (c is CentralComponent) {
							CentralComponent cc = (CentralComponent)c;
							// The central data is copied onto the device's existing central
							// component instead of adding a second one. This keeps the pc
							// reference valid, which is passed to Create and compared against
							// below.
							pc.Config = cc.Config;
							pc.ProtocolVersion = cc.ProtocolVersion;
							pc.TransceiverCount = cc.TransceiverCount;
							pc.Name = cc.Name;
						} else {
							comps.Add(c);

							// Entries with slot offset 255 get no path, so they stay without a
							// parent.
							if (data.SlotOffset != 255) {
								dict.Add(c, data.Path);
							}
						}
					}
				} else {
					if (data == null) {
						// A null result means a reply address did not match its request. The loop
						// pauses before reading the next slot.
						Thread.Sleep(2000);
					}
				}
				mElementsRead += 2; //read components in 2 blocks each
				UpdateProgress();
			}

			foreach (var kv in dict) {
				if (mAbort) return;
				//Find Parent - look for id of upper stack element
				if (!(kv.Key is CentralComponent)) {
					// The leading 0 guarantees Last() has an element even when the path is empty.
					// For example, component 12 with path 3, 7, 12, Invalid gives 0, 3, 7, 12, and
					// its parent resolves to 7.
					var temp = new List<LogId>();
					temp.Add((LogId)0);
					temp.AddRange(kv.Value.TakeWhile(p => p != LogId.Invalid)); //verify first element, take everything which is not zero
					LogId parentID = temp.Last();

					if (parentID == kv.Key.Id) {//is the last element itself?
						if (temp.Count > 1) {
							parentID = temp[temp.Count - 2]; //look for parent
						} else {
							parentID = null;
						}
					}

					if (parentID == pc.Id) {
						kv.Key.Parent = pc;
					} else {
						try {
							// If no listed component has that id, the result is null and the
							// component stays unparented.
							kv.Key.Parent = comps.FirstOrDefault(p => p.Id == parentID) as IParent;
						} catch (Exception) {
							kv.Key.Parent = null;
							success = false;
						}
					}
				}
			}

			if (success) {
				// The I/O module step looks up configurations by relay number, and those exist
				// only after the extended pass has added module data.
				success = this.ReconstructExtendedComponentData();

				if(success) {
					success = this.ReconstructIOMConfigurations();
				}
			}

			if (mAbort) return;

			// A reconstruction without a central component counts as failed.
			mComponentSuccess = success && foundPC;
		}

		private ComponentData ReconstructComponentDataFromEEPROM(uint id) {
			const uint SIZE = 32;

			if (id > 139) return null;

			uint start1, start2;
			// For example, id 4 reads 16 bytes at 128 and 16 bytes at 144, making up its 32-byte
			// row.
			start1 = id * SIZE;
			start2 = start1 + SIZE / 2;

			ResetStartup requestFrame1 = CreateReadEEPROMFrame(start1);
			ResetStartup requestFrame2 = CreateReadEEPROMFrame(start2);

			Frame responseFrame1 = mCommunicationManager.SendAndReceive(requestFrame1);
			Frame responseFrame2 = mCommunicationManager.SendAndReceive(requestFrame2);

			// The reply echoes the requested start address in its first four bytes, little-endian.
			// A mismatch means the reply belongs to a different request.
			if (EndianBitConverter.Little.ToUInt32(responseFrame1.Payload, 0) != start1) {
				return null;
			}

			if (EndianBitConverter.Little.ToUInt32(responseFrame2.Payload, 0) != start2) {
				return null;
			}

			//read response1 + response2 and  construct ComponentData:
			//different data layout in memory
			var eeprom = new List<byte>();
			// Data starts after five payload bytes. The two 16-byte halves are joined into one
			// 32-byte row.
			eeprom.AddRange(responseFrame1.Payload.Skip(5));
			eeprom.AddRange(responseFrame2.Payload.Skip(5));
			return (ComponentData)eeprom.ToArray(); //set structure from byte array
		}

		private ResetStartup CreateReadEEPROMFrame(uint start) {
			ResetStartup frame = new ResetStartup() {
				DestinationId = (byte)LogId.ProjectEEPROM,
				SourceId = (byte)LogId.PC,
				Payload = null,
			};

			List<byte> payload = new List<byte>();
			payload.AddRange(EndianBitConverter.Little.GetBytes(start));
			// Bytes per read. Every memory request in this form asks for 16 bytes.
			payload.Add(16);

			frame.Payload = payload.ToArray();

			return frame;
		}

		private bool ReconstructExtendedComponentData() {
			if (mAbort) return false;

			ComponentList comps = mReconstructedDevice.Components;
			SignalStoreItem sigStore = mReconstructedDevice.SignalStore.AddItem(this.Text, mReconstructedDevice);
			List<Channel> noiseChannels = mReconstructedDevice.Parameters.GetParameter<ChannelGroup>().AllChannels;
			// This entry holds broadcast noise in addition to the per-channel entries.
			noiseChannels.Add(Channel.Invalid); //broadcast noise

			foreach (Component c in comps) {
				if (mAbort) return false;

				if (Small.RetryThrower(3, 2000, () => {//other way to read component name and if != return false
					if (mAbort) throw new OperationCanceledException();
					ExtendedComponentData frame = mCommunicationManager.SendAndReceive<ExtendedComponentData>(ExtendedComponentData.ReadComponentName(c.Id), 2000);
					if (frame != null && frame.TargetId == c.Id) {
						c.Name = (string)frame.DataString;
					} else {
						throw new CommunicationException("Failed to read component name.");
					}
				}) == false) return false;

				// Only one noise value is read per parent. It is stored for every channel.
				if (c is IParent) { //Noise
					if (Small.RetryThrower(3, 2000, () => {
						if (mAbort) throw new OperationCanceledException();
						ExtendedComponentData frame = mCommunicationManager.SendAndReceive<ExtendedComponentData>(ExtendedComponentData.ReadNoiseLevel(c.Id), 2000);
						if (frame != null && frame.TargetId == c.Id) {
							foreach (Channel ch in noiseChannels) {//noise- informations for all possible channel.
								sigStore.SetNoise((IParent)c, ch, frame.DataSignalStrength);
							}
						} else {
							throw new CommunicationException("Failed to read component noise level.");
						}
					}) == false) return false;
				}

				if (c is IOModule) {
					if (Small.RetryThrower(3, 2000, () => {
						if (mAbort) throw new OperationCanceledException();

						var iom = (IOModule)c;
						var result = mCommunicationManager.SendAndReceive<IOMConfigData>(new IOMConfigData(false, c.Id, null), 2000);
						if (result != null && result.FieldLogId == c.Id) {
							// The first two payload bytes are not relay addresses. A zero byte
							// marks an unused relay position.
							foreach (var relayAddr in result.Payload.Skip(2)) {
								if (relayAddr != 0) {
									iom.AddModuleData(new IOMModuleInfo(relayAddr));
								}
							}
						} else {
							throw new CommunicationException("Failed to read IOM configuration.");
						}
					}) == false) return false;
				}

				mElementsRead++;
				UpdateProgress();
			}

			foreach (Component c in comps) {//zuletzt immer, damit mehr Zeit für independentfields da ist.
				if (mAbort) return false;

				// This loop must follow the first one: GetAverageNoise reads the noise values
				// stored there for each parent. Without noise, the value falls back to 0.
				if (c.Parent != null) {
					if (Small.RetryThrower(3, 2000, () => {
						if (mAbort) throw new OperationCanceledException();

						ExtendedComponentData frame = mCommunicationManager.SendAndReceive<ExtendedComponentData>(ExtendedComponentData.ReadSignalStrength(c.Id), 2000);
						if (frame != null && frame.TargetId == c.Id) {
							sigStore.SetSignal(c.Parent, c, Channel.Invalid, frame.DataSignalStrength);
							sigStore.SetParent(c, c.Parent);
							SignalStrength noise = sigStore.GetAverageNoise(c.Parent);
							if (noise == null) {
								noise = (SignalStrength)0;
							}

							SignalNoisePair sigNoi = new SignalNoisePair {
								Noise = noise,
								Signal = frame.DataSignalStrength
							};

							c.CurrentSignalNoisePair = sigNoi;
							// Reference and current start out equal, so the reconstructed project
							// has no deviation from its reference.
							c.CurrentSignalNoisePair = c.ReferenceSignalNoisePair = sigNoi;
						} else {
							throw new CommunicationException("Failed to read IOM configuration.");
						}
					}) == false) return false;
				}

				mElementsRead++;
				UpdateProgress();
			}

			mReconstructedDevice.SignalStore.RefreshCurrent(sigStore);

			if (mAbort) return false;
			return true;
		}

		private bool ReconstructIOMConfigurations(){
			ComponentList comps = mReconstructedDevice.Components;
			byte stackIndex = 0;
			bool done = false;

			// Entries are 8 bytes each starting at 7168, and each 16-byte read covers two of them.
			// For example, stackIndex 4 reads 7200. At most 30 entries are scanned.
			while (!done && stackIndex < 30) {
				uint address = 7168u + stackIndex * 8u;
				var readFrame = CreateReadEEPROMFrame(address);
				if(!Small.RetryThrower(3, 2000, () => {
					var frame = mCommunicationManager.SendAndReceive<ResetStartup>(readFrame, 2000);
					if(EndianBitConverter.Little.ToUInt32(frame.Payload, 0) != address) {
						throw new CommunicationException("EEPROM read address mismatch");
					}
					IEnumerable<byte> readResult = frame.Payload.Skip(5);
					// The scan ends at the first entry that cannot be processed. The second entry
					// of a read is only tried if the first one succeeds.
					if(!ProcessIOMConfig(readResult.Take(8).ToArray(), stackIndex, comps)
							|| !ProcessIOMConfig(readResult.Skip(8).ToArray(), (byte)(stackIndex + 1), comps)) {
						done = true;
					}
				})) {
					return false;
				}
				stackIndex += 2;
				mElementsRead++;
				UpdateProgress();
			}
			return true;
		}

		private bool ProcessIOMConfig(byte[] data, byte stackIndex, ComponentList components) {
			if(data.Length != 8) {
				return false;
			}
			byte logId = data[2];
			if(logId == (byte)LogId.Invalid) {
				// invalid logid means nothing to process
				return false;
			}
			LogId id = (LogId)logId;
			if(!components.Contains(id)){
				// if invalid do NOT count as read EEPROM element
				// since it's basically the same as a clear/empty component area
				return false;
			}
			IOModule iom = components[id] as IOModule;
			if(iom == null) {
				// LogId should represent an IOM component
				return false;
			}
			byte relaisAddr = data[3];
			IOMData config = iom.AllModuleConfigs.FirstOrDefault(c => c.RelayNumber == relaisAddr);
			if(config == null) {
				// configuration should already exist for parsing to work
				return false;
			}
			// Stores the stack index followed by the entry bytes, leaving out byte 2, which is the
			// log id.
			config.RawData = new byte[] { stackIndex, data[0], data[1], data[3], data[4], data[5], data[6], data[7], };
			return true;
		}

		private void ReconstructParametersFromEEPROM()
    {
      if (mAbort) return;

      var parameters = new PropertyCustomCollection();
			bool skipPCParams = false;

			// The timestamp is read first. A blank value (all 0 or all 0xFF) turns off every
			// date-time parameter that follows.
			var timeStampParam = mDeviceParams.FirstOrDefault(p => p is DataTimeStamp);
			if(timeStampParam != null) {
				if (Small.RetryThrower(3, 2000, () => {
					if (mAbort) throw new OperationCanceledException();

					const int MAX_READ_TIME = 1000; //1 sec
					var readFrame = mCommunicationManager.SendAndReceive<ParameterRead>(new ParameterRead(timeStampParam), MAX_READ_TIME);

					mDeviceParams.Remove(timeStampParam);
					mElementsRead++;

					// The value is applied to a clone, so the entries in mDeviceParams stay at
					// their original values.
					DeviceParameter targetParam = (DeviceParameter)timeStampParam.Clone();
					targetParam.ResetToDefault();

					if(readFrame.FieldData.All(b => b == 0) || //Either no DateTime was set
						readFrame.FieldData.All(b => b == 0xff)) {
						// defaut value for uninitialized parms is 0xff everywhere
						skipPCParams = true;
						targetParam.Value = System.DateTime.MinValue;
					} else {
						targetParam.DeviceValue = readFrame.FieldData;
					}
					parameters.AddProperty(targetParam);
					mReconstructedDevice.FileDate = (DateTime)targetParam.Value;
				}) == false) {
					return;
				}
			}
			foreach (DeviceParameter par in mDeviceParams) {
				if (mAbort) return;

				// Skipped parameters still count toward progress, so the bar can reach its total.
				if (par.CheckMinimumVersion(this.mCommunicationManager.DiscoveryInformation.CentralSoftwareVersion) == false
					|| par is PIN
					|| (skipPCParams && (par.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.PCParameter) > 0)) {
					mElementsRead++;
					continue;
				}

				ParameterRead parData = null;

				if(Small.RetryThrower(3, 2000, () => {
					if (mAbort) throw new OperationCanceledException();

					parData = mCommunicationManager.SendAndReceive<ParameterRead>(new ParameterRead(par), 1000);

					// A reply for a different parameter does not throw. It leaves parData null, so
					// the check below ends the whole parameter pass.
					if (parData != null && parData.FieldId != par.Id) {
						parData = null;
						Thread.Sleep(1000);
					}
				}) == false) return;

				if (parData == null) {
					return;
				}

				if (mAbort) return;

				DeviceParameter p = (DeviceParameter)par.Clone();
				p.AllParameters = null; //not used anyway, is set later
				p.ResetToDefault();

				try {
					//Set DeviceValue if not yet set
					if (!IsUninitialized(parData.FieldData) ) {
						p.DeviceValue = parData.FieldData;
					}
					parameters.AddProperty(p);
				} catch (Exception) {//something with the parameter went wrong
					return;
				}

				if (mAbort) return; //only add the parameter if not aborted

				AddParamVisible(p);
				mElementsRead++;
				UpdateProgress();
			}

			//cast values of created parameters onto the actual device!
			try {
				mReconstructedDevice.Parameters.CopyValuesFrom(parameters);
			} catch (Exception) {
				return;
			}

			// Assume home assistant has homeedition features if it is not distinguishable from an enterprise assistant
			if (mReconstructedDevice.Parameters.GetParameter<AssistantFeatures>().CastedValue.Contains(AssistantFeatureFlag.Hausalarm) ||
				(mReconstructedDevice.Parameters.GetParameter<MaxComponents>().CastedValue == MaxComponents.DefaultValueForHomeEdition &&
				ChannelGroup.AllowedValuesForHomeEdition.Contains(mReconstructedDevice.Parameters.GetParameter<ChannelGroup>().CastedValue))) {

				mReconstructedDevice.Parameters.GetParameter<HomeEditionFeatures>().CastedValue = true;
			}

			mReconstructedDevice.Parameters.Apply(); //for proper functionality in application
			UpdateProgress();

			if (mAbort) return;

			// This is only reached after every read and copy succeeded. Any earlier return leaves
			// the flag as it was.
			mParameterSuccess = true;
		}

		private bool IsUninitialized(byte[] paramData){
			return paramData.All(b => b == 0xff);
		}

		private void AddParamVisible(DeviceParameter param) {
			if (!mInteractive) {
				return;
			}

			if (this.InvokeRequired) {
				MethodInvoker caller = () => {
					this.AddParamVisible(param);
				};

				this.Invoke(caller);
			} else {
				// Meta parameters are never listed themselves. Their individual values are shown
				// instead, each run through the same visibility rules.
				if(param is LanguageNormMetaParam) {
					LanguageNormMetaParam lnMeta = (LanguageNormMetaParam)param;
					var norm = new Norm();

					norm.ForceSetValue(lnMeta.Norm);
					this.AddParamVisible(norm);

					var language = new Language();
					language.ForceSetValue(lnMeta.Language);
					this.AddParamVisible(language);
				} else if(param is StartingOpMetaParam) {
					StartingOpMetaParam soMeta = (StartingOpMetaParam)param;

					var crossZoneRepeaters = new CrossZoneRepeaters();
					crossZoneRepeaters.ForceSetValue(soMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.CrossZoneRepeaters));
					this.AddParamVisible(crossZoneRepeaters);

					var allowUnassignedRepeaters = new AllowUnassignedRepeaters();
					allowUnassignedRepeaters.ForceSetValue(soMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.AllowUnassignedRepeaters));
					this.AddParamVisible(allowUnassignedRepeaters);

					var allowUnassignedComponents = new AllowUnassignedComponents();
					allowUnassignedComponents.ForceSetValue(soMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.AllowUnassignedComponents));
					this.AddParamVisible(allowUnassignedComponents);
				} else if(param is AssistantOptionsMetaParam) {
					AssistantOptionsMetaParam oMeta = (AssistantOptionsMetaParam)param;

					var serverModeAcoustic = new ServerModeAcoustic();
					serverModeAcoustic.ForceSetValue(oMeta.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.ServerModeAcoustic));
					this.AddParamVisible(serverModeAcoustic);

					var cyclicRssiMeasurement = new CyclicRSSIMeasurement();
					cyclicRssiMeasurement.ForceSetValue(oMeta.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.CyclicRSSIMeasurement));
					this.AddParamVisible(cyclicRssiMeasurement);

					var localAlarmBuzzer = new LocalAlarmBuzzer();
					localAlarmBuzzer.ForceSetValue(oMeta.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.LocalAlarmBuzzer));
					this.AddParamVisible(localAlarmBuzzer);
				}
				else {
					// The parameter is hidden unless the program has every feature it needs.
					if(!param.NeededFeatures.All(f => Program.GetFeatures().Contains(f))) {
						return;
					}

					foreach (VisibilityAttribute visAttr in param.Attributes.OfType<VisibilityAttribute>()) {
						switch (visAttr.Visibility) {
							case VisibilityAttribute.VisibilityEnum.HomeHidden:
							case VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly:
								if (Program.IsHome && !Program.IsAdmin)
									return;
								break;
							case VisibilityAttribute.VisibilityEnum.Admin:
							case VisibilityAttribute.VisibilityEnum.Debug:
								if (!Program.IsAdmin)
									return;
								break;
							case VisibilityAttribute.VisibilityEnum.Never:
								return;
							case VisibilityAttribute.VisibilityEnum.Full:
							default:
								break;
						}
					}

					mVisibleParams.Add(new ParameterDataView(param));
					// The list is re-sorted after each insert, and ResetBindings pushes the new
					// order to the grid.
					mVisibleParams.Sort(
						(a, b) => PropertySpec.AlphabeticalComparisonByCategoryAndName(a.Parameter, b.Parameter));
					mParamBindingSource.ResetBindings(false);
				}
			}
		}

		#endregion

		#region Helper methods

	  /// <summary>
	  /// Marshals to the UI thread and returns the button the user chose.
	  /// </summary>
	  private DialogResult ShowMessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon) {
		  if (this.InvokeRequired) {
			  Func<DialogResult> caller = () => ShowMessageBox(text, buttons, icon);

			  return (DialogResult)this.Invoke(caller);
		  }
		  return MessageBox.Show(this, text, QuaraTro.Product.Global.Get().FullName, buttons, icon);
	  }

		#endregion
		#region GUI callbacks

		private void cancelButton_Click(object sender, EventArgs e) {
			// Every result except OK makes ReconstructProject return false.
			this.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.Close();
		}

		private void confirmButton_Click(object sender, EventArgs e) {
			// This guard keeps an unfinished or failed result from being accepted, even if the
			// button was somehow clicked.
			if (!mComponentSuccess || !mParameterSuccess) {
				return;
			}

			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void ProjectReconstructionForm_FormClosing(object sender, FormClosingEventArgs e) {
			// The worker stops at its next abort check. A request that is already running is not
			// interrupted.
			mAbort = true;
		}

		#endregion

		#region Inner types

		/// <summary>
		/// Name and value are captured once, when the row is created.
		/// </summary>
		private class ParameterDataView {
			public string Name { get; private set; }
			public string Value { get; private set; }
			public DeviceParameter Parameter { get; private set; }

			public ParameterDataView(DeviceParameter parameter) {
				Name = parameter.Name;
				Value = parameter.ConvertedValueString;
				Parameter = parameter;
			}
		}

	#endregion

		#region InvokeHandler Members

		/// <summary>
		/// These forward to Control, so components given this form, such as the tree's list, can
		/// marshal onto the UI thread.
		/// </summary>
		System.IAsyncResult QuaraTro.Utilities.Shared.IInvokeHandler.BeginInvoke(Delegate a) {
			return this.BeginInvoke(a);
		}

		object QuaraTro.Utilities.Shared.IInvokeHandler.Invoke(Delegate a) {
			return this.Invoke(a);
		}

		#endregion
  }
}
