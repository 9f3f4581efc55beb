/*
 * Tests the absorber database reader, the guess of the absorber type, the impedance estimates, and
 * the pairing of entries with wall materials. Most checks use entries of the bundled LI8 database,
 * which Entry looks up by ID.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EldaVan.Tests
{
    public class AbsorberTests
    {
        /// <summary>
        /// Reads the file again on every call. Single throws if the ID is missing or appears more
        /// than once.
        /// </summary>
        internal static AbsorberDatabaseEntry Entry(int id) =>
            new AbsorberDatabase("absorpsjonsdatabasen til lannerio MATERIAL-MC-jan2008.LI8").Database.Single(e => e.ID == id);

        [Fact]
        public void TheDatabaseKeepsGoodEntriesAndSkipsMalformedOnes()
        {
            var path = Path.GetTempFileName();
            // Each entry is an ID line and a coefficient line, followed by a blank line. Entry 2
            // has a bad coefficient, 99999999999 does not fit in an int, and "not an entry" has no
            // ID. After a double blank line, entry 6 is skipped, but reading resumes with entry 7,
            // which has no blank line after it.
            File.WriteAllText(path, string.Join("\n",
                "1 Good, nine values", "0.10 0.20 0.30 0.40 0.50 0.60 0.70 0.80 0.90", "",
                "2 Bad coefficient", "0.10 x 0.30 0.40 0.50 0.60 0.70 0.80", "",
                "3 Short\tline", "0.5\t0.6", "",
                "99999999999 Number too large", "0.1 0.1 0.1 0.1 0.1 0.1 0.1 0.1", "",
                "not an entry", "0.1", "", "",
                "6 Skipped after two blank lines", "0.1 0.1 0.1 0.1 0.1 0.1 0.1 0.1", "",
                "7 Last, no blank line after", "0.1 0.2 0.3 0.4 0.5 0.6 0.7 0.8"));

            var database = new AbsorberDatabase(path).Database;
            File.Delete(path);

            Assert.Equal(new[] { 1, 3, 7 }, database.Select(e => e.ID));
            Assert.Equal("Short\tline", database[1].Description);
            // Nine values keep only the first eight, each shown with two decimals.
            Assert.Equal("0.10 0.20 0.30 0.40 0.50 0.60 0.70 0.80", database[0].AbsorberCoefficients.ToString());
            // Two tab-separated values are kept, and the six missing coefficients become 0.
            Assert.Equal("0.50 0.60 0.00 0.00 0.00 0.00 0.00 0.00", database[1].AbsorberCoefficients.ToString());
            Assert.Equal(11, new AbsorberDatabase("absorpsjonsdatabasen til lannerio MATERIAL-MC-jan2008.LI8").Database.Count);
        }

        [Fact]
        public void TheTypeFollowsTheShapeOfTheCurveFrom125To1000Hz()
        {
            // Value 0 lies outside the 125 to 1000 Hz range in the test's name, so the 9 there
            // still gives Porous.
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Porous, RindelImpedanceEstimation.GuessAbsorberType(new[] { 9f, .1f, .2f, .3f, .4f }));
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Porous, RindelImpedanceEstimation.GuessAbsorberType(new[] { 0f, .3f, .3f, .3f, .3f }));
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Membrane, RindelImpedanceEstimation.GuessAbsorberType(new[] { 0f, .5f, .4f, .3f, .9f }));
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Resonator, RindelImpedanceEstimation.GuessAbsorberType(new[] { 0f, .1f, .6f, .95f, .93f }));
            Assert.Throws<ArgumentException>(() => new BandCoefficients(new[] { .1f, .2f, .3f, .4f }));
            // The 0.9 values at 250 and 500 Hz tie, and the lower band is reported.
            Assert.Equal(FrequencyBand.Band250Hz, new BandCoefficients(new[] { 0f, .2f, .9f, .9f, .1f }).BandOfMaximum);
        }

        [Fact]
        public void TheImpedanceEstimateOfEachType()
        {
            var porous = Entry(4);
            // The row shows d rounded to 0.055, while the property holds about 0.0548.
            Assert.Equal(new object[] { 4, "0.03 0.06 0.20 0.65 0.90 0.95 0.98 0.98", "Porous", "R: 347.8, m: 0.00, d: 0.055", "Mineral wool board 25 mm on hard backing", porous },
                porous.ToArray());
            Assert.Equal(0.0548f, porous.d, 4);

            var membrane = Entry(6);
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Membrane, membrane.AbsorberType);
            Assert.Equal(4006.59f, membrane.R, 1);
            Assert.Equal(2.1687f, membrane.m, 3);
            Assert.Equal(float.PositiveInfinity, membrane.d);

            var resonator = Entry(10);
            Assert.Equal(RindelImpedanceEstimation.AbsorberType.Resonator, resonator.AbsorberType);
            Assert.Equal(289.854f, resonator.R, 2);
            Assert.Equal(0.14579f, resonator.m, 4);
            Assert.Equal(0.18489f, resonator.d, 4);
        }

        [Fact]
        public void PairingShowsThicknessAndThe125HzAbsorptionInTheMaterialRow()
        {
            var associations = new WallAbsorberAssociations(new[] { "Floor", "Walls" });
            string changed = null;
            associations.PropertyChanged += (s, e) => changed = e.PropertyName;

            associations.Associate(1, Entry(4));

            var rows = associations.GetList().Cast<AssocListItem>().ToArray();
            // The notification names "[]", the indexer, rather than a single property.
            Assert.Equal("[]", changed);
            // Material numbers count from 1, so Associate(1) pairs the second material, "Walls".
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.MaterialNumber));
            Assert.Equal("Walls", rows[1].MaterialName);
            Assert.Null(rows[0].Absorber);
            // abs is 0.06, the second of entry 4's coefficients, which the test name calls the 125
            // Hz value. d 0.0548 is shown as 0.05.
            Assert.Equal("d=0.05, abs=0.06", rows[1].Absorber);
        }
    }
}
