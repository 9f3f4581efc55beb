/*
 * Windows Forms front end for a GPU sound-pressure simulation driven through Cudafy. On load it
 * reads a material model from XML, binds its wall-absorber associations to the grid, applies a
 * default largest dimension of 7.575 and opens a file dialog. Prepare turns that model, plus
 * either the XML extent or a cubic one from Create Extent, into a simulation space on GPU device
 * 0. It also builds a calculator and three slice views, each a DisplaySettings paired with an
 * FDTDDrawMachine. Iterate, or the pause-toggle timer, advances the simulation, and slice and
 * weight trackbars change display settings whose Changed event calls FDTDRedraw. Until Prepare
 * succeeds, the simulation and display fields stay null and most handlers return early.
 */
using EldaVan.FDTD;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Cudafy;
using Cudafy.Host;

namespace EldaVan
{
	public partial class SakaForm : Form
	{
		/// <summary>
		/// Simulated run length in the same time unit as the simulation's DT; the run timer stops
		/// once the generation passes duration / DT rounded up.
		/// </summary>
		private const float duration = 1.089f;

		/// <summary>
		/// Static and replaced per use; Form1_Load first creates one only to carry the default file
		/// name into OpenXMLFileDialog_FileOk before any dialog is shown.
		/// </summary>
		private static OpenFileDialog _openXMLFileDialog;
		private FormAbsorberDatabase _absorberForm;
		/// <summary>
		/// Set by Prepare; Iterate and the run timer do nothing while it is null.
		/// </summary>
		private ICalc _calc;
		private DisplaySettings _displaySettingsZY;
		private DisplaySettings _displaySettingsXY;
		private DisplaySettings _displaySettingsXZ;
		/// <summary>
		/// The three draw machines are null until Prepare, and FDTDRedraw skips any that are null.
		/// </summary>
		private FDTDDrawMachine _drawMachineZY;
		private FDTDDrawMachine _drawMachineXY;
		private FDTDDrawMachine _drawMachineXZ;
		private GPGPU _gpu;
		private Material.MaterialModel _materialModel;
		private Microphone[] _microphones;
		private CSimulationSpace _simulationSpace;
		private Source[] _sources;
		/// <summary>
		/// Rebuilt each time an XML model loads, edited through the grid and the absorber form, and
		/// handed to the simulation space in Prepare.
		/// </summary>
		private WallAbsorberAssociations _wallAbsorberAssociations;
		private Timer _runSimulationTimer;
		private DallaTia _dallaTia;
		/// <summary>
		/// Wraps the current associations; the absorber-form handler reads them back through
		/// DataSource.
		/// </summary>
		private BindingSource _bindingSource;

		/// <summary>
		/// Both timers are wired here: the free-memory one gives a one-second delay before the
		/// label refresh, and the run timer fires a simulation step roughly every 10 ms.
		/// </summary>
		public SakaForm()
		{
			this.InitializeComponent();

			_freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer.Tick += _freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer_Tick;
			_freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer.Interval = 1000;

			_runSimulationTimer = new Timer();
			_runSimulationTimer.Tick += runSimulationTimer_Tick;
			_runSimulationTimer.Interval = 10;

			_dallaTia = new DallaTia(zg1);
		}

		/// <summary>
		/// Reads through _materialModel, so it only works after an XML model is loaded or an extent
		/// is created.
		/// </summary>
		internal Material.Extent Extent { get { return _materialModel.Extent; } }

		#region ** basic button methods
		private void ButtonQuitClick(object sender, EventArgs e) {
			Application.Exit();
		}

		/// <summary>
		/// Refresh lets pending paints finish before FDTDRedraw regenerates the bitmaps for the new
		/// generation.
		/// </summary>
		private void ButtonIterateClick(object sender, EventArgs e) {
			if (_calc == null) return;
			_calc.Execute();

			Focus();
			Refresh();
			FDTDRedraw();
		}

		/// <summary>
		/// Requires a material model with a nonzero extent and a parsed largest dimension; each
		/// missing piece is reported in the debug box rather than thrown.
		/// </summary>
		private void ButtonPrepareClick(object sender, EventArgs e) {
			if (_materialModel == null) return;

			int maxNumberOfCellsInSingleDimension = _materialModel.Extent.GetMax();
			if (maxNumberOfCellsInSingleDimension == 0) {
				textBoxDebugOutput.Text += @"Largest dimension cell count should be positive, not 0. Probably you should remember to press the make extent button. Not continuing." + Environment.NewLine;
				return;
			}
			if (float.IsNaN(_simulationSpaceLargestDimension)) {
				textBoxDebugOutput.Text += @"You must set the largest space dimension first. Not preparing." + Environment.NewLine;
				return;
			}

			// Cell size is the largest physical dimension spread over the most cells on any axis,
			// e.g. 7.575 m over a 16-cell cube gives about 0.473 m.
			float dx = _simulationSpaceLargestDimension / maxNumberOfCellsInSingleDimension;
			var gridSettings = new GridSettings();
			gridSettings.Setup(dx);

			try {
				// Only a CUDA out-of-memory error is reported and returned from; every other CUDA
				// error is rethrown.
				_gpu = Cudafy.Host.CudafyHost.GetDevice(CudafyModes.Target, 0);

			} catch (GASS.CUDA.CUDAException ex) {
				if (ex.CUDAError == GASS.CUDA.CUResult.ErrorOutOfMemory) {
					textBoxDebugOutput.Text += @"CUDA is out of memory. Try restarting the application." + Environment.NewLine;
					return;
				}
				throw;
			}

			_dallaTia.SetGPU(_gpu);

			_sources = new[] { new Source(Extent.X / 2, Extent.Y / 2, Extent.Z / 2, 100f, 0.02f, 0, 0) };

			_microphones =  new[] { new Microphone(0, 0, 0) };

			// Fixed metre positions converted to cell indices with banker's rounding, e.g. DX 0.5
			// gives m = 8, p = 2 (2.5 rounds to even) and s = 3.
			int m = (int)Math.Round(4d / gridSettings.DX);
			int p = (int)Math.Round(1.25 / gridSettings.DX);
			int s = (int)Math.Round(1.50 / gridSettings.DX);
			// This replaces the centred source built above, so the simulation only sees this one.
			_sources = new[] { new Source(m, p, s, 440f, 0.02f, 0, 0) };

			// trackbar might get wonky. feh.
			trackBarSourceSPL.Value = (int)Toolbox.PressureTodBrefSPL0(_sources[0].PressureAmplitude);

			// The microphone uses the source's indices with the first two swapped.
			_microphones = new[] { new Microphone(p, m, s) };

			try {
				_simulationSpace = new CSimulationSpace(Extent.KindE, _gpu, _sources, _microphones, gridSettings);

			} catch (OutOfMemoryException) {
				textBoxDebugOutput.Text +=
					@"CUDA is out of memory -- cannot create sound volume. Try restarting the application." + Environment.NewLine;
				return;
			}

			// The simulation space is passed to DallaTia before materials and absorbers are
			// applied to it.
			_dallaTia.SetSimulationSpace(_simulationSpace);

			_simulationSpace.SetMaterialFrom(_materialModel);
			_simulationSpace.WallAbsorberAssociations = _wallAbsorberAssociations;

			// GPU does not know about these things:
			var simConfig = new SimConfig {
				DoMur = false,
			};

			// prepare simulation
			_calc = new SimpleCalc(_simulationSpace, _gpu);
			// Each generation change updates the generation label.
			_simulationSpace.GenerationChanged += SimSpaceGenerationChanged;

			// prepare image making
			_displaySettingsZY = new DisplaySettings(Extent);
			_displaySettingsXY = new DisplaySettings(Extent);
			_displaySettingsXZ = new DisplaySettings(Extent);
			// Assigns each new settings object its fixed slice axis before the redraw handlers are
			// attached.
			SliceDimensionChanged(this, null);
			_displaySettingsZY.Changed += FDTDRedraw; // event
			_displaySettingsXY.Changed += FDTDRedraw; // event
			_displaySettingsXZ.Changed += FDTDRedraw; // event
			// TrackBar.Value throws ArgumentOutOfRangeException if the weight falls outside the
			// -50..80 range set in the designer.
			trackBarWeight.Value = (int)_displaySettingsXZ.WeightPressureInDecibels;

			_drawMachineZY = new FDTDDrawMachine(_simulationSpace, _displaySettingsZY, _gpu);
			_drawMachineXY = new FDTDDrawMachine(_simulationSpace, _displaySettingsXY, _gpu);
			_drawMachineXZ = new FDTDDrawMachine(_simulationSpace, _displaySettingsXZ, _gpu);

			// These maxima replace the ones set from the raw extent at load: the X bar drives the
			// ZY view, Y the XZ view and Z the XY view.
			trackBarSliceX.Maximum = _displaySettingsZY.NumberOfSlices - 1;
			trackBarSliceY.Maximum = _displaySettingsXZ.NumberOfSlices - 1;
			trackBarSliceZ.Maximum = _displaySettingsXY.NumberOfSlices - 1;

			UpdateFreeMemoryLabel();

		}

		/// <summary>
		/// Integer division truncates to whole mebibytes, e.g. 1,610,612,736 bytes shows as 1536
		/// MB.
		/// </summary>
		private void UpdateFreeMemoryLabel() {
			if (_gpu == null) return;

			ulong freeMemoryBytes = _gpu.FreeMemory;
			labelFreeMem.Text = (freeMemoryBytes / 1024 / 1024).ToString(CultureInfo.InvariantCulture) + " MB";
		}

		private void SimSpaceGenerationChanged(object sender, int generation) {
			labelGeneration.Text
				= generation.ToString(CultureInfo.InvariantCulture);
		}

		private void CheckBoxMurCheckedChanged(object sender, EventArgs e) {
			FDTDRedraw();
		}

		/// <summary>
		/// One trackbar sets the weight on all three views; views not yet created are skipped.
		/// </summary>
		private void TrackBarWeightScroll(object sender, EventArgs e) {
			if (_displaySettingsXY != null)
				_displaySettingsXY.WeightBothInDecibels = trackBarWeight.Value;
			if (_displaySettingsXZ != null)
				_displaySettingsXZ.WeightBothInDecibels = trackBarWeight.Value;
			if (_displaySettingsZY != null)
				_displaySettingsZY.WeightBothInDecibels = trackBarWeight.Value;
		}

		private void TrackBarSliceZ_Scroll(object sender, EventArgs e) {
			if (_displaySettingsXY == null) return;
			_displaySettingsXY.DisplaySlice = trackBarSliceZ.Value;
		}

		private void trackBarSliceX_Scroll(object sender, EventArgs e) {
			if (_displaySettingsZY == null) return;
			_displaySettingsZY.DisplaySlice = trackBarSliceX.Value;
		}

		private void trackBarSliceY_Scroll(object sender, EventArgs e) {
			if (_displaySettingsXZ == null) return;
			_displaySettingsXZ.DisplaySlice = trackBarSliceY.Value;
		}

		/// <summary>
		/// Also clears the debug box, discarding any microphone readout.
		/// </summary>
		private void ButtonResetClick(object sender, EventArgs e) {
			if (_simulationSpace != null)
				_simulationSpace.Reset();
			FDTDRedraw();

			if (textBoxDebugOutput != null)
				textBoxDebugOutput.Text = String.Empty;
		}

		private void RadioButtonXCheckedChanged(object sender, EventArgs e) {
			SliceDimensionChanged(sender, e);
		}
		private void RadioButtonYCheckedChanged(object sender, EventArgs e) {
			SliceDimensionChanged(sender, e);
		}
		private void RadioButtonZCheckedChanged(object sender, EventArgs e) {
			SliceDimensionChanged(sender, e);
		}

		/// <summary>
		/// Whichever radio button changed, every view gets the same fixed axis: XZ slices Y, XY
		/// slices Z and ZY slices X.
		/// </summary>
		private void SliceDimensionChanged(object sender, EventArgs e) {
			if (_displaySettingsXZ != null)
				_displaySettingsXZ.SliceDimension = SliceDimension.Y;
			if (_displaySettingsXY != null)
				_displaySettingsXY.SliceDimension = SliceDimension.Z;
			if (_displaySettingsZY != null)
				_displaySettingsZY.SliceDimension = SliceDimension.X;
		}

		/// <summary>
		/// Only source 0 is read back, and the source array is replaced by that single modified
		/// source.
		/// </summary>
		private void TrackBarSourceSPLScroll(object sender, EventArgs e) {
			if (_simulationSpace == null) return;
			var oldSource = _simulationSpace.GetSource(0);
			float pressureAmplitude = Toolbox.DecibelsRefSPL0ToPressure(trackBarSourceSPL.Value);

			// create a new souce where only amplitude differs
			oldSource.Mutate(-1, -1, -1, float.NaN, pressureAmplitude, -1);

			_simulationSpace.TheSources = new[] { oldSource };
		}
		#endregion

		#region ** material associations and gui
		/// <summary>
		/// Order matters: the default model loads first, then 7.575 is applied through the
		/// Return-key path that clicks the set button, and only then is the file dialog shown.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e) {
			_openXMLFileDialog = new OpenFileDialog();
			_openXMLFileDialog.FileName = @"SampleRoom2_export.xml";

			OpenXMLFileDialog_FileOk(null, null);
			textBoxDebugOutput.GotFocus += textBoxDebugOutput_GotFocus;

			_gridAssoc.Focus();
			textBoxLargestDim.Text = 7.575.ToString(CultureInfo.InvariantCulture);
			textBoxLargestDim_KeyDown(this, new KeyEventArgs(Keys.Return));

			buttonXML_Click(this, null);
		}

		/// <summary>
		/// One-shot: the first focus on the debug box is sent back to the grid, then the handler
		/// removes itself.
		/// </summary>
		private void textBoxDebugOutput_GotFocus(object sender, EventArgs e) {
			_gridAssoc.Focus();
			textBoxDebugOutput.GotFocus -= textBoxDebugOutput_GotFocus;
		}

		/// <summary>
		/// Called directly with null arguments at load and as the dialog's FileOk handler; it
		/// rebuilds the model, slice limits and grid binding from the chosen file.
		/// </summary>
		private void OpenXMLFileDialog_FileOk(object sender, CancelEventArgs e) {
			if (_openXMLFileDialog == null)
				return;
			_lastFileName = _openXMLFileDialog.FileName;
			_materialModel = new Material.MaterialModel(_lastFileName);

			trackBarSliceX.Maximum = Extent.X;
			trackBarSliceY.Maximum = Extent.Y;
			trackBarSliceZ.Maximum = Extent.Z;

			_wallAbsorberAssociations = new WallAbsorberAssociations(_materialModel.ProduceMaterialsArray());

			_bindingSource = new BindingSource { DataSource = _wallAbsorberAssociations };
			_gridAssoc.DataSource = _bindingSource;
		}

		/// <summary>
		/// Every selected row is associated with the double-clicked entry by its row index.
		/// </summary>
		private void absorberForm_AbsorbentDoubleClickedEvent(AbsorberDatabaseEntry entry) {
			foreach (DataGridViewRow row in _gridAssoc.SelectedRows) {
				var wa = (WallAbsorberAssociations)_bindingSource.DataSource;
				wa.Associate(row.Index, entry);
			}

			_gridAssoc.Refresh();
			_gridAssoc.AutoResizeColumns();
		}

		/// <summary>
		/// A new absorber form, and a fresh subscription, are made only when none exists or the
		/// previous one was closed and disposed.
		/// </summary>
		private void ShowAbsorberForm() {
			if (_absorberForm == null
				|| _absorberForm.IsDisposed) {
				_absorberForm = new FormAbsorberDatabase();
				_absorberForm.AbsorbentDoubleClickedEvent
					+= absorberForm_AbsorbentDoubleClickedEvent;
			}

			_absorberForm.Show();
			_absorberForm.Focus();
		}

		/// <summary>
		/// Each reading is scaled by 1000 and written on its own line; the builder is presized at
		/// 12 characters per recorded sample.
		/// </summary>
		private void ButtonReadMicsClick(object sender, EventArgs e) {
			if (_simulationSpace == null) return;
			float[,] recordings = _simulationSpace.GetRecordings();
			var builder = new StringBuilder(_simulationSpace.RecordingsLength * 12);
			for (int i = 0; i < recordings.Length; i++) {
				float Pa = recordings[0, i] * 1000;
				builder.Append(Pa.ToString() + Environment.NewLine);
			}
			textBoxDebugOutput.Text = builder.ToString();
		}

		/// <summary>
		/// Builds an empty cubic extent; a value outside 1..128 falls back to 5 cells per side.
		/// </summary>
		private void ButtonCreateExtentClick(object sender, EventArgs e) {
			int sides = 5;
			var nudValue = (int)numericUpDownExtentSides.Value;
			if (1 <= nudValue && nudValue <= 128)
				sides = nudValue;
			var extent = new Material.Extent(sides, sides, sides);
			_materialModel = new Material.MaterialModel(extent);
		}

		/// <summary>
		/// A failed parse resets the dimension to NaN, which blocks Prepare until a valid value is
		/// set; thousands separators such as 1,234.5 are accepted.
		/// </summary>
		private void buttonSetLargestDim_Click(object sender, EventArgs e) {
			float res;
			// Read as the start writes the default, whatever the machine's culture.
			var success = Single.TryParse(textBoxLargestDim.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res);
			if (success) {
				labelSetOK.Text = @"OK";
				_simulationSpaceLargestDimension = res;
			} else {
				labelSetOK.Text = @"Could not interpret. Try again";
				_simulationSpaceLargestDimension = float.NaN;
			}
		}

		/// <summary>
		/// The label refresh is left to the timer instead of being done here.
		/// </summary>
		private void ButtonFreeMemoryClick(object sender, EventArgs e) {
			GC.Collect();  // just to be sure
			_freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer.Start();
		}

		/// <summary>
		/// Needed because we call UpdateFreeMemoryLabel(), but GC.Collect doesn't cause free memory
		/// to be ready instantly when .Collect() returns.
		/// </summary>
		private void _freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer_Tick(object sender, EventArgs e) {
			UpdateFreeMemoryLabel();
			_freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer.Stop();
		}

		/// <summary>
		/// A new dialog is built per click with the last file preselected; the model reloads only
		/// when the user confirms a file, via FileOk.
		/// </summary>
		private void buttonXML_Click(object sender, EventArgs e) {
			// ReSharper disable LocalizableElement
			_openXMLFileDialog = new OpenFileDialog {
				InitialDirectory = Application.StartupPath,
				CheckFileExists = true,
				ReadOnlyChecked = false,
				DefaultExt = @"xml",
				Title = EldaVan.Properties.Resources.Form1_Button2Click_Open_XML_file_describing_FDTD_simulation_material_walls,
				FileName = _lastFileName,
			};
			// ReSharper restore LocalizableElement

			_openXMLFileDialog.FileOk += OpenXMLFileDialog_FileOk;

			_openXMLFileDialog.ShowDialog();
		}

		#endregion

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			ShowAbsorberForm();
		}

		private void dataGridView1_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData != Keys.Return)
				return;
			ShowAbsorberForm();
			e.Handled = true;
		}

		/// <summary>
		/// Typing 1 toggles the first row whose number starts with 1, which may be 12 if it comes
		/// before 1.
		/// </summary>
		private void _gridAssoc_KeyPress(object sender, KeyPressEventArgs e) {
			// hilit keys pressed as row selector:
			// always does first occurring match
			if (Char.IsNumber(e.KeyChar)) {
				foreach (DataGridViewRow dvr in _gridAssoc.Rows) {
					if (dvr.Cells["MaterialNumber"].Value.ToString()
						.StartsWith(e.KeyChar.ToString(CultureInfo.InvariantCulture),
						true, CultureInfo.InvariantCulture)) {
						dvr.Selected = !dvr.Selected;
						return;
					}
				}
			}
		}

		/// <summary>
		/// SuppressKeyPress keeps the Return from reaching the text box after the click is
		/// forwarded.
		/// </summary>
		private void textBoxLargestDim_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData != Keys.Return)
				return;

			buttonSetLargestDim.PerformClick();
			e.SuppressKeyPress = true;
		}

		private void buttonToggleSimPause_Click(object sender, EventArgs e) {
			if (_runSimulationTimer.Enabled)
				_runSimulationTimer.Stop();
			else
				_runSimulationTimer.Start();
		}

		/// <summary>
		/// Stops itself if Prepare has not run, so a toggle before Prepare leaves the timer off
		/// again.
		/// </summary>
		private void runSimulationTimer_Tick(object sender, EventArgs e) {
			if (_calc == null || _simulationSpace == null) {
				_runSimulationTimer.Stop();
				return;
			}

			// The loop body runs at most once per tick because of the break, so each tick is one
			// step plus an optional redraw.
			while (_runSimulationTimer.Enabled) {
				_calc.Execute();

				if (checkBoxDoDraw.Checked) {
					FDTDRedraw();
					Focus();
					Refresh();
				}

				// E.g. with DT of 0.001 the run stops once the generation passes about 1089.
				var stopGeneration = (int)Math.Ceiling(duration / _simulationSpace.DT);
				if (_simulationSpace.Generation > stopGeneration) {
					_runSimulationTimer.Stop();
				}

				break; // alway stop while loop
			}
		}

		#region ** zed graph

		/// <summary>
		/// Static, so the last chosen file stays the dialog's default across dialog instances.
		/// </summary>
		private static string _lastFileName = String.Empty;

		/// <summary>
		/// Each click adds another red stick at (0.5, 1); the graph starts hidden in the designer.
		/// </summary>
		private void zg1_Click(object sender, EventArgs e) {
			var list = new ZedGraph.PointPairList();
			list.Add(0.5, 1);
			zg1.GraphPane.AddStick("freq", list, Color.Red);
			zg1.Refresh();
		}
		#endregion

		private void _gridAssoc_SelectionChanged(object sender, EventArgs e) {
		}
	}
}
