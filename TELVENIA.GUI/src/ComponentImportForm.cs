using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Types;

using QuaraTro.Product;

namespace TELVENIA.GUI
{
	/// <summary>
	/// Fenster zum Import von Teilnehmern aus einer TELVENIA-Datei
	/// </summary>
	public class ComponentImportForm : Form
	{
		/// <summary>
        /// Quellgerät, aus dem die Teilnehmer importiert werden, haben nachher aber keine Eltern-Teilnehmer!
		/// </summary>
		private Base mSourceDevice;
	
		/// <summary>
		/// Konstruktor
		/// </summary>
		public ComponentImportForm()
		{
			// visuelle Komponenten setzen
			this.InitializeComponent();
		}
		
		#region Properties

		#endregion

		#region Methods

		#endregion

		#region Event Handler
        /// <summary>
        /// Beim Laden des Fenster wird ein Dateiauswahldialog angezeigt, die ausgewählte Datei wird als TELVENIA-Datei geladen, und alle gefundenen
        /// Teilnehmer werden in die ListBox eingetragen.
        /// </summary>
		private void ComponentImportForm_Load(object sender, EventArgs e)
		{
			// OpenFileDialog erstellen
			OpenFileDialog openFileDialog = new OpenFileDialog()
			{
				Filter = String.Format(TELVENIA.Data.Strings.OpenFilter, Global.Get().FullName, Global.Get().FileExtension),
				Title = TELVENIA.Data.Strings.OpenTitle
			};
			// OpenFileDialog öffnen
			DialogResult openFileDialogResult = openFileDialog.ShowDialog(Owner);
			// Abbruch prüfen
			if(openFileDialogResult != DialogResult.OK || String.IsNullOrEmpty(openFileDialog.FileName) || !System.IO.File.Exists(openFileDialog.FileName))
			{
				// Fehlermeldung ausgeben
				MessageBox.Show(this, "Es wurde keine gültige Datei ausgewählt.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Fenster schließen
				this.Close();
				// Close inside Load does not stop this handler, so each failure path has to return
				// on its own.
				return;
			}
			
			// Datei einlesen und in Gerätestruktur umwandeln
			try
			{
				// The whole file is read into one buffer and passed to Deserialize. Any exception
				// while opening, reading or converting leads to the same error message.
				using(System.IO.FileStream file_stream = new System.IO.FileStream(openFileDialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				using(System.IO.BinaryReader file_reader = new System.IO.BinaryReader(file_stream))
				{
					// einlesen
					byte[] data = new byte[file_stream.Length];
					file_reader.Read(data, 0, data.Length);
					// umwandeln
					mSourceDevice = Base.Deserialize(data);
				}
			}
			catch(Exception)
			{
				// Fehlermeldung ausgeben
				MessageBox.Show(this, "Die gewählte Datei kann nicht geladen werden.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Fenster schließen
				this.Close();
				return;
			}
            // Deserialize may also signal failure by returning null, which is handled like an
            // exception.
            if (mSourceDevice == null)
            {
                // Fehlermeldung ausgeben
                MessageBox.Show(this, "Die gewählte Datei kann nicht geladen werden.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Fenster schließen
                this.Close();
                return;
            }

			// Teilnehmer hinzufügen
			IEnumerable<Component> allComponents = mSourceDevice.Components.Participants;
	
			lbSourceComponents.Items.Clear();
			// Only the participants of the source file are listed, each wrapped so the ListBox
			// shows its ToString text.
			foreach(Component component in allComponents)
				lbSourceComponents.Items.Add(new SourceComponent(component));
		}


        /// <summary>
        /// Klick auf "ausgewählten Teilnehmer importieren"
        /// </summary>
        private void bImportSelected_Click(object sender, EventArgs e)
        {
            // welcher Teilnehmer ist ausgewählt?
            SourceComponent selectedSourceComponent = lbSourceComponents.SelectedItem as SourceComponent;
            if (selectedSourceComponent == null)
                return;
            Component selectedComp = selectedSourceComponent.Comp;
            // Valid results are 129 to 138 for repeaters, which is 1 to 10 in the spin box plus
            // 128, and 1 to 126 for non-parent participants.
            UInt32 selectedID = (UInt32)nudOverrideSelectedLogID.Value;
            if (selectedComp is Repeater) 
                selectedID += 128;  // logische ID ist nur die Zählung der Repeater. Für Systemdefs-Importe müssen es aber die Ids auf dem Netzwerkschirm sein, d.h. zusätzlich +128
            Device.Base currentDevice = Program.DataManager.Device;

            // ist die gewählte logische ID frei?
            if ((selectedComp is Repeater && (selectedID < 129 || selectedID > 138)) || (!selectedComp.IsParent && (selectedID < 1 || selectedID > 126)))
            {
                // Fehlermeldung ausgeben
                MessageBox.Show(this, "Die gewählte logische ID ist ungültig. Bitte wählen Sie eine gültige logische ID aus.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // This compares against the screen ID, so a repeater entered as 3 collides with any
            // existing participant whose ID is 131.
            if (currentDevice.Components.Any(c => c.Id == selectedID))
            {
                // Fehlermeldung ausgeben
                MessageBox.Show(this, "Es existiert bereits ein Teilnehmer mit der gewählten logischen ID. Der Teilnehmer kann nicht importiert werden. Bitte wählen Sie eine freie logische ID aus.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // ist die Physical ID frei?
            if (currentDevice.Components.Any(c => c.PhysicalId == selectedComp.PhysicalId))
            {
                // Fehlermeldung ausgeben
                MessageBox.Show(this, "Es existiert bereits ein Teilnehmer mit der selben physikalischen ID. Der Teilnehmer kann nicht importiert werden.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Reached on a physical ID clash. Choosing another logical ID does not clear it,
                // because only the source participant's physical ID is compared.
                return;
            }

            // Typ konvertieren
            ComponentData typuhr = (ComponentData)selectedComp;

            // Component.Create(gerät, daten, ID, name, comment exInfo, parent)
            Device.Component extr_u_meal = Device.Component.Create(currentDevice, typuhr, selectedID, selectedComp.Name, selectedComp.Comment, selectedComp.ExtraInfo, currentDevice.NullParent);
            // Signal-/Rauschpegel, Active/Backup-Energieanteile und Softwareversion übernehmen
            extr_u_meal.CurrentSignalNoisePair = selectedComp.CurrentSignalNoisePair;
            extr_u_meal.ReferenceSignalNoisePair = selectedComp.ReferenceSignalNoisePair;
            extr_u_meal.MainEnergyPercent = selectedComp.MainEnergyPercent;
            extr_u_meal.BackupEnergyPercent = selectedComp.BackupEnergyPercent;
            extr_u_meal.SoftwareVersion = selectedComp.SoftwareVersion;

            // The participant is added to the open project only after both ID checks have passed
            // and all copied values are set. It hangs under NullParent, so it has no parent there.
            currentDevice.Components.Add(extr_u_meal);

            // Erfolgsmeldung ausgeben
            MessageBox.Show(this, "Der Teilnehmer wurde dem geöffneten Projekt hinzugefügt.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Teilnehmer aus Teilnehmerliste in der Datei wurde ausgewählt, Zeige die sinnvolle mögliche ID dafür an.
        /// </summary>
        private void lbSourceComponents_SelectedIndexChanged(object sender, EventArgs e)
        {
            // welcher Teilnehmer ist ausgewählt?
            SourceComponent selectedSourceComponent = lbSourceComponents.SelectedItem as SourceComponent;
            if (selectedSourceComponent == null)
                return;

            // Wenn der ausgewählte Teilnehmer ein Repeater ist, wird nur die Zählung der Repeater angezeigt, also die Schirm-Kennung -128.
            if (selectedSourceComponent.Comp is Repeater) {
                // The maximum is changed before the value, so switching from a repeater to, for
                // example, participant 100 raises the bound from 10 first. A repeater with ID 131
                // shows as 3.
                nudOverrideSelectedLogID.Maximum = 10;
                nudOverrideSelectedLogID.Value = (decimal)(selectedSourceComponent.Comp.Id - 128);
            } else {
                // Ansonsten gebietet es die Schirm-Definition, nur bis max 126 anzuzeigen.
                nudOverrideSelectedLogID.Maximum = 126;
                nudOverrideSelectedLogID.Value = (decimal)selectedSourceComponent.Comp.Id;
            }
        }
        #endregion

        #region subclasses
        /// <summary>
        /// Klasse, die nötig ist, um den ListBox-Inhalt anzeigen zu lassen.
        /// </summary>
        private class SourceComponent 
        {
            public Component Comp;
            public SourceComponent(Component a_component) {
                this.Comp = a_component;
            }
            /// <summary>
            /// Gibt die Eigenschaften des Teilnehmers als String zur Darstellung in der ListBox zurück.
            /// </summary>
            public override string ToString()
            {
                // A wrapper without a participant shows as an empty row.
                if (Comp == null)
                    return String.Empty;
                // The ListBox shows this text, tab-separated: display ID, type name, physical ID,
                // name in quotes and zone.
                return String.Format("{0} \t [{1}] \t SN {2} \t \"{3}\" \t in {4}", Comp.DisplayId, DisplayComponent.GetTypeName(Comp), Comp.PhysicalId, Comp.Name, Comp.Zone);
            }
        }
        #endregion

		#region Designer

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private ListBox lbSourceComponents;
		private Label lSourceComponents;
		private Label lImportSelected;
		private QuaraTro.Controls.NumericUpDown nudOverrideSelectedLogID;
		private Button bImportSelected;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentImportForm));
			this.lbSourceComponents = new ListBox();
			this.lSourceComponents = new Label();
			this.lImportSelected = new Label();
			this.nudOverrideSelectedLogID = new QuaraTro.Controls.NumericUpDown();
			this.bImportSelected = new Button();
			((System.ComponentModel.ISupportInitialize)(this.nudOverrideSelectedLogID)).BeginInit();
			this.SuspendLayout();
			// 
			// lbSourceComponents
			// 
			this.lbSourceComponents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lbSourceComponents.FormattingEnabled = true;
			this.lbSourceComponents.Location = new System.Drawing.Point(12, 25);
			this.lbSourceComponents.Name = "lbSourceComponents";
			this.lbSourceComponents.Size = new System.Drawing.Size(438, 420);
			this.lbSourceComponents.TabIndex = 0;
			this.lbSourceComponents.SelectedIndexChanged += new EventHandler(this.lbSourceComponents_SelectedIndexChanged);
			// 
			// lSourceComponents
			// 
			this.lSourceComponents.AutoSize = true;
			this.lSourceComponents.Location = new System.Drawing.Point(12, 9);
			this.lSourceComponents.Name = "lSourceComponents";
			this.lSourceComponents.Size = new System.Drawing.Size(147, 13);
			this.lSourceComponents.TabIndex = 1;
			this.lSourceComponents.Text = "Teilnehmer aus der Quelldatei";
			// 
			// lImportSelected
			// 
			this.lImportSelected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.lImportSelected.AutoSize = true;
			this.lImportSelected.Location = new System.Drawing.Point(12, 450);
			this.lImportSelected.Name = "lImportSelected";
			this.lImportSelected.Size = new System.Drawing.Size(209, 13);
			this.lImportSelected.TabIndex = 2;
			this.lImportSelected.Text = "Ausgewählten Teilnehmer importieren als #";
			// 
			// nudOverrideSelectedLogID
			// 
			this.nudOverrideSelectedLogID.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.nudOverrideSelectedLogID.Location = new System.Drawing.Point(227, 447);
			this.nudOverrideSelectedLogID.Maximum = 126;
			this.nudOverrideSelectedLogID.Minimum = 1;
			this.nudOverrideSelectedLogID.Name = "nudOverrideSelectedLogID";
			this.nudOverrideSelectedLogID.Size = new System.Drawing.Size(57, 20);
			this.nudOverrideSelectedLogID.TabIndex = 3;
			this.nudOverrideSelectedLogID.TextAlign = HorizontalAlignment.Right;
			this.nudOverrideSelectedLogID.Value = 1;
			// 
			// bImportSelected
			// 
			this.bImportSelected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bImportSelected.Location = new System.Drawing.Point(290, 445);
			this.bImportSelected.Name = "bImportSelected";
			this.bImportSelected.Size = new System.Drawing.Size(160, 23);
			this.bImportSelected.TabIndex = 4;
			this.bImportSelected.Text = "Importieren";
			this.bImportSelected.UseVisualStyleBackColor = true;
			this.bImportSelected.Click += new EventHandler(this.bImportSelected_Click);
			// 
			// ComponentImportForm
			// 
			this.AcceptButton = this.bImportSelected;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Tomato;
			this.ClientSize = new System.Drawing.Size(462, 480);
			this.Controls.Add(this.bImportSelected);
			this.Controls.Add(this.nudOverrideSelectedLogID);
			this.Controls.Add(this.lImportSelected);
			this.Controls.Add(this.lSourceComponents);
			this.Controls.Add(this.lbSourceComponents);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ComponentImportForm";
			this.Text = "Teilnehmer-Import";
			this.Load += new EventHandler(this.ComponentImportForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.nudOverrideSelectedLogID)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

    }
}
