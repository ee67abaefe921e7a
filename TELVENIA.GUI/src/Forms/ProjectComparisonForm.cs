/*
 * Shows two projects side by side in a dialog and lets the user pick one of them or cancel. The
 * constructor wraps each project's components and visible parameters in adapter objects and
 * compares the two sides, matching components by log id and parameters by name. The comparison
 * writes highlight colours and tooltip text onto the adapters, and only then binds them to the two
 * trees and two grids, which paint from those properties. Tab selection and scrolling are mirrored
 * between the left and right sides. After the dialog closes with OK, the caller reads
 * GetSelectedProject to learn which side was chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.Utilities;
using TELVENIA.Device;
using DeviceComponent = TELVENIA.Device.Component;
using DeviceComponentList = TELVENIA.Device.ComponentList;
using DeviceBase = TELVENIA.Device.Base;
using DeviceTypes = TELVENIA.Device.Types;
using DeviceParameter = TELVENIA.Device.Parameter;

namespace TELVENIA.GUI.Forms
{
    // Form for comparing 2 "instance" projects. Components that exist in only one of the projects are highlighted.
    public class ProjectComparisonForm : Form
    {
        // Defines the source of the project
        public enum ProjectSource
        {
            PC,
            SDCard,
            EEPROM
        }

        /// <summary>
        /// Display wrapper that a DataTreeView binds to through member names set in
        /// InitializeComponent. Parent points at another adapter from the same list and is filled
        /// in by GenerateComponentAdapterList. BackColor and Comment start empty and are filled in
        /// by CompareComponents.
        /// </summary>
        private class ComponentAdapter
        {
            public DeviceComponent Component { get; private set; }
            public DeviceTypes.LogId Id { get; private set; }
            public string FullName { get; private set; }
            /// <summary>
            /// Stays null for a top-level component, so the tree shows it as a root node.
            /// </summary>
            public ComponentAdapter Parent { get; set; }
            public Icon Icon { get; private set; }
            /// <summary>
            /// Color.Empty means no highlight.
            /// </summary>
            public Color BackColor { get; set; }
            /// <summary>
            /// Shown as the node tooltip. CompareComponents appends to it rather than replacing it.
            /// </summary>
            public string Comment { get; set; }

            public ComponentAdapter(DeviceComponent component)
            {
                Component = component;
                Id = (DeviceTypes.LogId)component.Id;
                FullName = component.FullName;
                Parent = null;
                Icon = DisplayComponent.GetIcon(component);
                BackColor = Color.Empty;
                Comment = string.Empty;
            }
        }

        /// <summary>
        /// Row model for the parameter grids: a name, the value as text, a row colour and a flag
        /// used to soften the highlight.
        /// </summary>
        private class ParameterAdapter
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public Color BackColor { get; set; }
            public bool NoCRC { get; set; }

            public ParameterAdapter(QuaraTro.Properties.PropertySpec parameter)
            {
                Name = parameter.Name;
                // The displayed string is also what CompareParameters compares, so two values that
                // convert to the same text count as equal.
                Value = parameter.ConvertedValueString;
                BackColor = Color.Empty;
                NoCRC = false;

                var deviceParameter = parameter as DeviceParameter.DeviceParameter;
                // NoCRC is set when the sync policy lacks the CRCInclude bit or has the CRCExclude
                // bit. For example, a policy with only CRCInclude gives false, a policy with
                // neither bit gives true, and a policy with both bits gives true. A PropertySpec
                // that is not a DeviceParameter always keeps false.
                if (deviceParameter != null && ((deviceParameter.SyncPolicy & DeviceParameter.Attributes.SyncPolicyAttribute.SyncPolicyEnum.CRCInclude) == 0 ||
                                               ((deviceParameter.SyncPolicy & DeviceParameter.Attributes.SyncPolicyAttribute.SyncPolicyEnum.CRCExclude) > 0)))
                {
                    NoCRC = true;
                }
            }
        }

        /// <summary>
        /// Localised label for a project source. Any value outside the three enum members falls
        /// through to the unknown text. The constructor uses it for the column headings and the
        /// button captions.
        /// </summary>
        public static string GetProjectSourceName(ProjectSource source)
        {
            switch (source)
            {
                case ProjectSource.PC:
                    return Strings.ProjectSourcePC;
                case ProjectSource.SDCard:
                    return Strings.ProjectSourceSDCard;
                case ProjectSource.EEPROM:
                    return Strings.ProjectSourceEEPROM;
                default:
                    return Strings.ProjectSourceUnknown;
            }
        }

        /// <summary>
        /// Fore colours for the time-stamp labels: red-ish for the older project, green for the
        /// newer one.
        /// </summary>
        private static readonly Color sOlderColor = Color.FromArgb(240, 0, 40);
        private static readonly Color sNewerColor = Color.FromArgb(0, 160, 20);
        private static readonly Color sMatchColor = Color.Empty;
        /// <summary>
        /// Two levels of difference: sDiffColor marks a serious mismatch and sSmallDiffColor a
        /// minor one. CompareComponents relies on assigning sDiffColor last so that it overrides
        /// sSmallDiffColor.
        /// </summary>
        private static readonly Color sDiffColor = Color.FromArgb(255, 175, 200);
        private static readonly Color sSmallDiffColor = Color.FromArgb(255, 230, 240);
        /// <summary>
        /// Marks components whose log id appears in only one of the two projects.
        /// </summary>
        private static readonly Color sOneProjectOnlyColor = Color.FromArgb(210, 180, 255);

        /// <summary>
        /// Result of the dialog. PC stands for the left project and Device for the right one. None
        /// is the value after Cancel or a closed window.
        /// </summary>
        public enum SelectedProject
        {
            None,
            PC,
            Device
        }

        /// <summary>
        /// The left/right fields hold the first and second constructor arguments. The adapter lists
        /// are built once in the constructor and are not rebuilt later.
        /// </summary>
        private DeviceBase mLeftProject;
        private DeviceBase mRightProject;
        private SelectedProject mSelectedProject;
        private List<ComponentAdapter> mLeftComponents;
        private List<ComponentAdapter> mRightComponents;

        // 
        // Constructor
        // 
        public ProjectComparisonForm(DeviceBase firstProject, ProjectSource firstProjectSource, DeviceBase secondProject, ProjectSource secondProjectSource)
        {
            InitializeComponent();
            Icon = QuaraTro.Product.Global.Get().Icon;
            DoubleBuffered = true;

            mLeftProject = firstProject;
            mRightProject = secondProject;

            // The comparison runs before any binding, so the adapters already carry their colours
            // and tooltips when they are bound.
            mLeftComponents = GenerateComponentAdapterList(mLeftProject.Components);
            mRightComponents = GenerateComponentAdapterList(mRightProject.Components);
            CompareComponents(mLeftComponents, mRightComponents);

            // Each tree gets its own sorter instance, assigned before its DataSource.
            pcComponentsTree.TreeViewNodeSorter = new TreeViewComponentSorter();
            pcComponentsTree.DataSource = GenerateComponentAdapterBindingSource(mLeftComponents);

            deviceComponentsTree.TreeViewNodeSorter = new TreeViewComponentSorter();
            deviceComponentsTree.DataSource = GenerateComponentAdapterBindingSource(mRightComponents);

            // Setup a synchronized scroll event between the two component trees
            pcComponentsTree.Scroll += new DataTreeView.ScrollEventHandler(pcComponentsTree_Scroll);
            deviceComponentsTree.Scroll += new DataTreeView.ScrollEventHandler(deviceComponentsTree_Scroll);
            pcComponentsTree.MouseWheel += new MouseEventHandler(pcComponentsTree_MouseWheel);
            deviceComponentsTree.MouseWheel += new MouseEventHandler(deviceComponentsTree_MouseWheel);

            // Keeps both sides on the same tab (components or parameters). This relies on both tab
            // controls having their pages in the same order.
            pcTabs.SelectedIndexChanged += new EventHandler(pcTabs_SelectedIndexChanged);
            deviceTabs.SelectedIndexChanged += new EventHandler(deviceTabs_SelectedIndexChanged);

            // Parameters
            List<ParameterAdapter> parametersA = GenerateVisibleParameterAdapterList(mLeftProject.Parameters.Parameters);
            List<ParameterAdapter> parametersB = GenerateVisibleParameterAdapterList(mRightProject.Parameters.Parameters);
            // The lists are compared before binding, for the same reason as the components: the
            // row colours must be in place before the grids paint.
            CompareParameters(parametersA, parametersB);

            // With column generation off, only the designer's Name and Value columns appear.
            // BackColor and NoCRC therefore never show up as columns.
            pcParameterGridView.AutoGenerateColumns = false;
            pcParameterGridView.DataSource = GenerateParameterAdapterBindingSource(parametersA);
            pcParameterGridView.Scroll += new ScrollEventHandler(pcParameterGridView_Scroll);

            deviceParameterGridView.AutoGenerateColumns = false;
            deviceParameterGridView.DataSource = GenerateParameterAdapterBindingSource(parametersB);
            deviceParameterGridView.Scroll += new ScrollEventHandler(deviceParameterGridView_Scroll);

            // Stays None unless one of the use buttons confirms a choice.
            mSelectedProject = SelectedProject.None;

            leftProjectLabel.Text = Small.CapitalizeFirstLetter(GetProjectSourceName(firstProjectSource));
            rightProjectLabel.Text = Small.CapitalizeFirstLetter(GetProjectSourceName(secondProjectSource));

            // The button captions insert the same source names as the headings, but without
            // capitalising them.
            useLeftProjectButton.Text = string.Format(Strings.ProjectComparisonUseFormat, GetProjectSourceName(firstProjectSource));
            useRightProjectButton.Text = string.Format(Strings.ProjectComparisonUseFormat, GetProjectSourceName(secondProjectSource));

            // Time stamps
            DateTime leftDate = mLeftProject.FileDate;
            DateTime rightDate = secondProject.FileDate;

            // DateTime.MinValue is read as "no time stamp" and shown as the not-available text.
            leftTimeLabel.Text = leftDate != DateTime.MinValue ? leftDate.ToString("G") : Strings.TimeStampNotAvailable;
            rightTimeLabel.Text = rightDate != DateTime.MinValue ? rightDate.ToString("G") : Strings.TimeStampNotAvailable;

            // A missing date stays DateTime.MinValue and so ranks as older than any real date. For
            // example, if the left date is missing and the right date is real, the left side is
            // labelled older and the right side newer.
            if (leftDate < rightDate)
            {
                pcTimeCompareLabel.Text = string.Format("({0})", Strings.Older);
                pcTimeCompareLabel.ForeColor = sOlderColor;

                deviceTimeCompareLabel.Text = string.Format("({0})", Strings.Newer);
                deviceTimeCompareLabel.ForeColor = sNewerColor;
            }
            else if (leftDate > rightDate)
            {
                pcTimeCompareLabel.Text = string.Format("({0})", Strings.Newer);
                pcTimeCompareLabel.ForeColor = sNewerColor;

                deviceTimeCompareLabel.Text = string.Format("({0})", Strings.Older);
                deviceTimeCompareLabel.ForeColor = sOlderColor;
            }
            else
            {
                // With equal dates, including both missing, no older/newer label is shown on
                // either side.
                pcTimeCompareLabel.Visible = false;
                deviceTimeCompareLabel.Visible = false;
            }
        }
        // 
        // UpdateParameterRowBackgroundColor
        // 
        private void UpdateParameterRowBackgroundColor(DataGridViewRow row)
        {
            var parameterAdapater = row.DataBoundItem as ParameterAdapter;

            if (parameterAdapater == null)
            {
                return;
            }

            if (parameterAdapater.BackColor != Color.Empty)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Style.BackColor = parameterAdapater.BackColor;
                }
            }
        }

        // 
        // CompareParameters
        // 
        private void CompareParameters(List<ParameterAdapter> parametersA, List<ParameterAdapter> parametersB)
        {
            // Map the property names for easy lookup
            var parameterMapA = new Dictionary<string, ParameterAdapter>();
            foreach (ParameterAdapter parameter in parametersA)
            {
                // Dictionary.Add throws if two parameters in one list share a name.
                parameterMapA.Add(parameter.Name, parameter);
            }

            Dictionary<string, ParameterAdapter> parameterMapB = new Dictionary<string, ParameterAdapter>();
            foreach (ParameterAdapter parameter in parametersB)
            {
                parameterMapB.Add(parameter.Name, parameter);
            }

            // Only names from the first list are visited. Every one of them must also be in the
            // second list, or the indexer on the next line throws KeyNotFoundException. Names
            // found only in the second list stay uncoloured.
            foreach (string key in parameterMapA.Keys)
            {
                ParameterAdapter paramA = parameterMapA[key];
                ParameterAdapter paramB = parameterMapB[key];

                // Compare values
                if (!paramA.Value.Equals(paramB.Value))
                {
                    // Color the differences
                    if (paramA.NoCRC && paramB.NoCRC)
                    {
                        paramA.BackColor = paramB.BackColor = sSmallDiffColor;
                    }
                    else
                    {
                        paramA.BackColor = paramB.BackColor = sDiffColor;
                    }
                }
            }
        }
        // 
        // CompareComponents
        // 
        private void CompareComponents(List<ComponentAdapter> componentsA, List<ComponentAdapter> componentsB)
        {
            var mapA = new Dictionary<DeviceTypes.LogId, ComponentAdapter>();
            foreach (ComponentAdapter component in componentsA)
            {
                mapA.Add(component.Id, component);
            }

            Dictionary<DeviceTypes.LogId, ComponentAdapter> mapB = new Dictionary<DeviceTypes.LogId, ComponentAdapter>();
            foreach (ComponentAdapter component in componentsB)
            {
                mapB.Add(component.Id, component);
            }

            // Components only in the first project
            IEnumerable<DeviceTypes.LogId> searchOnlyA = mapA.Keys.Where(a => !mapB.ContainsKey(a));

            foreach (var k in searchOnlyA)
            {
                mapA[k].BackColor = sOneProjectOnlyColor;
                // Appended without a separator. Components that exist on both sides never reach
                // this line, so their Comment is still empty when the mismatch lines are added
                // below.
                mapA[k].Comment += Strings.ComparisonOnlyThisProject;
            }

            // Components only in the second project
            IEnumerable<DeviceTypes.LogId> searchOnlyB = mapB.Keys.Where(b => !mapA.ContainsKey(b));

            foreach (var k in searchOnlyB)
            {
                mapB[k].BackColor = sOneProjectOnlyColor;
                mapB[k].Comment += Strings.ComparisonOnlyThisProject;
            }

            // Compare existing
            IEnumerable<DeviceTypes.LogId> existing = mapA.Keys.Where(a => mapB.ContainsKey(a));

            foreach (DeviceTypes.LogId k in existing)
            {
                ComponentAdapter componentAdapterA = mapA[k];
                ComponentAdapter componentAdapterB = mapB[k];
                DeviceComponent componentA = componentAdapterA.Component;
                DeviceComponent componentB = componentAdapterB.Component;

                var commentsA = new List<string>();
                var commentsB = new List<string>();

                // Compare only properties that can be changed
                string aName = componentA.Name == null ? string.Empty : componentA.Name;
                string bName = componentB.Name == null ? string.Empty : componentB.Name;
                if (!aName.Equals(bName))
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sSmallDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchName, aName, bName);
                }

                string aComment = componentA.Comment == null ? string.Empty : componentA.Comment;
                string bComment = componentB.Comment == null ? string.Empty : componentB.Comment;
                if (!aComment.Equals(bComment))
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sSmallDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchComment, aComment, bComment);
                }

                if (componentA.AlarmIndicationStatus != componentB.AlarmIndicationStatus)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sSmallDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchAlarmIndicationStatus, componentA.AlarmIndicationStatus, componentB.AlarmIndicationStatus);
                }

                if (componentA.Level != componentB.Level)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sSmallDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchLevel, componentA.Level, componentB.Level);
                }

                // Software versions count as different only when both sides have one. A blank
                // version on either side skips the check.
                if (!string.IsNullOrEmpty(componentA.SoftwareVersion) &&
                    !string.IsNullOrEmpty(componentB.SoftwareVersion) &&
                     !componentA.SoftwareVersion.Equals(componentB.SoftwareVersion))
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sSmallDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchSoftwareVersion, componentA.SoftwareVersion, componentB.SoftwareVersion);
                }

                // The checks from here on use sDiffColor. Because every sSmallDiffColor check runs
                // earlier, any serious mismatch wins. For example, if a component differs in both
                // Name and PhysicalId, it ends up coloured sDiffColor.
                if (componentA.PhysicalId != componentB.PhysicalId)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchPhysicalID, componentA.PhysicalId, componentB.PhysicalId);
                }

                // Compare new and removed stuff
                if (componentA.Parent == null && componentB.Parent != null ||
                    componentA.Parent != null && componentB.Parent == null ||
                    componentA.Parent != null && componentB.Parent != null && componentA.Parent.Id != componentB.Parent.Id)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA,
                                      commentsB,
                                      Strings.ComparisonMismatchParent,
                                      componentA.Parent == null ? Strings.NoParent : componentA.Parent.FullName,
                                      componentB.Parent == null ? Strings.NoParent : componentB.Parent.FullName);
                }

                // Zones follow the same rule as parents: a zone on only one side, or two zones
                // with different Ids, is a mismatch. The tooltip shows zone names.
                if (componentA.Zone == null && componentB.Zone != null ||
                    componentA.Zone != null && componentB.Zone == null ||
                    componentA.Zone != null && componentB.Zone != null && componentA.Zone.Id != componentB.Zone.Id)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA,
                                      commentsB,
                                      Strings.ComparisonMismatchZone,
                                      componentA.Zone == null ? Strings.NoZone : componentA.Zone.Name,
                                      componentB.Zone == null ? Strings.NoZone : componentB.Zone.Name);
                }

                if (componentA.TypeCode != componentB.TypeCode)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchType, DisplayComponent.GetTypeName(componentA), DisplayComponent.GetTypeName(componentB));
                }

                // Alarm groups are compared only when both sides have a value; a missing value on
                // either side is not reported. The same rule applies to the central alarm groups
                // below.
                if (componentA.AlarmGroups != null && componentB.AlarmGroups != null && (ushort)componentA.AlarmGroups != (ushort)componentB.AlarmGroups)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchAlarmGroups, componentA.AlarmGroups, componentB.AlarmGroups);
                }

                if (componentA.AlarmGroupsCentral != null && componentB.AlarmGroupsCentral != null && (ushort)componentA.AlarmGroupsCentral != (ushort)componentB.AlarmGroupsCentral)
                {
                    componentAdapterA.BackColor = componentAdapterB.BackColor = sDiffColor;
                    AddCompareComment(commentsA, commentsB, Strings.ComparisonMismatchAlarmGroupsCentral, componentA.AlarmGroupsCentral, componentB.AlarmGroupsCentral);
                }

                // The lines are joined with newlines so the tooltip lists one mismatch per line.
                // No separator is placed in front of the joined text.
                componentAdapterA.Comment += string.Join("\n", commentsA);
                componentAdapterB.Comment += string.Join("\n", commentsB);
            }
        }

        /// <summary>
        /// Writes the same mismatch into both tooltips with the values swapped, so each side reads
        /// its own value first. For example, names "A" and "B" put ("Name", "A", "B") on the first
        /// side and ("Name", "B", "A") on the second.
        /// </summary>
        private void AddCompareComment(List<string> commentListA, List<string> commentListB, string property, object valueA, object valueB)
        {
            commentListA.Add(string.Format(Strings.ComparisonMismatchFormat, property, valueA, valueB));
            commentListB.Add(string.Format(Strings.ComparisonMismatchFormat, property, valueB, valueA));
        }

        // 
        // GenerateComponentAdapterList
        // 
        private List<ComponentAdapter> GenerateComponentAdapterList(DeviceComponentList componentList)
        {
            // Keyed on the component objects themselves. The same object must not appear twice in
            // the list, or Add throws.
            var map = new Dictionary<DeviceComponent, ComponentAdapter>();
            var componentAdapters = new List<ComponentAdapter>();

            foreach (var component in (IEnumerable<TELVENIA.Device.Component>)componentList)
            {
                var componentAdapter = new ComponentAdapter(component);
                map.Add(component, componentAdapter);
                componentAdapters.Add(componentAdapter);
            }

            foreach (var component in (IEnumerable<TELVENIA.Device.Component>)componentList)
            {
                if (component.Parent != null)
                {
                    ComponentAdapter componentAdapter = map[component];
                    // The parent must belong to the same component list; otherwise the lookup
                    // throws KeyNotFoundException.
                    ComponentAdapter parentAdapter = map[(DeviceComponent)component.Parent];
                    componentAdapter.Parent = parentAdapter;
                }
            }

            return componentAdapters;
        }
        // 
        // GenerateComponentAdapterBindingSource
        // 
        private BindingSource GenerateComponentAdapterBindingSource(List<ComponentAdapter> componentAdapters)
        {
            var bindingSource = new BindingSource();
            // The tree receives the list through a BindingSource rather than the List itself.
            bindingSource.DataSource = componentAdapters;
            return bindingSource;
        }

        // 
        // deviceComponentsTree_MouseWheel
        // 
        private void deviceComponentsTree_MouseWheel(object sender, MouseEventArgs e)
        {
            // After the wheel moves the right tree, the left tree is set to the same scroll
            // position. The handler below does the reverse.
            pcComponentsTree.SetScrollPosition(deviceComponentsTree.GetScrollPosition());
        }
        // 
        // pcComponentsTree_MouseWheel
        // 
        private void pcComponentsTree_MouseWheel(object sender, MouseEventArgs e)
        {
            deviceComponentsTree.SetScrollPosition(pcComponentsTree.GetScrollPosition());
        }

        // 
        // deviceParameterGridView_Scroll
        // 
        private void deviceParameterGridView_Scroll(object sender, ScrollEventArgs e)
        {
            // The inequality guard stops the two grids from endlessly re-triggering each other's
            // Scroll handlers. Both grids are matched by row index, which lines up only while both
            // sides list the same parameters in the same order.
            if (pcParameterGridView.FirstDisplayedScrollingRowIndex != deviceParameterGridView.FirstDisplayedScrollingRowIndex)
            {
                pcParameterGridView.FirstDisplayedScrollingRowIndex = deviceParameterGridView.FirstDisplayedScrollingRowIndex;
            }
        }
        // 
        // pcParameterGridView_Scroll
        // 
        private void pcParameterGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (pcParameterGridView.FirstDisplayedScrollingRowIndex != deviceParameterGridView.FirstDisplayedScrollingRowIndex)
            {
                deviceParameterGridView.FirstDisplayedScrollingRowIndex = pcParameterGridView.FirstDisplayedScrollingRowIndex;
            }
        }
        // 
        // GenerateVisibleParameterAdapterList
        // 
        private List<ParameterAdapter> GenerateVisibleParameterAdapterList(List<QuaraTro.Properties.PropertySpec> parameters)
        {
            var properties = new List<QuaraTro.Properties.PropertySpec>();

            foreach (var parameter in parameters)
            {
                // Check project specific parameters for invisible ones
                var deviceParameter = parameter as DeviceParameter.DeviceParameter;
                if (deviceParameter != null)
                {
                    // A device parameter is dropped if any of its needed features is missing from
                    // Program.GetFeatures(). An empty feature list passes, because All returns
                    // true on an empty sequence. The CRC part is the same condition that sets
                    // NoCRC, so device parameters that would be flagged NoCRC never get this far.
                    if (!deviceParameter.NeededFeatures.All(f => Program.GetFeatures().Contains(f)) ||
                        (deviceParameter.SyncPolicy & DeviceParameter.Attributes.SyncPolicyAttribute.SyncPolicyEnum.CRCInclude) == 0 ||
                        (deviceParameter.SyncPolicy & DeviceParameter.Attributes.SyncPolicyAttribute.SyncPolicyEnum.CRCExclude) > 0)
                    {
                        continue;
                    }
                }

                // PIN parameters are never listed.
                if (parameter is DeviceParameter.System.PIN)
                {
                    continue;
                }

                // Inside this loop, continue moves on to the next attribute, not the next
                // parameter. The parameter is added once for each VisibilityAttribute that passes.
                // A parameter with no VisibilityAttribute is never added.
                foreach (var attribute in parameter.Attributes.OfType<DeviceParameter.Attributes.VisibilityAttribute>())
                {
                    switch (attribute.Visibility)
                    {
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.HomeHidden:
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly:
                            // Home-hidden levels are hidden only for a home user who is not an
                            // admin.
                            if (Program.IsHome && !Program.IsAdmin)
                            {
                                continue;
                            }
                            break;
                        // Admin and Debug levels are shown to admins only.
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.Admin:
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.Debug:
                            if (!Program.IsAdmin)
                            {
                                continue;
                            }
                            break;
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.Full:
                            break;
                        case DeviceParameter.Attributes.VisibilityAttribute.VisibilityEnum.Never:
                            continue;
                    }

                    properties.Add(parameter);
                }
            }

            // Sorting happens before wrapping, so the row order follows the PropertySpec comparer.
            // This keeps matching names on the same row index on both sides.
            properties.Sort(QuaraTro.Properties.PropertySpec.AlphabeticalComparisonByCategoryAndName);
            return properties.Select(p => new ParameterAdapter(p)).ToList();
        }
        // 
        // GenerateParameterAdapterBindingSource
        // 
        private BindingSource GenerateParameterAdapterBindingSource(List<ParameterAdapter> parameterAdapters)
        {
            var bindingSource = new BindingSource();
            bindingSource.DataSource = parameterAdapters;
            return bindingSource;
        }
        // 
        // deviceTabs_SelectedIndexChanged
        // 
        private void deviceTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // As with the grid scrolling, the guard ends the round trip: setting one SelectedIndex
            // fires the other handler, which then sees equal indices and stops.
            if (pcTabs.SelectedIndex != deviceTabs.SelectedIndex)
            {
                pcTabs.SelectedIndex = deviceTabs.SelectedIndex;
            }
        }
        // 
        // pcTabs_SelectedIndexChanged
        // 
        private void pcTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pcTabs.SelectedIndex != deviceTabs.SelectedIndex)
            {
                deviceTabs.SelectedIndex = pcTabs.SelectedIndex;
            }
        }

        // 
        // deviceComponentsTree_Scroll
        // 
        private void deviceComponentsTree_Scroll(object sender, ScrollEventArgs e)
        {
            // The new value from the scroll-bar event is copied straight to the other tree,
            // without a guard.
            pcComponentsTree.SetScrollPosition(e.NewValue);
        }

        // 
        // pcComponentsTree_Scroll
        // 
        private void pcComponentsTree_Scroll(object sender, ScrollEventArgs e)
        {
            deviceComponentsTree.SetScrollPosition(e.NewValue);
        }
        // 
        // GetSelectedProject
        // 
        public SelectedProject GetSelectedProject()
        {
            return mSelectedProject;
        }
        // 
        // usePCProjectButton_Click
        // 
        private void usePCProjectButton_Click(object sender, EventArgs e)
        {
            // Asks for confirmation only when the left project is older than the right one.
            // Unknown dates count as MinValue here too.
            if (mLeftProject.FileDate < mRightProject.FileDate)
            {
                // Both No and Cancel leave the dialog open with nothing selected.
                DialogResult dialogResult = MessageBox.Show(Strings.WarningConfirmLoadOlderData, this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dialogResult != DialogResult.Yes)
                {
                    return;
                }
            }

            mSelectedProject = SelectedProject.PC;
            // Setting DialogResult to OK lets the caller tell a real choice apart from a cancel.
            DialogResult = DialogResult.OK;
            Close();
        }
        // 
        // useDeviceProjectButton_Click
        // 
        private void useDeviceProjectButton_Click(object sender, EventArgs e)
        {
            // The mirror of the left button: a confirmation is needed when the right project is
            // older.
            if (mLeftProject.FileDate > mRightProject.FileDate)
            {
                DialogResult dialogResult = MessageBox.Show(Strings.WarningConfirmLoadOlderData, this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dialogResult != DialogResult.Yes)
                {
                    return;
                }
            }

            mSelectedProject = SelectedProject.Device;
            DialogResult = DialogResult.OK;
            Close();
        }
        // 
        // cancelButton_Click
        // 
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Clears any earlier value before closing, so the caller sees None.
            mSelectedProject = SelectedProject.None;
            DialogResult = DialogResult.Cancel;
            Close();
        }
        // 
        // pcParameterGridView_RowPrePaint
        // 
        private void pcParameterGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Row colours are applied just before each row is painted. This keeps them in place
            // when rows are redrawn after scrolling or re-sorting.
            UpdateParameterRowBackgroundColor(pcParameterGridView.Rows[e.RowIndex]);
        }
        // 
        // deviceParameterGridView_RowPrePaint
        // 
        private void deviceParameterGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            UpdateParameterRowBackgroundColor(deviceParameterGridView.Rows[e.RowIndex]);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, then lets Form dispose the controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-managed controls. The trees sit on the first page of each tab control and the
        /// grids on the second page.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayout;
        private DataTreeView pcComponentsTree;
        private DataTreeView deviceComponentsTree;
        private Label leftProjectLabel;
        private Label rightProjectLabel;
        private Button cancelButton;
        private Button useLeftProjectButton;
        private Button useRightProjectButton;
        private Label rightTimeLabel;
        private Label leftTimeLabel;
        private FlowLayoutPanel deviceFlowPanel;
        private Label deviceTimeCompareLabel;
        private FlowLayoutPanel pcFlowPanel;
        private Label pcTimeCompareLabel;
        private Label descriptionLabel;
        private TabControl pcTabs;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabControl deviceTabs;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private System.Windows.Forms.DataGridView pcParameterGridView;
        private System.Windows.Forms.DataGridView deviceParameterGridView;
        private DataGridViewTextBoxColumn paramCol;
        private DataGridViewTextBoxColumn valueCol;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        /// <summary>
        /// Designer layout code. The trees bind by name to the ComponentAdapter members BackColor,
        /// FullName, Icon, Parent, Comment and Id. The grid columns bind to Name and Value on
        /// ParameterAdapter. Renaming any of those properties breaks the binding. The button Click
        /// handlers are wired here, not in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectComparisonForm));
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.useLeftProjectButton = new System.Windows.Forms.Button();
            this.useRightProjectButton = new System.Windows.Forms.Button();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.pcTabs = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.pcParameterGridView = new System.Windows.Forms.DataGridView();
            this.paramCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.deviceTabs = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.deviceParameterGridView = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pcFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.leftTimeLabel = new System.Windows.Forms.Label();
            this.pcTimeCompareLabel = new System.Windows.Forms.Label();
            this.leftProjectLabel = new System.Windows.Forms.Label();
            this.deviceFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.rightTimeLabel = new System.Windows.Forms.Label();
            this.deviceTimeCompareLabel = new System.Windows.Forms.Label();
            this.rightProjectLabel = new System.Windows.Forms.Label();
            this.pcComponentsTree = new QuaraTro.Controls.DataTreeView();
            this.deviceComponentsTree = new QuaraTro.Controls.DataTreeView();
            this.tableLayout.SuspendLayout();
            this.pcTabs.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcParameterGridView)).BeginInit();
            this.deviceTabs.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deviceParameterGridView)).BeginInit();
            this.pcFlowPanel.SuspendLayout();
            this.deviceFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayout
            // 
            resources.ApplyResources(this.tableLayout, "tableLayout");
            this.tableLayout.Controls.Add(this.cancelButton, 1, 5);
            this.tableLayout.Controls.Add(this.useLeftProjectButton, 0, 4);
            this.tableLayout.Controls.Add(this.useRightProjectButton, 1, 4);
            this.tableLayout.Controls.Add(this.descriptionLabel, 0, 0);
            this.tableLayout.Controls.Add(this.pcTabs, 0, 3);
            this.tableLayout.Controls.Add(this.deviceTabs, 1, 3);
            this.tableLayout.Controls.Add(this.pcFlowPanel, 0, 2);
            this.tableLayout.Controls.Add(this.leftProjectLabel, 0, 1);
            this.tableLayout.Controls.Add(this.deviceFlowPanel, 1, 2);
            this.tableLayout.Controls.Add(this.rightProjectLabel, 1, 1);
            this.tableLayout.Name = "tableLayout";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // useLeftProjectButton
            // 
            resources.ApplyResources(this.useLeftProjectButton, "useLeftProjectButton");
            this.useLeftProjectButton.Name = "useLeftProjectButton";
            this.useLeftProjectButton.UseVisualStyleBackColor = true;
            this.useLeftProjectButton.Click += new System.EventHandler(this.usePCProjectButton_Click);
            // 
            // useRightProjectButton
            // 
            resources.ApplyResources(this.useRightProjectButton, "useRightProjectButton");
            this.useRightProjectButton.Name = "useRightProjectButton";
            this.useRightProjectButton.UseVisualStyleBackColor = true;
            this.useRightProjectButton.Click += new System.EventHandler(this.useDeviceProjectButton_Click);
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.tableLayout.SetColumnSpan(this.descriptionLabel, 2);
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // pcTabs
            // 
            resources.ApplyResources(this.pcTabs, "pcTabs");
            this.pcTabs.Controls.Add(this.tabPage1);
            this.pcTabs.Controls.Add(this.tabPage2);
            this.pcTabs.Name = "pcTabs";
            this.pcTabs.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pcComponentsTree);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.pcParameterGridView);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // pcParameterGridView
            // 
            this.pcParameterGridView.AllowUserToAddRows = false;
            this.pcParameterGridView.AllowUserToDeleteRows = false;
            this.pcParameterGridView.AllowUserToOrderColumns = true;
            this.pcParameterGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.pcParameterGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.paramCol,
            this.valueCol});
            resources.ApplyResources(this.pcParameterGridView, "pcParameterGridView");
            this.pcParameterGridView.Name = "pcParameterGridView";
            this.pcParameterGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.pcParameterGridView_RowPrePaint);
            // 
            // paramCol
            // 
            this.paramCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.paramCol.DataPropertyName = "Name";
            resources.ApplyResources(this.paramCol, "paramCol");
            this.paramCol.Name = "paramCol";
            this.paramCol.ReadOnly = true;
            // 
            // valueCol
            // 
            this.valueCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.valueCol.DataPropertyName = "Value";
            resources.ApplyResources(this.valueCol, "valueCol");
            this.valueCol.Name = "valueCol";
            this.valueCol.ReadOnly = true;
            // 
            // deviceTabs
            // 
            resources.ApplyResources(this.deviceTabs, "deviceTabs");
            this.deviceTabs.Controls.Add(this.tabPage3);
            this.deviceTabs.Controls.Add(this.tabPage4);
            this.deviceTabs.Name = "deviceTabs";
            this.deviceTabs.SelectedIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.deviceComponentsTree);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.deviceParameterGridView);
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // deviceParameterGridView
            // 
            this.deviceParameterGridView.AllowUserToAddRows = false;
            this.deviceParameterGridView.AllowUserToDeleteRows = false;
            this.deviceParameterGridView.AllowUserToOrderColumns = true;
            this.deviceParameterGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.deviceParameterGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            resources.ApplyResources(this.deviceParameterGridView, "deviceParameterGridView");
            this.deviceParameterGridView.Name = "deviceParameterGridView";
            this.deviceParameterGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.deviceParameterGridView_RowPrePaint);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Value";
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // pcFlowPanel
            // 
            resources.ApplyResources(this.pcFlowPanel, "pcFlowPanel");
            this.pcFlowPanel.Controls.Add(this.leftTimeLabel);
            this.pcFlowPanel.Controls.Add(this.pcTimeCompareLabel);
            this.pcFlowPanel.Name = "pcFlowPanel";
            // 
            // leftTimeLabel
            // 
            resources.ApplyResources(this.leftTimeLabel, "leftTimeLabel");
            this.leftTimeLabel.Name = "leftTimeLabel";
            // 
            // pcTimeCompareLabel
            // 
            resources.ApplyResources(this.pcTimeCompareLabel, "pcTimeCompareLabel");
            this.pcTimeCompareLabel.Name = "pcTimeCompareLabel";
            // 
            // leftProjectLabel
            // 
            resources.ApplyResources(this.leftProjectLabel, "leftProjectLabel");
            this.leftProjectLabel.Name = "leftProjectLabel";
            // 
            // deviceFlowPanel
            // 
            resources.ApplyResources(this.deviceFlowPanel, "deviceFlowPanel");
            this.deviceFlowPanel.Controls.Add(this.rightTimeLabel);
            this.deviceFlowPanel.Controls.Add(this.deviceTimeCompareLabel);
            this.deviceFlowPanel.Name = "deviceFlowPanel";
            // 
            // rightTimeLabel
            // 
            resources.ApplyResources(this.rightTimeLabel, "rightTimeLabel");
            this.rightTimeLabel.Name = "rightTimeLabel";
            // 
            // deviceTimeCompareLabel
            // 
            resources.ApplyResources(this.deviceTimeCompareLabel, "deviceTimeCompareLabel");
            this.deviceTimeCompareLabel.Name = "deviceTimeCompareLabel";
            // 
            // rightProjectLabel
            // 
            resources.ApplyResources(this.rightProjectLabel, "rightProjectLabel");
            this.rightProjectLabel.Name = "rightProjectLabel";
            // 
            // pcComponentsTree
            // 
            this.pcComponentsTree.BackColorMember = "BackColor";
            this.pcComponentsTree.ColorNodes = true;
            this.pcComponentsTree.DisplayMember = "FullName";
            resources.ApplyResources(this.pcComponentsTree, "pcComponentsTree");
            this.pcComponentsTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.pcComponentsTree.ForeColorMember = null;
            this.pcComponentsTree.IconMember = "Icon";
            this.pcComponentsTree.Name = "pcComponentsTree";
            this.pcComponentsTree.ParentMember = "Parent";
            this.pcComponentsTree.ShowNodeToolTips = true;
            this.pcComponentsTree.Sorted = true;
            this.pcComponentsTree.ToolTipMember = "Comment";
            this.pcComponentsTree.ValueMember = "Id";
            // 
            // deviceComponentsTree
            // 
            this.deviceComponentsTree.BackColorMember = "BackColor";
            this.deviceComponentsTree.ColorNodes = true;
            this.deviceComponentsTree.DisplayMember = "FullName";
            resources.ApplyResources(this.deviceComponentsTree, "deviceComponentsTree");
            this.deviceComponentsTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.deviceComponentsTree.ForeColorMember = null;
            this.deviceComponentsTree.IconMember = "Icon";
            this.deviceComponentsTree.Name = "deviceComponentsTree";
            this.deviceComponentsTree.ParentMember = "Parent";
            this.deviceComponentsTree.ShowNodeToolTips = true;
            this.deviceComponentsTree.Sorted = true;
            this.deviceComponentsTree.ToolTipMember = "Comment";
            this.deviceComponentsTree.ValueMember = "Id";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayout);
            this.Name = "ProjectComparisonForm";
            this.tableLayout.ResumeLayout(false);
            this.tableLayout.PerformLayout();
            this.pcTabs.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pcParameterGridView)).EndInit();
            this.deviceTabs.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.deviceParameterGridView)).EndInit();
            this.pcFlowPanel.ResumeLayout(false);
            this.pcFlowPanel.PerformLayout();
            this.deviceFlowPanel.ResumeLayout(false);
            this.deviceFlowPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
