/*
 * Shows absorber database entries in a searchable, read-only grid. Entries load from a fixed file
 * name when the form loads, or from a file picked in a dialog. Each key released in the search box
 * rebuilds the row filter of the table's DataView. Plain keys typed in the grid are forwarded to
 * the search box with SendKeys, while a double-click or Enter raises AbsorbentDoubleClickedEvent
 * with the row's hidden "entry" value. Close only hides the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EldaVan
{
    public class FormAbsorberDatabase : Form
    {
        private BetterTextBox textBoxSearch;
        private BetterDataGridView dataGridView1;
        private Button buttonLoadAbsorptionDatabase;
        private Label label1;
        private Button buttonFixRows;
        private Label labelResultCount;
        private Button buttonClose;
        /// <summary>
        /// Static, so it is shared by all instances; each load click disposes it and creates a new
        /// one.
        /// </summary>
        private static OpenFileDialog _openAbsorptionTextFileDialog;
        private AbsorberDatabase _absorberDatabase;
        private DataView _myView;
        private DataTable _table;
        /// <summary>
        /// Set by dataGridView1_KeyDown for a plain key and cleared by dataGridView1_KeyPress once
        /// it has forwarded that key's character.
        /// </summary>
        private bool _considerSend;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new BetterDataGridView();
            this.buttonLoadAbsorptionDatabase = new Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonFixRows = new System.Windows.Forms.Button();
            this.labelResultCount = new Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.textBoxSearch = new BetterTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(12, 38);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(812, 164);
            this.dataGridView1.StandardTab = true;
            this.dataGridView1.TabIndex = 6;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
            this.dataGridView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dataGridView1_KeyPress);
            // 
            // buttonLoadAbsorptionDatabase
            // 
            this.buttonLoadAbsorptionDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLoadAbsorptionDatabase.Location = new System.Drawing.Point(12, 208);
            this.buttonLoadAbsorptionDatabase.Name = "buttonLoadAbsorptionDatabase";
            this.buttonLoadAbsorptionDatabase.Size = new System.Drawing.Size(209, 23);
            this.buttonLoadAbsorptionDatabase.TabIndex = 8;
            this.buttonLoadAbsorptionDatabase.Text = "&Load Another Absorption Text File";
            this.buttonLoadAbsorptionDatabase.UseVisualStyleBackColor = true;
            this.buttonLoadAbsorptionDatabase.Click += new System.EventHandler(this.ButtonLoadAbsorptionTextFileClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(200)))), ((int)(((byte)(170)))));
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "&Type to search:";
            // 
            // buttonFixRows
            // 
            this.buttonFixRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonFixRows.Location = new System.Drawing.Point(227, 208);
            this.buttonFixRows.Name = "buttonFixRows";
            this.buttonFixRows.Size = new System.Drawing.Size(75, 23);
            this.buttonFixRows.TabIndex = 9;
            this.buttonFixRows.Text = "Fix ro&ws";
            this.buttonFixRows.UseVisualStyleBackColor = true;
            this.buttonFixRows.Click += new System.EventHandler(this.buttonFixRows_Click);
            // 
            // labelResultCount
            // 
            this.labelResultCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelResultCount.AutoSize = true;
            this.labelResultCount.Location = new System.Drawing.Point(776, 15);
            this.labelResultCount.Name = "labelResultCount";
            this.labelResultCount.Size = new System.Drawing.Size(29, 13);
            this.labelResultCount.TabIndex = 11;
            this.labelResultCount.Text = "NaN";
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
            )));
            this.buttonClose.Location = new System.Drawing.Point(749, 208);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 12;
            this.buttonClose.Text = "&Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSearch.Location = new System.Drawing.Point(99, 12);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(671, 20);
            this.textBoxSearch.TabIndex = 4;
            this.textBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSearch_KeyDown);
            this.textBoxSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TextBoxSearchKeyUp);
            // 
            // FormAbsorberDatabase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(187)))), ((int)(((byte)(160)))));
            this.ClientSize = new System.Drawing.Size(836, 243);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelResultCount);
            this.Controls.Add(this.buttonFixRows);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.buttonLoadAbsorptionDatabase);
            this.MinimumSize = new System.Drawing.Size(402, 116);
            this.Name = "FormAbsorberDatabase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Database Materials";
            this.Load += new System.EventHandler(this.FormDatabaseMaterials_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components = null;

        public FormAbsorberDatabase()
        {
            InitializeComponent();
        }

        private void OpenAbsorptionTextFileDialogFileOk(object sender, CancelEventArgs e)
        {
            if (_openAbsorptionTextFileDialog == null)
                return;
            LoadAbsorptionDatabaseAndPrepareDatagridview(_openAbsorptionTextFileDialog.FileName);
        }

        /// <summary>
        /// Returns early when the database is null or empty, and the table and view from any
        /// earlier load stay in place. NamesTypesArray supplies name and type pairs for the
        /// columns.
        /// </summary>
        private void LoadAbsorptionDatabaseAndPrepareDatagridview(string filename)
        {
            _absorberDatabase = new AbsorberDatabase(filename);
            if (_absorberDatabase.Database == null || 0 >= _absorberDatabase.Database.Count)
                return;
            _table = new DataTable();
            foreach (object[] column in AbsorberDatabaseEntry.NamesTypesArray())
            {
                _table.Columns.Add((string)column[0], (Type)column[1]);
            }
            DataSet set = new DataSet();
            set.Tables.Add(_table);

            foreach (AbsorberDatabaseEntry entry in _absorberDatabase.Database)
            {
                // The assignment expression yields the entry's object array, which Rows.Add takes
                // as the row values.
                _table.Rows.Add(_table.NewRow().ItemArray = entry.ToArray());
            }

            _table.AcceptChanges();
            dataGridView1.CellToolTipTextNeeded += DataGridView1OnCellToolTipTextNeeded;
            _myView = _table.DefaultView;
            dataGridView1.DataSource = _myView;
            // The "entry" column holds the entry object for the selection handlers, so it is
            // hidden rather than removed.
            var dataGridViewColumn = dataGridView1.Columns["entry"];
            if (dataGridViewColumn != null) dataGridViewColumn.Visible = false;
            dataGridView1.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            var gridViewColumn = dataGridView1.Columns["Description"];
            if (gridViewColumn != null)
                gridViewColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private void DataGridView1OnCellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (0 > e.RowIndex || e.RowIndex >= dataGridView1.RowCount) return;
            DataGridViewRow row = dataGridView1.Rows[e.RowIndex];
            // The tooltip reads cell 4, so a row needs at least five cells.
            if (4 >= row.Cells.Count) return;
            string s = row.Cells[4].Value.ToString();
            var wrappedText = WordWrapText.WrapTextDefault(s);
            // Joins the wrapped lines with newlines to form a multi-line tooltip.
            e.ToolTipText = wrappedText.Aggregate((aggregate, line) => aggregate + Environment.NewLine + line);
        }

        /// <summary>
        /// Each space-separated word becomes one parenthesized clause, ANDed with the others. For
        /// example, "wood 12" gives (Description LIKE '%wood%') AND (Description LIKE '%12%' OR ID
        /// = '12').
        /// </summary>
        private void TextBoxSearchKeyUp(object sender, KeyEventArgs e)
        {
            if (_myView == null)
                return;

            string filterString = string.Empty;
            string[] words = textBoxSearch.Text.Split(' ');

            foreach (var word in words)
            {
                // A word holding a quote would break the quoted filter literal, so it is left out
                // of the filter.
                if (word.IndexOfAny(new[] { '\'', '"' }) > -1)
                    continue;

                if (filterString.Length != 0) filterString += " AND ";
                filterString += "(";

                // Brackets wrap each [, ], * and % so LIKE matches it literally, e.g. "50%"
                // becomes "50[%]".
                string escapedWord = Regex.Replace(word, @"[\[\]\*%]", "[$0]");
                filterString += string.Format("Description LIKE '%{0}%'", escapedWord);

                int i;
                // The parsed number is used, so "007" matches ID = '7'.
                if (Int32.TryParse(word, out i))
                    filterString += string.Format(" OR ID = '{0}'", i);

                filterString += ")";
            }

            _myView.RowFilter = filterString;
            labelResultCount.Text = _myView.Count.ToString();
        }

        private void buttonFixRows_Click(object sender, System.EventArgs e)
        {
            dataGridView1.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCells);
        }

        internal delegate void AbsorbentSelectedDelegate(AbsorberDatabaseEntry entry);

        internal event AbsorbentSelectedDelegate AbsorbentDoubleClickedEvent; 

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the column header.
            if (e.RowIndex < 0)
                return;
            var entryCell = dataGridView1.Rows[e.RowIndex].Cells["entry"];
            var entry = (AbsorberDatabaseEntry)entryCell.Value;

            AbsorbentDoubleClickedEvent(entry);
        }

        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            Keys data = e.KeyData;

            // Shift pressed alone is ignored, so it doesn't set _considerSend.
            if (data == (Keys.ShiftKey | Keys.Shift))
            {
                return;
            }

            if (data == Keys.Back)
            {
                textBoxSearch.Focus();
                // Focus moves to the search box first, so the resent key edits the search text
                // there.
                SendKeys.SendWait("{BACKSPACE}");
                return;
            }

            if (data == (Keys.Control | Keys.Back))
            {
                textBoxSearch.Focus();
                // Ctrl+Shift+Left selects the previous word and Backspace deletes it.
                SendKeys.SendWait("^+{LEFT}{BACKSPACE}");
                return;
            }

            // Navigation keys are left to the grid to move the selection.
            if (data == Keys.Home || data == Keys.Left || data == Keys.End || data == Keys.Right || data == Keys.Up || data == Keys.Down)
            {
                return;
            }

            // Enter raises the event for the first selected row unless its entry cell holds
            // DBNull.
            if (data == Keys.Return)
            {
                if (dataGridView1.SelectedRows.Count < 1)
                    return;
                var entry = dataGridView1.SelectedRows[0].Cells["entry"].Value;
                if (entry != null && entry.GetType() != typeof(System.DBNull))
                    AbsorbentDoubleClickedEvent((AbsorberDatabaseEntry)entry);
                e.Handled = true;
                return;
            }

            if (e.Shift || e.Control || e.Alt)
            {
                return;
            }

            // The character is sent in KeyPress, because only that event carries the typed
            // character.
            _considerSend = true;
        }

        private void dataGridView1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_considerSend)
            {
                textBoxSearch.Focus();
                SendKeys.SendWait(e.KeyChar.ToString(CultureInfo.InvariantCulture));
                e.Handled = true;
                _considerSend = false;
            }
        }

        /// <summary>
        /// The FileOk handler loads the chosen file only after the dialog accepts it.
        /// </summary>
        private void ButtonLoadAbsorptionTextFileClick(object sender, EventArgs e)
        {
            if (_openAbsorptionTextFileDialog != null) _openAbsorptionTextFileDialog.Dispose();
            _openAbsorptionTextFileDialog = new OpenFileDialog
            {
                DefaultExt = ".LI8",
                CheckFileExists = true,
                Multiselect = false,
                Title = "Choose an absorption database text file"
            };
            _openAbsorptionTextFileDialog.FileOk += OpenAbsorptionTextFileDialogFileOk;
            _openAbsorptionTextFileDialog.ShowDialog();
        }

        private void FormDatabaseMaterials_Load(object sender, EventArgs e)
        {
            // A relative name, so it resolves against the current working directory.
            LoadAbsorptionDatabaseAndPrepareDatagridview("absorpsjonsdatabasen til lannerio MATERIAL-MC-jan2008.LI8");
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move focus to the grid and are resent there to move the selection.
            // Return only moves focus. SuppressKeyPress stops the key from reaching the text box.
            if (new[] { Keys.Up, Keys.Down, Keys.Return }.ToList().Contains(e.KeyData))
            {
                dataGridView1.Focus();
                if (e.KeyData == Keys.Up) SendKeys.SendWait("{UP}");
                if (e.KeyData == Keys.Down) SendKeys.SendWait("{DOWN}");
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }
    }
}
