/*
 * Presents one row of a wall-absorber association table and reads every value live from the shared
 * WallAbsorberAssociations. A zero-based index gives a one-based material number, the material's
 * name and a text for its mapped absorber.
 */
namespace EldaVan
{
    class AssocListItem
    {
        private readonly int _index;
        private readonly WallAbsorberAssociations _wallAbsorberAssociations;

        public AssocListItem(WallAbsorberAssociations wallAbsorberAssociations, int index)
        {
            _wallAbsorberAssociations = wallAbsorberAssociations;
            _index = index;
        }

        public int MaterialNumber
        {
            get { return _index + 1; }
        }

        public string MaterialName
        {
            get { return _wallAbsorberAssociations.MaterialsArray[_index]; }
        }

        public string Absorber
        {
            get
            {
                // Null when the material has no mapping; otherwise shows d to two decimals and the
                // 125 Hz band coefficient.
                return _wallAbsorberAssociations.AbsorberMappings[_index] == null ? 
                    null : string.Format("d={0:0.00}, abs={1}", _wallAbsorberAssociations.AbsorberMappings[_index].d, 
                    _wallAbsorberAssociations.AbsorberMappings[_index].AbsorberCoefficients.ToBandCoefficients().Alpha125HzBand);
            }
        }
    }
}
