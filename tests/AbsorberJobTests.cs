/*
 * Drives the absorber workflow through private fields and handlers of the main window. Each test
 * opens the sample room's wall file and then checks one part of it: Return on material rows opens
 * the absorber window, the search box filters the loaded database, Return on an entry pairs that
 * entry with the selected materials, and a newly loaded text file replaces the table and is kept
 * after the window closes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EldaVan.Tests
{
    /// <summary>The absorber jobs, through the main window and the absorber window.</summary>
    public class AbsorberJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own form, and Dispose
        /// releases it.
        /// </summary>
        readonly SakaForm _form = new SakaForm();
        readonly DataGridView _materials;

        public AbsorberJobTests()
        {
            Private.OpenWallFile(_form, "SampleRoom2_export.xml");
            _materials = Private.Get<DataGridView>(_form, "_gridAssoc");
        }

        public void Dispose() => _form.Dispose();

        FormAbsorberDatabase Window => Private.Get<FormAbsorberDatabase>(_form, "_absorberForm");

        DataView View => Private.Get<DataView>(Window, "_myView");

        /// <summary>
        /// The indexes are sorted so that the checks do not depend on the order SelectedRows
        /// returns them in.
        /// </summary>
        int[] Selected => _materials.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();

        void Search(string text)
        {
            Private.Get<TextBox>(Window, "textBoxSearch").Text = text;
            // Filtering runs from the key-up handler, so it is called directly after the text is
            // set.
            Private.Call(Window, "TextBoxSearchKeyUp", null, new KeyEventArgs(Keys.Space));
        }

        [Fact]
        public void ReturnOnMaterialRowsOpensTheLoadedDatabaseAndKeepsTheRows()
        {
            _materials.Rows[1].Selected = true;
            Private.Call(_form, "_gridAssoc_KeyPress", _materials, new KeyPressEventArgs('4'));
            Assert.Equal(new[] { 0, 1, 3 }, Selected);

            // Return must open the window and leave the three selected rows as they were, so the
            // grid must not also move to the next row.
            Private.Call(_materials, "OnKeyDown", new KeyEventArgs(Keys.Return));

            Assert.True(Window.Visible);
            Assert.Equal(new[] { 0, 1, 3 }, Selected);
            // 11 is the number of entries in the bundled database, the same count AbsorberTests
            // reads from the file directly.
            Assert.Equal(11, View.Count);
            var columns = Private.Get<DataGridView>(Window, "dataGridView1").Columns;
            Assert.Equal(new[] { "ID", "Coefficients", "Type", "Impedance model", "Description" },
                columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
            Assert.False(columns["entry"].Visible);
        }

        [Fact]
        public void TypingFiltersOnAllWordsAndOnTheExactId()
        {
            Private.Call(_form, "dataGridView1_CellDoubleClick", _materials, new DataGridViewCellEventArgs(1, 1));
            var count = Private.Get<Label>(Window, "labelResultCount");

            Search("1");
            // ID 10 is not in the result, so IDs are compared whole, not as substrings; 7 and 8
            // match through some other field.
            Assert.Equal(new[] { 1, 7, 8 }, View.Cast<DataRowView>().Select(r => (int)r["ID"]).OrderBy(i => i));
            Assert.Equal("3", count.Text);

            // Only one row contains all three words, including the word with an apostrophe.
            Search("10 wool it's");
            Assert.Equal(10, (int)View[0]["ID"]);
            Assert.Equal("1", count.Text);

            // Characters that a DataView filter treats specially give zero rows and do not raise
            // an error.
            Search("50% [board]*");
            Assert.Equal("0", count.Text);
        }

        [Fact]
        public void AnEntryPickedWithReturnIsPairedWithTheSelectedMaterials()
        {
            _materials.ClearSelection();
            _materials.Rows[1].Selected = true;
            _materials.Rows[3].Selected = true;
            Private.Call(_form, "ShowAbsorberForm");
            var entries = Private.Get<DataGridView>(Window, "dataGridView1");
            entries.Rows[5].Selected = true;

            Private.Call(Window, "dataGridView1_KeyDown", entries, new KeyEventArgs(Keys.Return));

            var absorbers = _materials.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Absorber"].Value as string).ToArray();
            // The entry at row 5 goes only to the selected rows 1 and 3, and the other rows keep a
            // null absorber.
            Assert.Equal(new[] { null, "d=Infinity, abs=0.35", null, "d=Infinity, abs=0.35" }, absorbers);
        }

        [Fact]
        public void AnotherFileLoadsWithoutItsMalformedEntryAndCloseKeepsTheTable()
        {
            var path = Path.GetTempFileName();
            // Of the three entries, the middle one has a malformed coefficient ("0.2x").
            File.WriteAllText(path, "21 Panel\n0.1 0.2 0.3 0.4 0.5 0.6 0.7 0.8\n\n22 Broken\n0.1 0.2x 0.3 0.4 0.5 0.6 0.7 0.8\n\n23 Lining\n0.5 0.4 0.3 0.2 0.1 0.1 0.1 0.1\n");
            Private.Call(_form, "ShowAbsorberForm");
            var window = Window;

            Private.Set(window, "_openAbsorptionTextFileDialog", new OpenFileDialog { FileName = path });
            Private.Call(window, "OpenAbsorptionTextFileDialogFileOk", null, null);
            File.Delete(path);
            // The 11 bundled entries are gone, so loading replaces the table. The malformed entry
            // 22 is dropped.
            Assert.Equal(new[] { 21, 23 }, View.Cast<DataRowView>().Select(r => (int)r["ID"]));

            // Close only hides the window, so the next ShowAbsorberForm shows the same instance
            // with its two rows.
            Private.Call(window, "buttonClose_Click", null, EventArgs.Empty);
            Assert.False(window.Visible);
            Private.Call(_form, "ShowAbsorberForm");
            Assert.Same(window, Window);
            Assert.True(window.Visible);
            Assert.Equal(2, View.Count);
        }
    }
}
