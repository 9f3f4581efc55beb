namespace EldaVan {
	public partial class SakaForm {
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.textBoxDebugOutput = new System.Windows.Forms.TextBox();
			this.buttonXML = new System.Windows.Forms.Button();
			this.buttonQuit = new System.Windows.Forms.Button();
			this.buttonIterate = new System.Windows.Forms.Button();
			this.pictureBoxZY = new System.Windows.Forms.PictureBox();
			this.buttonPrepare = new System.Windows.Forms.Button();
			this.checkBoxMur = new System.Windows.Forms.CheckBox();
			this.trackBarWeight = new System.Windows.Forms.TrackBar();
			this.trackBarSliceZ = new System.Windows.Forms.TrackBar();
			this.buttonReset = new System.Windows.Forms.Button();
			this.labelGeneration = new System.Windows.Forms.Label();
			this.radioButtonX = new System.Windows.Forms.RadioButton();
			this.radioButtonY = new System.Windows.Forms.RadioButton();
			this.radioButtonZ = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.trackBarSourceSPL = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonReadMics = new System.Windows.Forms.Button();
			this.labelFreeMem = new System.Windows.Forms.Label();
			this.buttonCreateExtent = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxLargestDim = new System.Windows.Forms.TextBox();
			this.buttonSetLargestDim = new System.Windows.Forms.Button();
			this.labelSetOK = new System.Windows.Forms.Label();
			this.numericUpDownExtentSides = new System.Windows.Forms.NumericUpDown();
			this.form1BindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.buttonFreeMemory = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBoxXY = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this._gridAssoc = new BetterDataGridView();
			this.MaterialNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.MaterialName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Absorber = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label6 = new System.Windows.Forms.Label();
			this.buttonToggleSimPause = new System.Windows.Forms.Button();
			this.checkBoxDoDraw = new System.Windows.Forms.CheckBox();
			this.zg1 = new ZedGraph.ZedGraphControl();
			this.pictureBoxXZ = new System.Windows.Forms.PictureBox();
			this.sakaFormBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.trackBarSliceX = new System.Windows.Forms.TrackBar();
			this.trackBarSliceY = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxZY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarWeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceZ)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSourceSPL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExtentSides)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxXY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridAssoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxXZ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceX)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sakaFormBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.form1BindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxDebugOutput
			// 
			this.textBoxDebugOutput.Location = new System.Drawing.Point(12, 503);
			this.textBoxDebugOutput.Multiline = true;
			this.textBoxDebugOutput.Name = "textBoxDebugOutput";
			this.textBoxDebugOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxDebugOutput.Size = new System.Drawing.Size(204, 141);
			this.textBoxDebugOutput.TabIndex = 0;
			// 
			// buttonXML
			// 
			this.buttonXML.Location = new System.Drawing.Point(11, 331);
			this.buttonXML.Name = "buttonXML";
			this.buttonXML.Size = new System.Drawing.Size(75, 23);
			this.buttonXML.TabIndex = 3;
			this.buttonXML.Text = "X&ML";
			this.buttonXML.UseVisualStyleBackColor = true;
			this.buttonXML.Click += new System.EventHandler(this.buttonXML_Click);
			// 
			// buttonQuit
			// 
			this.buttonQuit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonQuit.Location = new System.Drawing.Point(222, 618);
			this.buttonQuit.Name = "buttonQuit";
			this.buttonQuit.Size = new System.Drawing.Size(75, 23);
			this.buttonQuit.TabIndex = 90;
			this.buttonQuit.Text = "&Quit";
			this.buttonQuit.UseVisualStyleBackColor = true;
			this.buttonQuit.Click += new System.EventHandler(this.ButtonQuitClick);
			// 
			// buttonIterate
			// 
			this.buttonIterate.Location = new System.Drawing.Point(11, 389);
			this.buttonIterate.Name = "buttonIterate";
			this.buttonIterate.Size = new System.Drawing.Size(75, 23);
			this.buttonIterate.TabIndex = 7;
			this.buttonIterate.Text = "It&erate";
			this.buttonIterate.UseVisualStyleBackColor = true;
			this.buttonIterate.Click += new System.EventHandler(this.ButtonIterateClick);
			// 
			// pictureBoxZY
			// 
			this.pictureBoxZY.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBoxZY.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxZY.Cursor = System.Windows.Forms.Cursors.Default;
			this.pictureBoxZY.Location = new System.Drawing.Point(679, 145);
			this.pictureBoxZY.Name = "pictureBoxZY";
			this.pictureBoxZY.Size = new System.Drawing.Size(82, 253);
			this.pictureBoxZY.TabIndex = 5;
			this.pictureBoxZY.TabStop = false;
			// 
			// buttonPrepare
			// 
			this.buttonPrepare.Location = new System.Drawing.Point(11, 360);
			this.buttonPrepare.Name = "buttonPrepare";
			this.buttonPrepare.Size = new System.Drawing.Size(75, 23);
			this.buttonPrepare.TabIndex = 6;
			this.buttonPrepare.Text = "&Prepare";
			this.buttonPrepare.UseVisualStyleBackColor = true;
			this.buttonPrepare.Click += new System.EventHandler(this.ButtonPrepareClick);
			// 
			// checkBoxMur
			// 
			this.checkBoxMur.AutoSize = true;
			this.checkBoxMur.Location = new System.Drawing.Point(15, 240);
			this.checkBoxMur.Name = "checkBoxMur";
			this.checkBoxMur.Size = new System.Drawing.Size(44, 17);
			this.checkBoxMur.TabIndex = 15;
			this.checkBoxMur.Text = "M&ur";
			this.checkBoxMur.UseVisualStyleBackColor = true;
			this.checkBoxMur.CheckedChanged += new System.EventHandler(this.CheckBoxMurCheckedChanged);
			// 
			// trackBarWeight
			// 
			this.trackBarWeight.Location = new System.Drawing.Point(157, 389);
			this.trackBarWeight.Maximum = 80;
			this.trackBarWeight.Minimum = -50;
			this.trackBarWeight.Name = "trackBarWeight";
			this.trackBarWeight.Size = new System.Drawing.Size(214, 45);
			this.trackBarWeight.TabIndex = 15;
			this.trackBarWeight.TickFrequency = 5;
			this.trackBarWeight.Scroll += new System.EventHandler(this.TrackBarWeightScroll);
			// 
			// trackBarSliceZ
			// 
			this.trackBarSliceZ.Location = new System.Drawing.Point(484, 404);
			this.trackBarSliceZ.Name = "trackBarSliceZ";
			this.trackBarSliceZ.Size = new System.Drawing.Size(189, 45);
			this.trackBarSliceZ.TabIndex = 19;
			this.trackBarSliceZ.Value = 8;
			this.trackBarSliceZ.Scroll += new System.EventHandler(this.TrackBarSliceZ_Scroll);
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(211, 361);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(75, 23);
			this.buttonReset.TabIndex = 9;
			this.buttonReset.Text = "&Reset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.ButtonResetClick);
			// 
			// labelGeneration
			// 
			this.labelGeneration.AutoSize = true;
			this.labelGeneration.Location = new System.Drawing.Point(293, 366);
			this.labelGeneration.Name = "labelGeneration";
			this.labelGeneration.Size = new System.Drawing.Size(13, 13);
			this.labelGeneration.TabIndex = 12;
			this.labelGeneration.Text = "0";
			// 
			// radioButtonX
			// 
			this.radioButtonX.AutoSize = true;
			this.radioButtonX.Location = new System.Drawing.Point(22, 21);
			this.radioButtonX.Name = "radioButtonX";
			this.radioButtonX.Size = new System.Drawing.Size(30, 17);
			this.radioButtonX.TabIndex = 30;
			this.radioButtonX.Text = "&x";
			this.radioButtonX.UseVisualStyleBackColor = true;
			this.radioButtonX.CheckedChanged += new System.EventHandler(this.RadioButtonXCheckedChanged);
			// 
			// radioButtonY
			// 
			this.radioButtonY.AutoSize = true;
			this.radioButtonY.Location = new System.Drawing.Point(22, 45);
			this.radioButtonY.Name = "radioButtonY";
			this.radioButtonY.Size = new System.Drawing.Size(30, 17);
			this.radioButtonY.TabIndex = 31;
			this.radioButtonY.Text = "&y";
			this.radioButtonY.UseVisualStyleBackColor = true;
			this.radioButtonY.CheckedChanged += new System.EventHandler(this.RadioButtonYCheckedChanged);
			// 
			// radioButtonZ
			// 
			this.radioButtonZ.AutoSize = true;
			this.radioButtonZ.Checked = true;
			this.radioButtonZ.Location = new System.Drawing.Point(22, 69);
			this.radioButtonZ.Name = "radioButtonZ";
			this.radioButtonZ.Size = new System.Drawing.Size(30, 17);
			this.radioButtonZ.TabIndex = 32;
			this.radioButtonZ.TabStop = true;
			this.radioButtonZ.Text = "&z";
			this.radioButtonZ.UseVisualStyleBackColor = true;
			this.radioButtonZ.CheckedChanged += new System.EventHandler(this.RadioButtonZCheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonZ);
			this.groupBox1.Controls.Add(this.radioButtonX);
			this.groupBox1.Controls.Add(this.radioButtonY);
			this.groupBox1.Location = new System.Drawing.Point(268, 491);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(82, 100);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			// 
			// trackBarSourceSPL
			// 
			this.trackBarSourceSPL.Location = new System.Drawing.Point(157, 440);
			this.trackBarSourceSPL.Maximum = 120;
			this.trackBarSourceSPL.Name = "trackBarSourceSPL";
			this.trackBarSourceSPL.Size = new System.Drawing.Size(214, 45);
			this.trackBarSourceSPL.TabIndex = 23;
			this.trackBarSourceSPL.TickFrequency = 5;
			this.trackBarSourceSPL.Value = 60;
			this.trackBarSourceSPL.Scroll += new System.EventHandler(this.TrackBarSourceSPLScroll);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(377, 445);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 22;
			this.label1.Text = "source d&B";
			// 
			// buttonReadMics
			// 
			this.buttonReadMics.Location = new System.Drawing.Point(12, 474);
			this.buttonReadMics.Name = "buttonReadMics";
			this.buttonReadMics.Size = new System.Drawing.Size(75, 23);
			this.buttonReadMics.TabIndex = 38;
			this.buttonReadMics.Text = "Read Mi&cs";
			this.buttonReadMics.UseVisualStyleBackColor = true;
			this.buttonReadMics.Click += new System.EventHandler(this.ButtonReadMicsClick);
			// 
			// labelFreeMem
			// 
			this.labelFreeMem.AutoSize = true;
			this.labelFreeMem.Location = new System.Drawing.Point(92, 360);
			this.labelFreeMem.Name = "labelFreeMem";
			this.labelFreeMem.Size = new System.Drawing.Size(50, 13);
			this.labelFreeMem.TabIndex = 21;
			this.labelFreeMem.Text = "free mem";
			// 
			// buttonCreateExtent
			// 
			this.buttonCreateExtent.Location = new System.Drawing.Point(194, 332);
			this.buttonCreateExtent.Name = "buttonCreateExtent";
			this.buttonCreateExtent.Size = new System.Drawing.Size(92, 23);
			this.buttonCreateExtent.TabIndex = 5;
			this.buttonCreateExtent.Text = "Create Exte&nt";
			this.buttonCreateExtent.UseVisualStyleBackColor = true;
			this.buttonCreateExtent.Click += new System.EventHandler(this.ButtonCreateExtentClick);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(92, 336);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 13);
			this.label2.TabIndex = 23;
			this.label2.Text = "or";
			// 
			// textBoxLargestDim
			// 
			this.textBoxLargestDim.Location = new System.Drawing.Point(13, 288);
			this.textBoxLargestDim.Name = "textBoxLargestDim";
			this.textBoxLargestDim.Size = new System.Drawing.Size(74, 20);
			this.textBoxLargestDim.TabIndex = 1;
			this.textBoxLargestDim.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxLargestDim_KeyDown);
			// 
			// buttonSetLargestDim
			// 
			this.buttonSetLargestDim.Location = new System.Drawing.Point(86, 286);
			this.buttonSetLargestDim.Name = "buttonSetLargestDim";
			this.buttonSetLargestDim.Size = new System.Drawing.Size(243, 23);
			this.buttonSetLargestDim.TabIndex = 2;
			this.buttonSetLargestDim.Text = "&Se&t Sim Space Largest Dimension (meters)";
			this.buttonSetLargestDim.UseVisualStyleBackColor = true;
			this.buttonSetLargestDim.Click += new System.EventHandler(this.buttonSetLargestDim_Click);
			// 
			// labelSetOK
			// 
			this.labelSetOK.AutoSize = true;
			this.labelSetOK.Location = new System.Drawing.Point(111, 312);
			this.labelSetOK.Name = "labelSetOK";
			this.labelSetOK.Size = new System.Drawing.Size(138, 13);
			this.labelSetOK.TabIndex = 26;
			this.labelSetOK.Text = "could not interpret. try again";
			// 
			// numericUpDownExtentSides
			// 
			this.numericUpDownExtentSides.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numericUpDownExtentSides.Location = new System.Drawing.Point(114, 334);
			this.numericUpDownExtentSides.Maximum = new decimal(new int[] {
            128,
            0,
            0,
            0});
			this.numericUpDownExtentSides.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownExtentSides.Name = "numericUpDownExtentSides";
			this.numericUpDownExtentSides.Size = new System.Drawing.Size(74, 20);
			this.numericUpDownExtentSides.TabIndex = 4;
			this.numericUpDownExtentSides.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			// 
			// buttonFreeMemory
			// 
			this.buttonFreeMemory.Location = new System.Drawing.Point(148, 360);
			this.buttonFreeMemory.Name = "buttonFreeMemory";
			this.buttonFreeMemory.Size = new System.Drawing.Size(39, 23);
			this.buttonFreeMemory.TabIndex = 8;
			this.buttonFreeMemory.Text = "&Free";
			this.buttonFreeMemory.UseVisualStyleBackColor = true;
			this.buttonFreeMemory.Click += new System.EventHandler(this.ButtonFreeMemoryClick);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(902, 411);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 13);
			this.label3.TabIndex = 18;
			this.label3.Text = "&slice pos";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(377, 394);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(89, 13);
			this.label4.TabIndex = 14;
			this.label4.Text = "display weight &dB";
			// 
			// pictureBoxXY
			// 
			this.pictureBoxXY.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxXY.Location = new System.Drawing.Point(484, 145);
			this.pictureBoxXY.Name = "pictureBoxXY";
			this.pictureBoxXY.Size = new System.Drawing.Size(189, 253);
			this.pictureBoxXY.TabIndex = 34;
			this.pictureBoxXY.TabStop = false;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(9, 4);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(153, 13);
			this.label5.TabIndex = 36;
			this.label5.Text = "Material-Absorber &associations:";
			// 
			// _gridAssoc
			// 
			this._gridAssoc.AllowUserToAddRows = false;
			this._gridAssoc.AllowUserToDeleteRows = false;
			this._gridAssoc.AllowUserToResizeRows = false;
			this._gridAssoc.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this._gridAssoc.BackgroundColor = System.Drawing.SystemColors.Control;
			this._gridAssoc.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._gridAssoc.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this._gridAssoc.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MaterialNumber,
            this.MaterialName,
            this.Absorber});
			this._gridAssoc.Cursor = System.Windows.Forms.Cursors.Default;
			this._gridAssoc.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this._gridAssoc.EnableHeadersVisualStyles = false;
			this._gridAssoc.Location = new System.Drawing.Point(12, 20);
			this._gridAssoc.Name = "_gridAssoc";
			this._gridAssoc.ReadOnly = true;
			this._gridAssoc.RowHeadersVisible = false;
			this._gridAssoc.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._gridAssoc.Size = new System.Drawing.Size(305, 197);
			this._gridAssoc.StandardTab = true;
			this._gridAssoc.TabIndex = 37;
			this._gridAssoc.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this._gridAssoc.SelectionChanged += new System.EventHandler(this._gridAssoc_SelectionChanged);
			this._gridAssoc.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
			this._gridAssoc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._gridAssoc_KeyPress);
			// 
			// MaterialNumber
			// 
			this.MaterialNumber.DataPropertyName = "MaterialNumber";
			this.MaterialNumber.HeaderText = "#";
			this.MaterialNumber.Name = "MaterialNumber";
			this.MaterialNumber.ReadOnly = true;
			this.MaterialNumber.Width = 39;
			// 
			// MaterialName
			// 
			this.MaterialName.DataPropertyName = "MaterialName";
			this.MaterialName.HeaderText = "Material name";
			this.MaterialName.Name = "MaterialName";
			this.MaterialName.ReadOnly = true;
			this.MaterialName.Width = 98;
			// 
			// Absorber
			// 
			this.Absorber.DataPropertyName = "Absorber";
			this.Absorber.HeaderText = "Absorber";
			this.Absorber.Name = "Absorber";
			this.Absorber.ReadOnly = true;
			this.Absorber.Width = 74;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 269);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(229, 13);
			this.label6.TabIndex = 1;
			this.label6.Text = "&Length in meters of longest dimension in model:";
			// 
			// buttonToggleSimPause
			// 
			this.buttonToggleSimPause.Location = new System.Drawing.Point(11, 418);
			this.buttonToggleSimPause.Name = "buttonToggleSimPause";
			this.buttonToggleSimPause.Size = new System.Drawing.Size(97, 23);
			this.buttonToggleSimPause.TabIndex = 91;
			this.buttonToggleSimPause.Text = "T&oggle pause";
			this.buttonToggleSimPause.UseVisualStyleBackColor = true;
			this.buttonToggleSimPause.Click += new System.EventHandler(this.buttonToggleSimPause_Click);
			// 
			// checkBoxDoDraw
			// 
			this.checkBoxDoDraw.AutoSize = true;
			this.checkBoxDoDraw.Location = new System.Drawing.Point(35, 447);
			this.checkBoxDoDraw.Name = "checkBoxDoDraw";
			this.checkBoxDoDraw.Size = new System.Drawing.Size(51, 17);
			this.checkBoxDoDraw.TabIndex = 92;
			this.checkBoxDoDraw.Text = "Dra&w";
			this.checkBoxDoDraw.UseVisualStyleBackColor = true;
			// 
			// zg1
			// 
			this.zg1.EditButtons = System.Windows.Forms.MouseButtons.Left;
			this.zg1.Location = new System.Drawing.Point(887, 20);
			this.zg1.Name = "zg1";
			this.zg1.PanModifierKeys = System.Windows.Forms.Keys.Shift;
			this.zg1.ScrollGrace = 0D;
			this.zg1.ScrollMaxX = 0D;
			this.zg1.ScrollMaxY = 0D;
			this.zg1.ScrollMaxY2 = 0D;
			this.zg1.ScrollMinX = 0D;
			this.zg1.ScrollMinY = 0D;
			this.zg1.ScrollMinY2 = 0D;
			this.zg1.Size = new System.Drawing.Size(216, 101);
			this.zg1.TabIndex = 93;
			this.zg1.Visible = false;
			this.zg1.Click += new System.EventHandler(this.zg1_Click);
			// 
			// pictureBoxXZ
			// 
			this.pictureBoxXZ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxXZ.Location = new System.Drawing.Point(484, 57);
			this.pictureBoxXZ.Name = "pictureBoxXZ";
			this.pictureBoxXZ.Size = new System.Drawing.Size(189, 82);
			this.pictureBoxXZ.TabIndex = 94;
			this.pictureBoxXZ.TabStop = false;
			// 
			// sakaFormBindingSource
			// 
			this.sakaFormBindingSource.DataSource = typeof(SakaForm);
			// 
			// trackBarSliceX
			// 
			this.trackBarSliceX.Location = new System.Drawing.Point(484, 6);
			this.trackBarSliceX.Name = "trackBarSliceX";
			this.trackBarSliceX.Size = new System.Drawing.Size(189, 45);
			this.trackBarSliceX.TabIndex = 96;
			this.trackBarSliceX.Scroll += new System.EventHandler(this.trackBarSliceX_Scroll);
			// 
			// trackBarSliceY
			// 
			this.trackBarSliceY.Location = new System.Drawing.Point(679, 404);
			this.trackBarSliceY.Name = "trackBarSliceY";
			this.trackBarSliceY.Size = new System.Drawing.Size(189, 45);
			this.trackBarSliceY.TabIndex = 97;
			this.trackBarSliceY.Scroll += new System.EventHandler(this.trackBarSliceY_Scroll);
			// 
			// form1BindingSource
			// 
			this.form1BindingSource.DataSource = typeof(SakaForm);
			// 
			// SakaForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(1133, 653);
			this.Controls.Add(this.trackBarSliceZ);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.trackBarSliceY);
			this.Controls.Add(this.trackBarSliceX);
			this.Controls.Add(this.pictureBoxXZ);
			this.Controls.Add(this.zg1);
			this.Controls.Add(this.checkBoxDoDraw);
			this.Controls.Add(this.buttonToggleSimPause);
			this.Controls.Add(this.label6);
			this.Controls.Add(this._gridAssoc);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.pictureBoxXY);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonFreeMemory);
			this.Controls.Add(this.numericUpDownExtentSides);
			this.Controls.Add(this.labelSetOK);
			this.Controls.Add(this.buttonSetLargestDim);
			this.Controls.Add(this.textBoxLargestDim);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonCreateExtent);
			this.Controls.Add(this.labelFreeMem);
			this.Controls.Add(this.buttonReadMics);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.trackBarSourceSPL);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelGeneration);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.trackBarWeight);
			this.Controls.Add(this.checkBoxMur);
			this.Controls.Add(this.buttonPrepare);
			this.Controls.Add(this.pictureBoxZY);
			this.Controls.Add(this.buttonIterate);
			this.Controls.Add(this.buttonQuit);
			this.Controls.Add(this.buttonXML);
			this.Controls.Add(this.textBoxDebugOutput);
			this.Name = "SakaForm";
			this.Text = "Saka";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxZY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarWeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceZ)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSourceSPL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownExtentSides)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxXY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridAssoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxXZ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceX)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSliceY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sakaFormBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.form1BindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.TextBox textBoxDebugOutput;
		private System.Windows.Forms.Button buttonXML;
		private System.Windows.Forms.Button buttonQuit;
		private System.Windows.Forms.Button buttonIterate;
		private System.Windows.Forms.PictureBox pictureBoxZY;
		private System.Windows.Forms.Button buttonPrepare;
		private System.Windows.Forms.CheckBox checkBoxMur;
		private System.Windows.Forms.TrackBar trackBarWeight;
		private System.Windows.Forms.TrackBar trackBarSliceZ;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.Label labelGeneration;
		private System.Windows.Forms.RadioButton radioButtonX;
		private System.Windows.Forms.RadioButton radioButtonY;
		private System.Windows.Forms.RadioButton radioButtonZ;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TrackBar trackBarSourceSPL;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonReadMics;
		private System.Windows.Forms.Label labelFreeMem;
		private System.Windows.Forms.Button buttonCreateExtent;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxLargestDim;
		private System.Windows.Forms.Button buttonSetLargestDim;
		private System.Windows.Forms.Label labelSetOK;
		private System.Windows.Forms.NumericUpDown numericUpDownExtentSides;
		private System.Windows.Forms.BindingSource form1BindingSource;
		private System.Windows.Forms.Button buttonFreeMemory;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBoxXY;
		private System.Windows.Forms.Label label5;
		private BetterDataGridView _gridAssoc;
		private System.Windows.Forms.DataGridViewTextBoxColumn MaterialNumber;
		private System.Windows.Forms.DataGridViewTextBoxColumn MaterialName;
		private System.Windows.Forms.DataGridViewTextBoxColumn Absorber;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button buttonToggleSimPause;
		private System.Windows.Forms.CheckBox checkBoxDoDraw;
		private System.Windows.Forms.BindingSource sakaFormBindingSource;
		private ZedGraph.ZedGraphControl zg1;
		private System.Windows.Forms.PictureBox pictureBoxXZ;
		private System.Windows.Forms.TrackBar trackBarSliceX;
		private System.Windows.Forms.TrackBar trackBarSliceY;

		#endregion

		private void FDTDRedraw() {
			if (_drawMachineXZ != null) {
				_drawMachineXZ.Launch();
				var oldZY = pictureBoxZY.Image;
				pictureBoxZY.Image = new System.Drawing.Bitmap(_drawMachineXZ.Bitmap, pictureBoxZY.Size);
				if (oldZY != null) oldZY.Dispose();
				pictureBoxZY.Refresh();
			}

			if (_drawMachineXY != null) {
				_drawMachineXY.Launch();
				var oldXY = pictureBoxXY.Image;
				pictureBoxXY.Image = new System.Drawing.Bitmap(_drawMachineXY.Bitmap, pictureBoxXY.Size);
				if (oldXY != null) oldXY.Dispose();
				pictureBoxXY.Refresh();
			}

			if (_drawMachineZY != null) {
				_drawMachineZY.Launch();
				var oldXZ = pictureBoxXZ.Image;
				pictureBoxXZ.Image = new System.Drawing.Bitmap(_drawMachineZY.Bitmap, pictureBoxXZ.Size);
				if (oldXZ != null) oldXZ.Dispose();
				pictureBoxXZ.Refresh();
			}
		}

		// Designer variables
		private System.ComponentModel.IContainer components = null;

		// My variables
		private readonly System.Windows.Forms.Timer _freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer = new System.Windows.Forms.Timer();

		private float _simulationSpaceLargestDimension = float.NaN;
	}
}
