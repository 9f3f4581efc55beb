/*
 * Drives the main window's simulation jobs by calling its private event handlers through
 * reflection, the way its buttons, sliders and timers would. Each test gets a new form, loaded
 * with the sample room and a largest dimension of 7.575, and disposed afterwards. Most tests click
 * Prepare first, because the simulation space stays null until then. The results are read back
 * from the form's private fields, from its labels and text boxes, and from the device's pressure
 * field.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EldaVan.FDTD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EldaVan.Tests
{
    /// <summary>The main window's simulation jobs, through its own handlers.</summary>
    public class SimulationJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own form, and
        /// Dispose releases it.
        /// </summary>
        readonly SakaForm _form = new SakaForm();

        public SimulationJobTests()
        {
            // As Form1_Load: the sample room, then the largest dimension through the text box.
            Private.OpenWallFile(_form, "SampleRoom2_export.xml");
            Control("textBoxLargestDim").Text = "7.575";
            Click("buttonSetLargestDim_Click");
        }

        public void Dispose() => _form.Dispose();

        /// <summary>
        /// Passes the form as sender and empty event arguments, as a real control event would.
        /// </summary>
        void Click(string handler) => Private.Call(_form, handler, _form, EventArgs.Empty);

        T Field<T>(string name) => Private.Get<T>(_form, name);

        Control Control(string name) => Field<Control>(name);

        CSimulationSpace Space => Field<CSimulationSpace>("_simulationSpace");

        /// <summary>
        /// Copies the device's pressure field into a host array shaped like the space's extent.
        /// </summary>
        float[,,] Pressure() => SimulationRuleTests.Pressure(Space, Field<Cudafy.Host.GPGPU>("_gpu"));

        static bool IsWhite(Color c) => c.R == 255 && c.G == 255 && c.B == 255;

        /// <summary>
        /// Flattens the bitmap row by row: index i is pixel (i % width, i / width), so in a 16-wide
        /// bitmap pixel (8, 3) is index 3*16+8 = 56.
        /// </summary>
        static Color[] Pixels(Bitmap b) =>
            Enumerable.Range(0, b.Width * b.Height).Select(i => b.GetPixel(i % b.Width, i / b.Width)).ToArray();

        [Fact]
        public void PrepareBuildsTheSpaceFromTheRoom()
        {
            // The default length is read the same where the decimal separator is a comma.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE a comma is the decimal separator and a dot groups digits, so a
            // culture-bound parse would read "7.575" as 7575.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Click("buttonSetLargestDim_Click"); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Click("ButtonPrepareClick");

            // With 16 cells along the largest side, each cell is 7.575 / 16 ≈ 0.4734.
            Assert.Equal(7.575f / 16, Space.GridSettings.DX, 6);

            // The room becomes a 16 by 10 by 6 grid, and the cells below carry the room's material
            // indices.
            Assert.Equal(new[] { 16, 10, 6 }, new[] { Space.KindE.X, Space.KindE.Y, Space.KindE.Z });
            var walls = Space.TheWalls.DevMaterialData;
            Assert.Equal(1, walls[5, 5, 0]);
            Assert.Equal(3, walls[0, 3, 1]);
            Assert.Equal(0, walls[8, 3, 3]);
            Assert.Matches(@"^\d+ MB$", Control("labelFreeMem").Text);
            // Each slice slider's maximum is the last index on its axis, one less than the extent.
            Assert.Equal(new[] { 15, 9, 5 }, new[] { "trackBarSliceX", "trackBarSliceY", "trackBarSliceZ" }.Select(n => Field<TrackBar>(n).Maximum));
        }

        [Fact]
        public void PrepareStopsWithAMessageOnBadLargestDimensionOrNoCells()
        {
            // "seven" can't be parsed, so no largest dimension is stored, and Prepare then refuses
            // and leaves the space null.
            Control("textBoxLargestDim").Text = "seven";
            Click("buttonSetLargestDim_Click");
            Click("ButtonPrepareClick");

            Assert.Equal("Could not interpret. Try again", Control("labelSetOK").Text);
            Assert.Contains("You must set the largest space dimension first", Control("textBoxDebugOutput").Text);
            Assert.Null(Space);

            // A zero extent makes the cell count along the largest side zero, which Prepare
            // reports instead of building a space.
            Private.Set(_form, "_materialModel", new Material.MaterialModel(new Material.Extent(0, 0, 0)));
            Click("ButtonPrepareClick");
            Assert.Contains("Largest dimension cell count should be positive", Control("textBoxDebugOutput").Text);
        }

        [Fact]
        public void IterateStepsAndDrawsTheSlices()
        {
            Click("ButtonPrepareClick");
            Click("ButtonIterateClick");
            // Snapshot after the first step, to show that the second step changes the field.
            var afterPulse = Pressure();
            Click("ButtonIterateClick");

            Assert.Equal("2", Control("labelGeneration").Text);
            Assert.NotEqual(afterPulse[9, 3, 3], Pressure()[9, 3, 3]);
            // The microphone's graph has time on its axis, over the recordings as they grow.
            var time = Field<ZedGraph.ZedGraphControl>("zg1").GraphPane.XAxis.Scale;
            // The recording buffer starts at 64 samples, so the time axis ends at 64 steps' worth
            // of time.
            Assert.Equal(64 * Space.DT, time.Max, 6);
            // At generation 64 the next sample falls past the 64 slots, so the buffer grows to 128
            // and the axis follows.
            Space.Generation = 64;
            Click("ButtonIterateClick");
            Assert.Equal(128 * Space.DT, time.Max, 6);
            Assert.All(new[] { "pictureBoxXY", "pictureBoxZY", "pictureBoxXZ" }, n => Assert.NotNull(Field<PictureBox>(n).Image));
            // Slice 0 of Z is the floor.
            Assert.All(Pixels(Field<FDTDDrawMachine>("_drawMachineXY").Bitmap), c => Assert.True(IsWhite(c)));
        }

        [Fact]
        public void TogglePauseRunsStepsOnTheTimerUntilTheEndTime()
        {
            Click("ButtonPrepareClick");
            var timer = Field<Timer>("_runSimulationTimer");
            ((CheckBox)Control("checkBoxDoDraw")).Checked = true;

            Click("buttonToggleSimPause_Click");
            // Ticks are fired by hand; each tick advances one generation, so two ticks show "2".
            Click("runSimulationTimer_Tick");
            Click("runSimulationTimer_Tick");
            Assert.True(timer.Enabled);
            Assert.Equal("2", Control("labelGeneration").Text);
            Assert.NotNull(Field<PictureBox>("pictureBoxXY").Image);

            Click("buttonToggleSimPause_Click");
            Assert.False(timer.Enabled);

            Click("buttonToggleSimPause_Click");
            // Sets the generation at the first step whose time reaches 1.089, so the next tick
            // ends the run and stops the timer.
            Space.Generation = (int)Math.Ceiling(1.089f / Space.DT);
            Click("runSimulationTimer_Tick");
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void ResetClearsTheGenerationTheFieldAndTheDebugBox()
        {
            Click("ButtonPrepareClick");
            Click("ButtonIterateClick");
            Control("textBoxDebugOutput").Text = "text";

            Click("ButtonResetClick");

            Assert.Equal("0", Control("labelGeneration").Text);
            Assert.Equal(0, Space.Generation);
            // Reset zeroes the pressure on the device as well as the counter.
            Assert.All(Pressure().Cast<float>(), p => Assert.Equal(0f, p));
            Assert.Equal("", Control("textBoxDebugOutput").Text);
        }

        [Fact]
        public void ReadMicsListsTheRecordedSamples()
        {
            Click("ButtonPrepareClick");
            Click("ButtonReadMicsClick");
            var lines = Control("textBoxDebugOutput").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Before any step, each of the 64 recording slots prints as 0.
            Assert.Equal(Enumerable.Repeat("0", 64), lines);

            for (var i = 0; i < 12; i++) Click("ButtonIterateClick");
            Click("ButtonReadMicsClick");
            lines = Control("textBoxDebugOutput").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // After 12 steps, at least one of the first 12 samples has picked up the pulse.
            Assert.Contains(lines.Take(12), s => float.Parse(s) != 0);
        }

        [Fact]
        public void ViewControlsRedrawTheSlices()
        {
            Click("ButtonPrepareClick");
            Click("ButtonIterateClick");
            var slices = Field<FDTDDrawMachine>("_drawMachineXY");
            var before = Field<PictureBox>("pictureBoxXY").Image;

            Field<TrackBar>("trackBarSliceZ").Value = 3;
            Click("TrackBarSliceZ_Scroll");
            var inside = Pixels(slices.Bitmap);
            Assert.NotSame(before, Field<PictureBox>("pictureBoxXY").Image);
            // The room's walls border the slice; the air inside is not white.
            Assert.True(IsWhite(inside[0]));
            // Index 3*16+8 is pixel (8, 3) of the Z = 3 slice, an air cell, while pixel (0, 0) is
            // on the wall border.
            Assert.False(IsWhite(inside[3 * 16 + 8]));

            Field<TrackBar>("trackBarWeight").Value = 40;
            Click("TrackBarWeightScroll");
            // A weight slider value of 40 gives a display scale of 100.
            Assert.Equal(100f, Field<DisplaySettings>("_displaySettingsXY").ScaleBoth, 3);

            // Each of these handlers redraws, so the XZ picture box gets a new image object each
            // time.
            foreach (var handler in new[] { "CheckBoxMurCheckedChanged", "RadioButtonXCheckedChanged", "trackBarSliceX_Scroll", "trackBarSliceY_Scroll" })
            {
                var image = Field<PictureBox>("pictureBoxXZ").Image;
                Click(handler);
                Assert.NotSame(image, Field<PictureBox>("pictureBoxXZ").Image);
            }
        }

        [Fact]
        public void SourceDbSliderChangesTheSourceAmplitude()
        {
            Click("ButtonPrepareClick");
            // At 100 dB the amplitude is 20e-6 × 10^(100/20) = 2, which matches the conversion in
            // the decibel test.
            Field<TrackBar>("trackBarSourceSPL").Value = 100;

            Click("TrackBarSourceSPLScroll");

            Assert.Equal(2f, Space.GetSource(0).PressureAmplitude, 4);
            // Changing the level keeps the source's position.
            Assert.Equal(8, Space.GetSource(0).X);
        }

        [Fact]
        public void FreeShowsMoreFreeMemoryOnceDroppedSpacesAreCollected()
        {
            // A 64-cube space takes enough device memory that freeing one shows up in the label.
            Field<NumericUpDown>("numericUpDownExtentSides").Value = 64;
            Click("ButtonCreateExtentClick");
            Click("ButtonPrepareClick");
            // The second Prepare drops the first space, so two are alive until they are collected.
            Click("ButtonPrepareClick");
            var withTwoSpaces = int.Parse(Control("labelFreeMem").Text.Split(' ')[0]);

            Click("ButtonFreeMemoryClick");
            GC.WaitForPendingFinalizers();
            // The label is refreshed on a delay timer, so its tick is fired by hand once
            // finalizers have run.
            Click("_freeMemoryDelayBeforeUpdateFreeMemoryLabelTimer_Tick");

            Assert.True(int.Parse(Control("labelFreeMem").Text.Split(' ')[0]) > withTwoSpaces);
        }

        [Fact]
        public void CreateExtentGivesAnOpenSpaceThatRuns()
        {
            // An extent made from the side count has no walls, so every material cell is 0.
            Field<NumericUpDown>("numericUpDownExtentSides").Value = 8;
            Click("ButtonCreateExtentClick");
            Click("ButtonPrepareClick");
            Click("ButtonIterateClick");

            Assert.Equal(new[] { 8, 8, 8 }, new[] { Space.KindE.X, Space.KindE.Y, Space.KindE.Z });
            Assert.All(Space.TheWalls.DevMaterialData.Cast<byte>(), b => Assert.Equal(0, b));
            Assert.Equal("1", Control("labelGeneration").Text);
        }
    }
}
