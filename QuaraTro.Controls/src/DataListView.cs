using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
   /// <summary>
   /// List view in details mode that rebuilds all columns and rows on every list change of its
   /// binding source.
   /// </summary>
   public class DataListView : ListView
   {
      #region Private fields

      private readonly BindingSource _bindingSource;

      #endregion Private fields

      #region Constructor

      public DataListView()
      {
         _bindingSource = new BindingSource();
         View = View.Details;
         FullRowSelect = true;
         GridLines = true;
         _bindingSource.ListChanged += OnListChanged;
      }

      #endregion Constructor

      #region Public properties

      #region Databinding

      [AttributeProvider(typeof(IListSource))]
      public Object DataSource
      {
         get { return _bindingSource.DataSource; }
         set { _bindingSource.DataSource = value; }
      }

      [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof (System.Drawing.Design.UITypeEditor))]
      public string DataMember
      {
         get { return _bindingSource.DataMember; }
         set { _bindingSource.DataMember = value; }
      }

      #endregion Databinding

      #endregion Public properties

      #region Private methods

      private void OnListChanged(object sender, ListChangedEventArgs e)
      {
         SetColumnHeaders();

         SetValues();
      }

      private void SetColumnHeaders()
      {
         // Check that there's at least one element in the list.
         if (_bindingSource.List.Count > 0)
         {
            // Clear old column headers.
            Columns.Clear();

            // Get the properties of the first element in the list.
            object dataItem = _bindingSource.List[0];

            // Skip list-typed properties.
            foreach (PropertyDescriptor propDesc in TypeDescriptor.GetProperties(dataItem).Cast<PropertyDescriptor>().Where(prop => prop.PropertyType.GetInterface("IList") == null))
            {
               // Use "Value" as header for string properties.
               Columns.Add(propDesc.ComponentType == typeof (String) ? "Value" : propDesc.DisplayName);
            }
         }
      }

      private void SetValues()
      {
         // Rows are cleared even when the list is empty.
         Items.Clear();

         foreach (object dataItem in _bindingSource.List)
         {
            if (dataItem is string)
            {
               // Add string representation only.
               Items.Add((string) dataItem);
            }
            else if (TypeDescriptor.GetProperties(dataItem).Count == 0 && dataItem is ValueType)
            {
               // Handle for value types
               if (Columns.Count == 0)
               {
                  //Add Column Heading "Value"
                  Columns.Add("Value");
               }

               //Add the item to ListView.
               Items.Add(dataItem.ToString());
            }
            else
            {
               PropertyDescriptorCollection propDescCol = TypeDescriptor.GetProperties(dataItem);
               // Null property values leave a blank cell, so later values stay under their
               // column headers. List-typed properties are skipped, as for the headers.
               Items.Add(new ListViewItem(propDescCol.Cast<PropertyDescriptor>().Where(prop => prop.PropertyType.GetInterface("IList") == null).Select(propDesc => propDesc.GetValue(dataItem)).Select(o => o == null ? string.Empty : o.ToString()).ToArray()));
            }
         }
      }

      #endregion Private methods
   }
}
