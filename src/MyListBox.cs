namespace EldaVan {
    using System.Windows.Forms;

    public class MyListBox : ListBox
    {
        public new object DataSource {
            set {
                if (base.DataSource != null)
                    ((WallAbsorberAssociations)base.DataSource).PropertyChanged -= this.DataSource_PropertyChanged;
                base.DataSource = value;
                if (value != null)
                    ((WallAbsorberAssociations)value).PropertyChanged += this.DataSource_PropertyChanged;
            }
        }

        /// <summary>
        /// Refreshing clears the selection, so the selected indices are copied first and restored
        /// after the items are redrawn, as far as the items still reach.
        /// </summary>
        private void DataSource_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            var z = new int[this.SelectedIndices.Count];
            this.SelectedIndices.CopyTo(z, 0);
            this.RefreshItems();
            this.ClearSelected();

            foreach (var index in z) if (index < this.Items.Count) this.SelectedIndices.Add(index);
        }
    }
}
