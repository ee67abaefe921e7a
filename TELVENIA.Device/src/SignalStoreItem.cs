/*
 * Holds a named set of radio readings in three maps: noise per parent per channel, signal per
 * parent per component per channel, and which parent each component is assigned to. SetSignal and
 * SetNoise add any channel, component or parent they have not seen to the public lists before
 * storing the value. Methods that change readings or assignments raise SignalStoreChanged with the
 * parent, component and channel they touched, or nulls for bulk changes. The reading methods pair
 * each stored signal with the same parent's noise on that channel and can pick the worst channel
 * from those pairs. Name, Notes, Finished and ShowDate report changes through PropertyChanged, and
 * FullName adds local creation and finish times to Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;

namespace TELVENIA.Device {
	/// <summary>
	/// Both events are marked NonSerialized on their backing fields, so subscribers are not written
	/// out when an item is serialized.
	/// </summary>
	[Serializable]
	public class SignalStoreItem : INotifyPropertyChanged {
		/// <summary>
		/// Parent, component and channel are null when a change does not concern one of them; all
		/// three are null after Clear, ClearComponents and CopyValuesFrom.
		/// </summary>
		public delegate void SignalStoreChangedHandler(SignalStoreItem ssi, IParent parent, Component component, Channel channel);
		[field: NonSerialized]
		public event SignalStoreChangedHandler SignalStoreChanged;
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged = delegate { };

		public SignalStoreItem(string name) : this(name, true) { }
		public SignalStoreItem(string name, bool showDate) : this(name, new List<Channel>(), new List<Component>(), new List<IParent>(), showDate) { }
		public SignalStoreItem(string name, Base device) : this(name, device, true) { }
		public SignalStoreItem(string name, Base device, bool showDate) : this(name, device.Parameters.GetParameter<ChannelGroup>().Channels, device.Components.Participants.ToList(), device.Components.Parents.ToList(), showDate) { }
		public SignalStoreItem(string name, List<Channel> channels, List<Component> components, List<IParent> parents) : this(name, channels, components, parents, true) { }
		/// <summary>
		/// The lists are stored as given, so SetSignal, SetNoise and Clear change the caller's list
		/// objects.
		/// </summary>
		public SignalStoreItem(string name, List<Channel> channels, List<Component> components, List<IParent> parents, bool showDate) {
			Name = name;
			Channels = channels;
			Components = components;
			Parents = parents;
			ShowDate = showDate;

			// Created is kept in UTC; FullName converts it to local time for display.
			Created = DateTime.UtcNow;

			_parentNoise = new Dictionary<IParent, Dictionary<Channel, SignalStrength>>();
			_componentSignal = new Dictionary<IParent, Dictionary<Component, Dictionary<Channel, SignalStrength>>>();
			_parentMap = new Dictionary<Component, IParent>();
		}

		/// <summary>
		/// Stays DateTime.MinValue until Finished is set, and FullName takes that value to mean the
		/// item is not finished.
		/// </summary>
		private DateTime _finished;
		private Dictionary<IParent, Dictionary<Channel, SignalStrength>> _parentNoise;
		/// <summary>
		/// Keyed by parent first, so the same component can hold separate readings under several
		/// parents.
		/// </summary>
		private Dictionary<IParent, Dictionary<Component, Dictionary<Channel, SignalStrength>>> _componentSignal;
		private Dictionary<Component, IParent> _parentMap;

		private string _name;
		public string Name {
			get {
				return _name;
			}
			set {
				if (value == _name) return;
				_name = value;
				RaisePropertyChanged("Name");
			}
		}

		private string _notes;

		public string Notes
		{
			get
			{
				return _notes;
			}
			set
			{
				if (value == _notes) return;
				_notes = value;
				RaisePropertyChanged("Notes");
			}
		}
		public DateTime Created { get; private set; }
		public DateTime Finished {
			get {
				return _finished;
			}
			set {
				// The value is converted to UTC before storing, and the event is raised even when
				// the value has not changed.
				_finished = value.ToUniversalTime();
				RaisePropertyChanged("Finished");
			}
		}

		public List<Channel> Channels { get; private set; }
		public List<Component> Components { get; private set; }
		public List<IParent> Parents { get; private set; }

		public string FullName {
			get {
				if (ShowDate) {
					var localCreated = Created.ToLocalTime();

					if (Finished == DateTime.MinValue) {
						return String.Format("{0} ({1} {2})", Name, localCreated.ToLongDateString(), localCreated.ToLongTimeString());
					} else {
						var localFinished = Finished.ToLocalTime();

						// If the item was created and finished on the same local day, the finish
						// date is left out and only its time follows the dash.
						if (localFinished.Date == localCreated.Date) {
							return String.Format("{0} ({1} {2} - {3})", Name, localCreated.ToLongDateString(), localCreated.ToLongTimeString(), localFinished.ToLongTimeString());
						} else {
							return String.Format("{0} ({1} {2} - {3} {4})", Name, localCreated.ToLongDateString(), localCreated.ToLongTimeString(), localFinished.ToLongDateString(), localFinished.ToLongTimeString());
						}
					}
				} else {

					return Name;
				}
			}
		}

		protected void RaisePropertyChanged(string info) {
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

		private bool _showDate;
		public bool ShowDate {
			get {
				return _showDate;
			}
			set {
				if (_showDate == value) return;
				_showDate = value;
				RaisePropertyChanged("ShowDate");
			}
		}

		public SignalStoreItem Self {
			get {
				return this;
			}
		}

		/// <summary>
		/// Empties the three maps and the Channels, Components and Parents lists.
		/// </summary>
		public void Clear() {
			_parentNoise.Clear();
			_componentSignal.Clear();
			_parentMap.Clear();

			Channels.Clear();
			Components.Clear();
			Parents.Clear();

			if (SignalStoreChanged != null) SignalStoreChanged(this, null, null, null);
		}

		public void ClearComponents() {
			// Only components whose IsParent is false are removed. Their noise is kept, and they
			// stay in the Components list.
			var toRemove = (from c in Components where !c.IsParent select c).ToList();
			foreach (var parent in _componentSignal) {
				foreach (var comp in toRemove) {
					parent.Value.Remove(comp);
				}
			}

			foreach (var comp in toRemove) {
				_parentMap.Remove(comp);
			}

			if (SignalStoreChanged != null) SignalStoreChanged(this, null, null, null);
		}

		/// <summary>
		/// The component's channel maps are emptied but left in place under each parent, so later
		/// readings reuse them.
		/// </summary>
		public void ClearComponent(Component component) {
			foreach (var parent in _componentSignal) {
				if (parent.Value.ContainsKey(component)) {
					parent.Value[component].Clear();
				}
			}
			//remove parent map
			_parentMap.Remove(component);

			if (SignalStoreChanged != null) SignalStoreChanged(this, null, component, null);
		}


		public void CopyValuesFrom(SignalStoreItem ssi) {
			CopyValuesFrom(ssi, null, null);
		}

		/// <summary>
		/// Components and Parents are replaced only when a sequence is passed; otherwise this
		/// item's own lists decide which of ssi's readings are copied.
		/// </summary>
		public void CopyValuesFrom(SignalStoreItem ssi, IEnumerable<Component> comps, IEnumerable<IParent> parents) {
			if (comps != null) {
				Components = comps.ToList();
			}
			if (parents != null) {
				Parents = parents.ToList();
			}

			// Each parent is cast to Component so that readings stored for a parent measured under
			// another parent are copied too. Union also drops entries that appear in both lists.
			var cplist = Components.Union(Parents.Select(p => (Component)p));

			Channels = new List<Channel>(ssi.Channels);

			// duplicate noise readings
			_parentNoise = new Dictionary<IParent, Dictionary<Channel, SignalStrength>>();
			foreach (var parent in Parents) {
				if (ssi._parentNoise.ContainsKey(parent)) {
					// Each inner map is a new dictionary, but the SignalStrength values in it are
					// the same objects as in ssi.
					_parentNoise[parent] = new Dictionary<Channel, SignalStrength>(ssi._parentNoise[parent]);
				}
			}

			// duplicate every single test reading
			_componentSignal = new Dictionary<IParent, Dictionary<Component, Dictionary<Channel, SignalStrength>>>();
			foreach (var parent in Parents) {
				if (ssi._componentSignal.ContainsKey(parent)) {
					_componentSignal[parent] = new Dictionary<Component, Dictionary<Channel, SignalStrength>>();
					foreach (var component in cplist) {
						if (ssi._componentSignal[parent].ContainsKey(component)) {
							_componentSignal[parent][component] = new Dictionary<Channel, SignalStrength>(ssi._componentSignal[parent][component]);
						}
					}
				}
			}

			// duplicate the whole component-parent map
			_parentMap = new Dictionary<Component, IParent>(ssi._parentMap);

			if (SignalStoreChanged != null) SignalStoreChanged(this, null, null, null);
		}

		public void SetParent(Component component, IParent parent) {
			// Passing a null parent removes the component's assignment instead of storing null.
			if (parent == null) {
				_parentMap.Remove(component);
			} else {
				_parentMap[component] = parent;
			}

			if (SignalStoreChanged != null) SignalStoreChanged(this, parent, component, null);
		}

		public IParent GetParent(Component component) {
			IParent parent;
			if (!_parentMap.TryGetValue(component, out parent))
				return null;

			return parent;
		}

		public List<Component> GetChildren(IParent parent) {
			// Parents are compared by reference through the interface, so only components assigned
			// to that exact object are returned.
			return (from kvp in _parentMap where kvp.Value == parent select kvp.Key).ToList();
		}

		public void SetSignal(IParent parent, Component component, Channel channel, SignalStrength signal) {
			// A reading of a parent measured against itself is ignored, and no event is raised.
			if (parent == component) return;

			if (!Channels.Contains(channel)) Channels.Add(channel);
			if (!Components.Contains(component)) Components.Add(component);
			if (!Parents.Contains(parent)) Parents.Add(parent);

			// The nested maps are created the first time a parent, and then a component under it,
			// receives a reading.
			if (!_componentSignal.ContainsKey(parent)) {
				_componentSignal[parent] = new Dictionary<Component, Dictionary<Channel, SignalStrength>>();
			}

			if (!_componentSignal[parent].ContainsKey(component)) {
				_componentSignal[parent][component] = new Dictionary<Channel, SignalStrength>();
			}
			_componentSignal[parent][component][channel] = signal;
			if (SignalStoreChanged != null) SignalStoreChanged(this, parent, component, channel);
		}

		public void ClearSignal(IParent parent, Component component, Channel channel) {
			// If the parent, component or channel was never registered, the method returns without
			// raising an event. Otherwise it removes the channel but leaves the component's map in
			// place, even when empty.
			if (parent == component) return;
			if (!Channels.Contains(channel)) return;
			if (!Components.Contains(component)) return;
			if (!Parents.Contains(parent)) return;
			if (!_componentSignal.ContainsKey(parent)) return;
			if (!_componentSignal[parent].ContainsKey(component)) return;

			var csn = _componentSignal[parent][component];
			csn.Remove(channel);
			if (SignalStoreChanged != null) SignalStoreChanged(this, parent, component, channel);
		}

		public void ClearSignals(IParent parent, Component component) {
			if (parent == component) return;
			if (!Components.Contains(component)) return;
			if (!Parents.Contains(parent)) return;
			if (!_componentSignal.ContainsKey(parent)) return;
			if (!_componentSignal[parent].ContainsKey(component)) return;

			var csn = _componentSignal[parent][component];
			csn.Clear();

			if (SignalStoreChanged != null) SignalStoreChanged(this, parent, component, null);
		}

		/// <summary>
		/// Raises one event per stored parent and component pair, and none if no signals were ever
		/// stored.
		/// </summary>
		public void ClearAllSignals() {
			foreach (var csp in _componentSignal) {
				foreach (var cs in csp.Value) {
					cs.Value.Clear();
					if (SignalStoreChanged != null) SignalStoreChanged(this, csp.Key, cs.Key, null);
				}
			}
		}

		public void SetNoise(IParent parent, Channel channel, SignalStrength noise) {
			if (!Channels.Contains(channel)) Channels.Add(channel);
			if (!Parents.Contains(parent)) Parents.Add(parent);
			if (!_parentNoise.ContainsKey(parent)) {
				_parentNoise[parent] = new Dictionary<Channel, SignalStrength>();
			}
			_parentNoise[parent][channel] = noise;
			if (SignalStoreChanged != null) SignalStoreChanged(this, parent, null, channel);
		}

		/// <summary>
		/// Returns the stored dictionary itself, so changes made by the caller change this item's
		/// noise readings.
		/// </summary>
		public Dictionary<Channel, SignalStrength> GetNoise(IParent parent) {
			if (parent == null) return null;
			if (!_parentNoise.ContainsKey(parent)) return null;
			Dictionary<Channel, SignalStrength> noise;
			if (_parentNoise.TryGetValue(parent, out noise)) {
				return noise;
			} else {
				return null;
			}
		}

		public Dictionary<Channel, SignalNoisePair> GetComponentData(Component component) {
			// Uses the component's own Parent property, not the assignment kept in this item's
			// map.
			return GetComponentData(component, component.Parent);
		}

		public Dictionary<Channel, SignalNoisePair> GetComponentData(Component component, IParent parent) {
			if (_componentSignal.ContainsKey(parent)) {
				var componentSignal = _componentSignal[parent];
				if (componentSignal.ContainsKey(component)) {
					var signal = componentSignal[component];
					var noise = GetNoise(parent);
					// Without noise for the parent, no pairs can be built, so null is returned
					// even when signals exist.
					if (noise == null) return null;
					var ret = new Dictionary<Channel, SignalNoisePair>();
					foreach (var sig in signal) {
						// Only channels with both a signal and a noise reading are returned. For
						// example, signal on channels 1, 2 and 3 with noise on 1 and 3 gives pairs
						// for 1 and 3.
						if (noise.ContainsKey(sig.Key)) {
							ret.Add(sig.Key, new SignalNoisePair { Signal = sig.Value, Noise = noise[sig.Key] });
						}
					}
					return ret;
				} else {
					return null;
				}
			} else {
				return null;
			}
		}

		public Dictionary<IParent, Dictionary<Channel, SignalNoisePair>> GetComponentDataForAllParents(Component component) {
			var ret = new Dictionary<IParent, Dictionary<Channel, SignalNoisePair>>();
			foreach (IParent parent in Parents) {
				var snp = GetComponentData(component, parent);
				// Parents with no readings, or with no channel that has both signal and noise, are
				// left out.
				if (snp != null && snp.Count > 0) {
					ret.Add(parent, snp);
				}
			}
			return ret;
		}

		public KeyValuePair<Channel, SignalNoisePair> GetWorstChannel(Component component) {
			return GetWorstChannel(GetComponentData(component));
		}
		public KeyValuePair<Channel, SignalNoisePair> GetWorstChannel(Component component, IParent parent) {
			return GetWorstChannel(GetComponentData(component, parent));
		}

		public static KeyValuePair<Channel, SignalNoisePair> GetWorstChannel(Dictionary<Channel, SignalNoisePair> csnp) {
			// An empty or null input gives a pair whose key and value are both null.
			if (csnp == null || csnp.Count == 0) {
				return new KeyValuePair<Channel, SignalNoisePair>(null, null);
			}
			// A channel whose signal is 0 as an int counts as lost and is returned before any SNR
			// comparison, taking the first in the dictionary's enumeration order.
			var lostchans = (from kvp in csnp where (int)kvp.Value.Signal == 0 select kvp).ToList();
			if (lostchans.Count > 0)
				return lostchans.First();

			// Otherwise the lowest SNR wins. OrderBy is stable, so on a tie the channel that comes
			// first in enumeration order is chosen.
			return (from kvp in csnp orderby kvp.Value.SNR select kvp).First();
		}

		public SignalStrength GetAverageNoise(IParent parent) {
			var noises = GetNoise(parent);
			if (noises == null) return null;
			// Averages the int values of the parent's noise readings, for example 90 and 94 give
			// 92.0, before converting back to SignalStrength.
			double avgnoise = (from n in noises select (int)n.Value).Average();
			return (SignalStrength)avgnoise;
		}

		/// <summary>
		/// Returns the live Components list, which can change with the next SetSignal or
		/// CopyValuesFrom call.
		/// </summary>
		public IEnumerable<Component> GetComponents() {
			return Components;
		}

		public IEnumerable<IParent> GetParents() {
			return Parents;
		}

		public override string ToString() {
			// Display text therefore follows ShowDate and the Finished state.
			return FullName;
		}
	}
}
