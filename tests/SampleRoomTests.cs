/*
 * Checks how MaterialModel turns XML positions into grid cells, using the bundled sample room, a
 * file opened through the main window, and a small inline document. It also checks Extent's rules
 * for dimension count, indexing and step size.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EldaVan.Material;
using Xunit;

namespace EldaVan.Tests
{
    public class SampleRoomTests
    {
        [Fact]
        public void StartReadsTheSampleRoomFromTheWorkingDirectory()
        {
            var model = new MaterialModel("SampleRoom2_export.xml");

            Assert.Equal(new[] { 16, 10, 6 }, new[] { model.Extent.X, model.Extent.Y, model.Extent.Z });
            Assert.Equal(16, model.Extent.GetMax());
            Assert.Equal(new[] { "Floor", "Walls", "Door", "Ceiling" }, model.ProduceMaterialsArray());

            // Keying the cells by position and comparing the counts shows that no two cells share
            // a position.
            var cells = model.Cells.ToDictionary(c => (c.Position.X, c.Position.Y, c.Position.Z), c => c.MaterialByte);
            Assert.Equal(model.Cells.Length, cells.Count);
            // The bytes are material index plus one, so 1 is Floor and 4 is Ceiling.
            Assert.Equal(1, cells[(0, 0, 0)]);
            Assert.Equal(1, cells[(15, 9, 0)]);
            Assert.Equal(2, cells[(15, 4, 2)]);
            Assert.Equal(3, cells[(0, 3, 1)]);
            Assert.Equal(4, cells[(15, 9, 5)]);
            // Only the box's surface is solid: the inside, where source and microphone go, is air.
            Assert.All(cells.Keys, p => Assert.True(p.Item1 % 15 == 0 || p.Item2 % 9 == 0 || p.Item3 % 5 == 0));
            // The surface of a 16 by 10 by 6 box: 320 cells on the two z faces, 128 on the two y
            // faces between them, and 64 on the x ends that remain (8 by 4 each). That gives 512.
            Assert.Equal(2 * 16 * 10 + 2 * 16 * 4 + 2 * 8 * 4, cells.Count);
        }

        [Fact]
        public void XmlButtonsFileListsItsMaterialsInTheGrid()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<room><position><x>0</x><y>0</y><z>0</z><material>Glass</material></position>" +
                "<position><x>1</x><y>1</y><z>1</z><material>Concrete</material></position></room>");
            using (var form = new SakaForm())
            {
                Private.OpenWallFile(form, path);
                File.Delete(path);

                var rows = Private.Get<DataGridView>(form, "_gridAssoc").Rows.Cast<DataGridViewRow>();
                Assert.Equal(new[] { "1 Glass", "2 Concrete" }, rows.Select(r => r.Cells["MaterialNumber"].Value + " " + r.Cells["MaterialName"].Value));
                // The x positions 0 and 1 give two cells along x.
                Assert.Equal(2, form.Extent.X);
            }
        }

        [Fact]
        public void CellsAreIndexedFromEachAxisMinimumInSteps()
        {
            var doc = XDocument.Parse(
                "<r><position><x>10</x><y>-1</y><z>2</z><material>B</material></position>" +
                "<position><x>11</x><y>1</y><z>2</z><material>A</material></position>" +
                "<position><x>12</x><y>3</y><z>2</z><material>B</material></position>" +
                "<position><x>10</x><y>5</y><z>2</z></position></r>");

            var model = new MaterialModel(doc);

            // x 10, 11, 12 from minimum 10 in steps of 1 gives 3 cells. y −1, 1, 3, 5 in steps of
            // 2 gives 4 cells. The single z gives 1 cell.
            Assert.Equal(new[] { 3, 4, 1 }, new[] { model.Extent.X, model.Extent.Y, model.Extent.Z });
            // Materials are listed in order of first appearance, so B is index 0 (byte 1) and A is
            // index 1 (byte 2).
            Assert.Equal(new[] { "B", "A" }, model.ProduceMaterialsArray());
            Assert.Equal(new[] { 0, 1, 2, 0 }, model.Cells.Select(c => c.Position.X));
            Assert.Equal(new[] { 0, 1, 2, 3 }, model.Cells.Select(c => c.Position.Y));
            // All cells share one z, so that axis has one cell.
            Assert.Equal(new[] { 0, 0, 0, 0 }, model.Cells.Select(c => c.Position.Z));
            // A position without a material keeps index 0.
            Assert.Equal(new byte[] { 1, 2, 1, 1 }, model.Cells.Select(c => c.MaterialByte));
        }

        [Fact]
        public void ExtentRules()
        {
            Assert.Throws<ExtentDimensionException>(() => new Extent(new[] { 1, 2 }));

            var extent = new Extent(new[] { 4, 7, 5 });
            Assert.Equal(7, extent.GetMax());
            Assert.Equal(5, extent[FDTD.SliceDimension.Z]);
            // Neither an undefined axis nor an index past Z throws; both give 0.
            Assert.Equal(0, extent[FDTD.SliceDimension.Undefined]);
            Assert.Equal(0, extent[3]);

            extent.SetFloatRange('y', 1f, 4f);
            // An unknown axis letter throws nothing.
            extent.SetFloatRange('q', 9f, 10f);
            // The y range 1 to 4 over 7 cells gives 3 / (7 − 1) = 0.5 between cell centres.
            Assert.Equal(0.5f, extent.GetStepSize(1));
        }
    }
}
