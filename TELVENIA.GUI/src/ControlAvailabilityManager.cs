using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.Utilities;

namespace TELVENIA.GUI
{
	/// <summary>
	/// Kapselt funktionalität zum De-/Aktivieren von Eingabesteuerelementen. Klicks auf nicht verfügbare
	/// Steuerelemente werden über ein Event gemeldet.
	/// </summary>
	public class ControlAvailabilityManager
	{
		/// <summary>
		/// Gray text blended towards red so unavailable controls stand apart from normally disabled
		/// ones, which stay gray.
		/// </summary>
		private static Color sUnavailableControlForeColor = Small.Blend(SystemColors.GrayText, Color.Red, 0.8);
		
		/// <summary>
		/// Per unavailable control: the removed Click delegate, the original ForeColor and, for
		/// menu items, the removed shortcut keys. Presence of a key is the single source of truth
		/// for the availability state.
		/// </summary>
		private Dictionary<object, Tuple<Delegate, Color, Keys>> mUnavailableControls =
			new Dictionary<object, Tuple<Delegate, Color, Keys>>();

		/// <summary>
		/// Legt ein Steuerelementobjekt als nicht verfügbar (ausgegraut, die ursprünglichen Click-Handler
		/// werden nicht mehr ausgelöst) fest.
		/// </summary>
		/// <param name="a_control">Steuerelementobjekt, das nicht verfügbar geschaltet werden soll.</param>
		public void SetControlUnavailable(Object a_control)
		{
			// Repeat calls must not run again, because the second pass would store the substitute
			// handler and color as the "original" values and lose the real ones.
			if (mUnavailableControls.ContainsKey(a_control))
			{
				return;
			}

			Control controlAsControl = a_control as Control;
			ToolStripItem controlAsToolStripItem = a_control as ToolStripItem;
			if (controlAsControl != null)
			{
				MakeControlUnavailable(controlAsControl);
			}
			else if (controlAsToolStripItem != null)
			{
				// Objects that are neither Control nor ToolStripItem are ignored and stay
				// available.
				MakeToolStripItemUnavailable(controlAsToolStripItem);
			}
		}

		/// <summary>
		/// Legt ein Steuerelementobjekt wieder als verfügbar (ursprüngliche Farbe und Click-Handler) fest.
		/// </summary>
		/// <param name="a_control">Steuerelementobjekt, das wieder verfügbar geschaltet werden soll.</param>
		public void SetControlAvailable(Object a_control)
		{
			// Restoring an object never made unavailable would index a missing dictionary entry.
			if (!mUnavailableControls.ContainsKey(a_control))
			{
				return;
			}

			Control controlAsControl = a_control as Control;
			ToolStripItem controlAsToolStripItem = a_control as ToolStripItem;
			if (controlAsControl != null)
			{
				MakeControlAvailable(controlAsControl);
			}
			else if (controlAsToolStripItem != null)
			{
				MakeToolStripItemAvailable(controlAsToolStripItem);
			}
		}

		/// <summary>
		/// Legt anwendungsabhängige Aktivierung/Exklusion von Steuerelementen fest
		/// </summary>
		/// <param name="a_control">Steuerelement, dessen Zustand geändert werden soll.</param>
		/// <param name="a_available">Legt fest, ob das Steuerelement verfügbar (true) oder ausgeschlossen (false) werden soll.</param>
		public void SetControlAvailability(Object a_control, Boolean a_available)
		{
			if (a_available)
			{
				SetControlAvailable(a_control);
			}
			else
			{
				SetControlUnavailable(a_control);
			}
		}

		/// <summary>
		/// Liefert ob das Steuerelement verfügbar ist.
		/// </summary>
		/// <param name="a_control">Steuerelementobjekt, dessen Vorhandensein in der Exklusionsliste geprüft werden soll.</param>
		/// <returns>True, falls das Steuerelement einem Benutzer zugänglich ist.</returns>
		public bool IsControlAvailable(Object a_control)
		{
			return !mUnavailableControls.ContainsKey(a_control);
		}

		/// <summary>
		/// Liefert ob ein Steuerelement nicht verfügbar gesetzt ist.
		/// </summary>
		/// <param name="a_control">Steuerelementobjekt, dessen Vorhandensein in der Exklusionsliste geprüft werden soll.</param>
		/// <returns>True, falls das Steuerelement in der Exklusionsliste steht.</returns>
		public bool IsControlUnavailable(Object a_control)
		{
			return mUnavailableControls.ContainsKey(a_control);
		}

		/// <summary>
		/// The Click handlers are taken out of the control's private event list by reflection so
		/// they no longer run, while the control stays enabled and can still report clicks through
		/// OnUnavailableControlClick.
		/// </summary>
		private void MakeControlUnavailable(Control a_control)
		{
			// Event Handler von 'EventClick' ermitteln
			FieldInfo ef = GetClickEventField(typeof(Control));
			Object evClick = ef.GetValue(a_control);

			// Click-Event Handler (EventHandlerList) von Steuerelement ermitteln
			PropertyInfo pInfo = a_control.GetType().GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList eventHandlers = (EventHandlerList)pInfo.GetValue(a_control, null);

			// Eigentlichen Click-Event-Handler (Delegate) des Steuerelements ermitteln
			Delegate eventHandler = eventHandlers[evClick];

			// Event-Handler remove von Click-Delegate durchführen
			eventHandlers.RemoveHandler(evClick, eventHandler);

			// Click-Event des Steuerelements hooken
			a_control.Click += new EventHandler(HandleUnavailableControlClick);

			// Farbe auf ausgegraut setzen
			Color foreColor = a_control.ForeColor;
			// The color is read before being overwritten so it can be restored later.
			a_control.ForeColor = sUnavailableControlForeColor;

			// Click-Event Handler unter der referenz des Steuerelements speichern
			mUnavailableControls[a_control] = new Tuple<Delegate, Color, Keys>(eventHandler, foreColor, Keys.None);
		}

		/// <summary>
		/// Reverse of MakeControlUnavailable. Unhooking first ensures the restored handlers are not
		/// followed by the substitute handler.
		/// </summary>
		private void MakeControlAvailable(Control a_control)
		{
			Tuple<Delegate, Color, Keys> controlParams = mUnavailableControls[a_control];
			// Click-Event des Steuerelements unhooken
			a_control.Click -= new EventHandler(HandleUnavailableControlClick);

			// Event Handler von 'EventClick' ermitteln
			FieldInfo ef = GetClickEventField(typeof(Control));
			Object evClick = ef.GetValue(a_control);

			// Click-Event Handler (EventHandlerList) von Steuerelement ermitteln
			PropertyInfo pInfo = a_control.GetType().GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList eventHandlers = (EventHandlerList)pInfo.GetValue(a_control, null);

			// und zurücksetzen
			eventHandlers.AddHandler(evClick, controlParams.Item1);
			a_control.ForeColor = controlParams.Item2;
			// Removed last, because the saved tuple is still read above.
			mUnavailableControls.Remove(a_control);
		}

		private void MakeToolStripItemUnavailable(ToolStripItem a_control)
		{
			// Event Handler von 'EventClick' ermitteln
			FieldInfo ef = GetClickEventField(typeof(ToolStripItem));
			Object evClick = ef.GetValue(a_control);

			// Click-Event Handler (EventHandlerList) von Steuerelement ermitteln
			PropertyInfo pInfo = a_control.GetType().GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList eventHandlers = (EventHandlerList)pInfo.GetValue(a_control, null);

			// Eigentlichen Click-Event-Handler (Delegate) des Steuerelements ermitteln
			Delegate eventHandler = eventHandlers[evClick];

			// Event-Handler remove von Click-Delegate durchführen
			eventHandlers.RemoveHandler(evClick, eventHandler);

			// Click-Event des Steuerelements hooken
			a_control.Click += new EventHandler(HandleUnavailableControlClick);

			// Farbe auf ausgegraut setzen
			Color foreColor = a_control.ForeColor;
			a_control.ForeColor = sUnavailableControlForeColor;
			
			//Shortcuts holen und Nullen
			Keys shortcuts = Keys.None;
			if (a_control is ToolStripMenuItem)
			{
				ToolStripMenuItem mi = (ToolStripMenuItem)a_control;
				shortcuts = mi.ShortcutKeys;
				// Clearing the shortcut stops the menu item from being triggered by keyboard while
				// unavailable; the original keys are kept in Item3.
				mi.ShortcutKeys = Keys.None;
			}

			// Click-Event Handler unter der referenz des Steuerelements speichern
			mUnavailableControls[a_control] = new Tuple<Delegate, Color, Keys>(eventHandler, foreColor, shortcuts);
		}

		/// <summary>
		/// Reverse of MakeToolStripItemUnavailable, including restoring the shortcut keys of menu
		/// items.
		/// </summary>
		private void MakeToolStripItemAvailable(ToolStripItem a_control)
		{
			Tuple<Delegate, Color, Keys> controlParams = mUnavailableControls[a_control];

			// Click-Event des Steuerelements unhooken
			a_control.Click -= HandleUnavailableControlClick;

			// Event Handler von 'EventClick' ermitteln
			FieldInfo ef = GetClickEventField(typeof(ToolStripItem));
			Object evClick = ef.GetValue(a_control);

			// Click-Event Handler (EventHandlerList) von Steuerelement ermitteln
			PropertyInfo pInfo = a_control.GetType().GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList eventHandlers = (EventHandlerList)pInfo.GetValue(a_control, null);

			// Click-Event wieder zuweisen
			eventHandlers.AddHandler(evClick, controlParams.Item1);

			// Ursprüngliche Farbe wiederherstellen
			a_control.ForeColor = controlParams.Item2;

			//Shortcuts setzen
			if (a_control is ToolStripMenuItem)
			{
				ToolStripMenuItem mi = (ToolStripMenuItem)a_control;
				mi.ShortcutKeys = controlParams.Item3;
			}

			// Click-Event Handler aus der Exclusion-Liste entfernen
			mUnavailableControls.Remove(a_control);
		}

		/// <summary>
		/// The static key field of the Click event: .NET names it "EventClick", Mono "ClickEvent".
		/// </summary>
		private static FieldInfo GetClickEventField(Type a_type)
		{
			return a_type.GetField("EventClick", BindingFlags.NonPublic | BindingFlags.Static)
				?? a_type.GetField("ClickEvent", BindingFlags.NonPublic | BindingFlags.Static);
		}

		private void HandleUnavailableControlClick(object a_sender, EventArgs a_evArgs)
		{
			RaiseUnavailableControlClick(a_sender, a_evArgs);
		}

		public delegate void UnavailableControlClickHandler(object a_sender, object a_original_sender, System.EventArgs a_evArgs);

		public event UnavailableControlClickHandler OnUnavailableControlClick;

		/// <summary>
		/// The manager is passed as sender; the clicked control is passed as a_original_sender.
		/// </summary>
		private void RaiseUnavailableControlClick(object a_original_sender, EventArgs a_evArgs)
		{
			if (OnUnavailableControlClick != null)
			{
				OnUnavailableControlClick(this, a_original_sender, a_evArgs);
			}
		}
	}
}
