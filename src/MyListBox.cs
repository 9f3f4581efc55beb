namespace EldaVan {
    using System.Windows.Forms;

    public class MyListBox : ListBox
    {
        public new object DataSource {
            set {
                base.DataSource = value;
                ((WallAbsorberAssociations)value).PropertyChanged += this.DataSource_PropertyChanged;
            }
        }

        /// <summary>
        /// Refreshing clears the selection, so the selected indices are copied first and restored
        /// after the items are redrawn.
        /// </summary>
        private void DataSource_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            var z = new int[this.SelectedIndices.Count];
            this.SelectedIndices.CopyTo(z, 0);
            this.RefreshItems();
            this.ClearSelected();

            foreach (var index in z) this.SelectedIndices.Add(index);
        }
    }
}
