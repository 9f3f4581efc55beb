/*
 * Tests the simulation core without the window: it builds the sample room's space in the same
 * order as Prepare, steps it with SimpleCalc, and reads the pressure back from the device. Further
 * tests check the absorption table, the slice images, the grid timing values, the clamping of the
 * display slice, the decibel helpers and source mutation. The static Pressure helper is also used
 * by the window tests.
 */
using System.Linq;
using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;
using EldaVan.Material;
using Xunit;

namespace EldaVan.Tests
{
    public class SimulationRuleTests
    {
        readonly MaterialModel _room = new MaterialModel("SampleRoom2_export.xml");
        /// <summary>
        /// Every instance takes device 0 in Cudafy's target mode.
        /// </summary>
        readonly GPGPU _gpu = CudafyHost.GetDevice(CudafyModes.Target, 0);

        /// <summary>The sample room at 7.575 m, built in the order that Prepare builds it.</summary>
        CSimulationSpace Prepare()
        {
            var grid = new GridSettings();
            // Uses the same cell size as the window: 7.575 over 16 cells.
            grid.Setup(7.575f / 16);
            // One source at (8, 3, 3), starting at generation 0; one microphone at (3, 8, 3) and
            // one at (9, 4, 3).
            var space = new CSimulationSpace(_room.Extent.KindE, _gpu, new[] { new Source(8, 3, 3, 440f, 0.02f, 0, 0) },
                new[] { new Microphone(3, 8, 3), new Microphone(9, 4, 3) }, grid);
            space.SetMaterialFrom(_room);
            // Absorber associations start from the room's materials and can be changed per
            // material afterwards.
            space.WallAbsorberAssociations = new WallAbsorberAssociations(_room.ProduceMaterialsArray());
            return space;
        }

        internal static float[,,] Pressure(CSimulationSpace space, GPGPU gpu)
        {
            var p = new float[space.KindE.X, space.KindE.Y, space.KindE.Z];
            gpu.CopyFromDevice(space.TheSoundField.DevP, p);
            return p;
        }

        [Fact]
        public void ThePulseSpreadsWallsStaySilentAndTheMicrophoneRecords()
        {
            var space = Prepare();
            var calc = new SimpleCalc(space, _gpu);
            var walls = space.TheWalls.DevMaterialData;

            // After two steps the pulse covers only a few cells; this count is the baseline for
            // the spread.
            calc.Execute();
            calc.Execute();
            var early = Pressure(space, _gpu).Cast<float>().Count(p => p != 0);
            for (var i = 0; i < 62; i++) calc.Execute();
            // After 64 steps the buffer is still 64 samples, so this copy holds it before it
            // grows.
            var first64 = (float[,])space.GetRecordings().Clone();
            for (var i = 0; i < 8; i++) calc.Execute();
            var p72 = Pressure(space, _gpu);

            Assert.True(p72.Cast<float>().Count(p => p != 0) > early);
            // Index i maps to (i / 60, i / 6 % 10, i % 6) on the 16×10×6 grid; for example, 365
            // gives (6, 0, 5). Every wall cell must keep zero pressure.
            Assert.All(Enumerable.Range(0, walls.Length), i => Assert.True(walls[i / 60, i / 6 % 10, i % 6] == 0 || p72[i / 60, i / 6 % 10, i % 6] == 0));
            var recordings = space.GetRecordings();
            Assert.Equal(128, space.RecordingsLength);
            Assert.Equal(0f, recordings[0, 0]);
            // The far microphone first records something within samples 65 to 71, after the buffer
            // has grown.
            Assert.Contains(Enumerable.Range(65, 7), i => recordings[0, i] != 0);
            // Growing the buffer keeps every microphone's samples in its own row.
            Assert.Contains(Enumerable.Range(0, 64), i => first64[1, i] != 0);
            Assert.All(Enumerable.Range(0, 64), i => Assert.Equal(first64[1, i], recordings[1, i]));
        }

        [Fact]
        public void TheAbsorptionTableHoldsEachPairedMaterialsValueAt125Hz()
        {
            var space = Prepare();
            space.WallAbsorberAssociations.Associate(0, AbsorberTests.Entry(4));
            space.WallAbsorberAssociations.Associate(2, AbsorberTests.Entry(6));

            // Materials that are not associated keep an absorption of 0.
            Assert.Equal(new[] { 0.06f, 0f, 0.35f, 0f }, space.DevAbsorption);
        }

        [Fact]
        public void SlicesSpanTheOtherTwoAxesAndDrawWallsWhite()
        {
            var space = Prepare();
            var walls = space.TheWalls.DevMaterialData;
            foreach (var axis in new[] { SliceDimension.X, SliceDimension.Y, SliceDimension.Z })
            {
                var settings = new DisplaySettings(_room.Extent) { SliceDimension = axis, DisplaySlice = 3 };
                var machine = new FDTDDrawMachine(space, settings, _gpu);
                machine.Launch();
                var image = machine.Bitmap;

                // Sizes are indexed by axis: an X slice is Y by Z (10×6), a Y slice is Z by X
                // (6×16), and a Z slice is X by Y (16×10).
                var size = new[] { new[] { 10, 6 }, new[] { 6, 16 }, new[] { 16, 10 } }[(int)axis];
                Assert.Equal(size, new[] { image.Width, image.Height });
                for (var i = 0; i < image.Width; i++)
                    for (var j = 0; j < image.Height; j++)
                    {
                        var wall = axis == SliceDimension.X ? walls[3, i, j] : axis == SliceDimension.Y ? walls[j, 3, i] : walls[i, j, 3];
                        // ToArgb of -1 is opaque white, and it must appear exactly on wall cells.
                        Assert.Equal(wall != 0, image.GetPixel(i, j).ToArgb() == -1);
                        // Air is drawn with hues from red towards yellow.
                        Assert.True(wall != 0 || image.GetPixel(i, j).R > image.GetPixel(i, j).B);
                    }
            }
        }

        [Fact]
        public void GridSettingsFollowTheCourantCondition()
        {
            var grid = new GridSettings();
            grid.Setup(0.5f);

            // With a cell size of 0.5, FS is 343 × 2 / 0.5 = 1372, and DT is its reciprocal.
            Assert.Equal(1372f, grid.FS, 2);
            Assert.Equal(1f / 1372f, grid.DT, 7);
            Assert.Equal(grid.DT / 0.5f / 1.2041f, grid.CU, 7);
            Assert.Equal(1.2041f * 343f * 343f * grid.DT / 0.5f, grid.CP, 3);
            Assert.Equal(2f, grid.InverseCourantNumber, 4);
            // 343 / 6 / 0.5 ≈ 114.33.
            Assert.Equal(343f / 6 / 0.5f, grid.GridMaxFreq, 3);
            Assert.Equal(343f, grid.GridNyquistFreq, 3);
        }

        [Fact]
        public void DisplaySliceIsClampedFromAboveToTheSlicedAxis()
        {
            var settings = new DisplaySettings(new Extent(4, 7, 5));
            var changes = 0;
            settings.Changed += () => changes++;

            settings.SliceDimension = SliceDimension.Y;
            settings.DisplaySlice = 10;
            // On a Y axis of 7 cells the largest slice is 6, so 10 is clamped to 6.
            Assert.Equal(6, settings.DisplaySlice);
            settings.SliceDimension = SliceDimension.X;
            // Switching to X, with 4 cells, clamps slice 6 down to 3.
            Assert.Equal(3, settings.DisplaySlice);
            settings.DisplaySlice = -2;
            // Negative values are kept, because the clamp applies only from above.
            Assert.Equal(-2, settings.DisplaySlice);
            // Each of the four assignments raises Changed once.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void DecibelConversions()
        {
            Assert.Equal(20e-6f, Toolbox.DecibelsRefSPL0ToPressure(0), 9);
            // 20e-6 × 10^(94/20) ≈ 1.0024.
            Assert.Equal(1.0024f, Toolbox.DecibelsRefSPL0ToPressure(94), 4);
            Assert.Equal(100f, Toolbox.PressureTodBrefSPL0(2f), 3);
            Assert.Equal(10f, Toolbox.DecibelsRef1ToPressure(20), 4);
            // RoundUpDiv is a ceiling division: 10 / 4 = 2.5 rounds up to 3, and an exact quotient
            // stays as it is.
            Assert.Equal(3, Toolbox.RoundUpDiv(10, 4));
            Assert.Equal(1, Toolbox.RoundUpDiv(16, 16));
        }

        [Fact]
        public void MutateKeepsWhatIsPassedAsMinusOneOrNaN()
        {
            var source = new Source(1, 2, 3, 440f, 0.02f, 5, 1);

            // -1 keeps an integer argument and NaN keeps a float argument, so only Y becomes 7 and
            // the amplitude becomes 3.
            source.Mutate(-1, 7, -1, float.NaN, 3f, -1);

            Assert.Equal(new[] { 1, 7, 3, 1, 5 }, new[] { source.X, source.Y, source.Z, source.Type, source.InvokeAtGeneration });
            Assert.Equal(new[] { 440f, 3f }, new[] { source.Frequency, source.PressureAmplitude });
        }
    }
}
