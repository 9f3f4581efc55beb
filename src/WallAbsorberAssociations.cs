/*
 * Pairs each material name with an absorber entry at the same index and exposes one list item per
 * material for data binding. The mapping array is sized from the material count at construction,
 * so positions line up with the names. Associate writes an entry and raises PropertyChanged with
 * "[]", and GetList builds a fresh item list on each call.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace EldaVan {
    class WallAbsorberAssociations : IListSource, INotifyPropertyChanged {
        IList _listBoxList;
        private readonly IList<AbsorberDatabaseEntry> _absorberMappings;
        private readonly IList<string> _materialsArray; 
        public WallAbsorberAssociations(IList<string> materialsArray ) {
            _materialsArray = materialsArray;
            // Entries start null until Associate sets them; the length is fixed at the material
            // count at this point.
            _absorberMappings = new AbsorberDatabaseEntry[Count];
        }

        public int Count {
            get { return _materialsArray.Count;}
        }
        public IList<string> MaterialsArray {
            get {
                return _materialsArray;
            }
        }
        public IList<AbsorberDatabaseEntry> AbsorberMappings {
            get {
                return _absorberMappings;
            }
        }

        #region IListSource members

        /// <summary>
        /// Each call rebuilds the list, with item i referring back to this object and index i.
        /// </summary>
        public IList GetList() {
            _listBoxList = new List<AssocListItem>( Count );
            for (int i = 0; i < Count; i++ ) _listBoxList.Add(new AssocListItem(this,i));
            return _listBoxList;
        }
        public bool ContainsListCollection {
            get { return false; }
        }
        #endregion

        #region PropertyListCollection

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        
        #endregion

        /// <summary>
        /// An index outside the material count throws from the array before any event is raised.
        /// </summary>
        internal void Associate( int indexToAssociate, AbsorberDatabaseEntry absorber) {
            _absorberMappings[indexToAssociate] = absorber;
            if (PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs( "[]" ) );
        }
    }
}
