using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace EldaVan.Material
{
    class MaterialModel
    {

        #region Xml parsing methods

        /// <summary>
        /// Produces a mapping of material names to indices, in the order that they are in the dictionary.
        /// </summary>
        public Dictionary<string, int> MaterialNames {
            get { return _materialNames;}
        }
        /// <summary>
        /// Basically this function produces a material name -> indice of _materialNames array mapping,
        /// so it tells where the array representation of those materials are in the _materialNames array.
        /// </summary>
        /// <returns></returns>
        public IList<string> ProduceMaterialsArray(){
            string[] arr = new string[_materialNames.Count];
            foreach(KeyValuePair<string, int> item in _materialNames) {
                arr[item.Value] = item.Key;
            }
            return arr;
        }

        /// <summary>
        /// The grid size on each axis is taken as the number of distinct coordinate values, e.g. x
        /// values of 0, 0.5 and 1 give 3 cells.
        /// </summary>
        private static Extent GuessExtent(XContainer docRoot) {
            int[] arr = new int[XYZ.Length];
            int i = 0;
            foreach(var xyz in XYZ) {
                var distinct = (from e in docRoot.Descendants(xyz)
                               select (float)e).Distinct();
                arr[i++] = distinct.Count();
            }
            
            return new Extent(arr);
        }
        private static IEnumerable<String> GetMaterialNames(XContainer docRoot) {
            var materialNames = (from e in docRoot.Descendants("material")
                                select e.Value).Distinct();

            return materialNames.ToArray<String>();
        }

        #endregion

        private readonly Dictionary<string, int> _materialNames = new Dictionary<string, int>(); 

        public MaterialModel(Extent ex) {
            _cellCount = 0;
            _cells = null;
            FromExtentOpenSpace(ex);
        }
        public MaterialModel(string filename) {
            LoadAndProcess(filename);
        }
        public MaterialModel(XDocument doc) {
            LoadAndProcessDoc(doc);
        }

        #region Public members

        /// <summary>
        /// Simple rectangular grid dimensions -- essentially different from the cells set at material specifiers.
        /// </summary>
        public Extent Extent {
            get { return _extent;}
        }
        internal Cell[] Cells {
            get { return _cells;}
            set { _cells = value; }
        }
        #endregion

        #region Non-public members

        private Extent _extent;
        private int _cellCount;
        private Cell[] _cells;

        private void FromExtentOpenSpace(Extent extent) {
            _extent = extent;
        }

        private XDocument LoadXDocumentFromFile(string filename) {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(filename, settings)) {
                return XDocument.Load(reader);
            }
        }
        private void LoadAndProcess(string filename) {
            var doc = LoadXDocumentFromFile(filename);
            LoadAndProcessDoc(doc);
        }
        private void LoadAndProcessDoc(XDocument doc) {
            var root = doc.Root;
            if (root == null) return;
            _extent = GuessExtent(doc.Root);

            // FI: map material names to indices. 
            int count = 0;
            foreach(string s in GetMaterialNames(doc.Root)) {
                _materialNames.Add(s,count);
                count++;
            } // FI: null array is predefined field member, hence this does not require reallocation as I had feared.
            
            _cellCount = doc.Descendants("position").Count();

            foreach(var xyz in XYZ) {
                var min = doc.Descendants(xyz).Min( e => (float) e );
                var max = doc.Descendants(xyz).Max(e => (float)e);
                _extent.SetFloatRange(xyz[0], min, max);
            }
            _cells = new Cell[_cellCount];
            var positions = root.Descendants("position");
            int j = 0; // FI: itemindex
            foreach(var node in positions) {
                var c = new Cell(0);
                var material = node.Element("material");
                if (material != null) {
                    // Names are all pre-registered from the same document, so this branch is
                    // normally not taken.
                    if (!_materialNames.ContainsKey( material.Value )) _materialNames[material.Value] = _materialNames.Count + 1;
                    c.MaterialIndex = _materialNames[material.Value];
                }
                var p = new Point();
                for(int i = 0; i < XYZ.Length; i++) {
                    var xyz = XYZ[i];
                    // Coordinates are shifted to start at the axis minimum and rounded to the
                    // nearest step, e.g. 1.26 with min 1.0 and step 0.1 gives index 3.
                    var abspos = (float) node.Element( xyz ) - _extent.FloatRanges[i].Min;
                    var halfstepresized = (int)(abspos/_extent.GetStepSize(i) + 0.5f); // 0.5 for rounding to int upwards if needed.
                    p[i] = halfstepresized;
                }
                c.Position = p;
                _cells[j] = c;
                j++;
            }
        }

        #endregion
        static readonly string[] XYZ = new[]{"x", "y", "z"};
    }
}
