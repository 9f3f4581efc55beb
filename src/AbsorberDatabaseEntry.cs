/*
 * Builds one absorber record from a band coefficient array. It stores the identifier and text,
 * wraps the coefficients, classifies the absorber type, and derives R, m and d through a
 * RindelImpedanceEstimation. ToArray and NamesTypesArray describe the same six columns in the same
 * order, so a row from one lines up with the headers from the other. The last column carries the
 * entry object itself.
 */
using System;

namespace EldaVan
{
    class AbsorberDatabaseEntry
    {
        int number;

        internal int ID
        {
            get { return number; }
            set { number = value; }
        }
        string description;

        internal string Description
        {
            get { return description; }
            set { description = value; }
        }
        AbsorberCoefficients absorberCoefficients;

        internal AbsorberCoefficients AbsorberCoefficients
        {
            get { return absorberCoefficients; }
            set { absorberCoefficients = value; }
        }
        internal RindelImpedanceEstimation.AbsorberType AbsorberType;
        internal float R;
        internal float m;
        internal float d;
        public AbsorberDatabaseEntry(int number, string description, float[] coefficients)
        {
            this.ID = number;
            this.Description = description;
            this.AbsorberCoefficients = new AbsorberCoefficients(coefficients);

            this.AbsorberType = RindelImpedanceEstimation.GuessAbsorberType(coefficients);

            RindelImpedanceEstimation rie = new RindelImpedanceEstimation(coefficients, 413.3f);
            this.R = rie.EstimatedResistanceTerm;
            // Both values share one catch, so if EstimateD throws after EstimateM has succeeded,
            // the computed m is discarded and both become NaN.
            try
            {
                this.m = rie.EstimateM();
                this.d = rie.EstimateD(340f);
            }
            catch (NotImplementedException)
            {
                m = float.NaN;
                d = float.NaN;
            }
        }

        internal object[] ToArray()
        {
            // Column order must match NamesTypesArray. The final element is this entry, so a table
            // row can lead back to its source object.
            return new object[]{ID, AbsorberCoefficients.ToString(), this.AbsorberTypeString, this.ImpedanceModelString, Description, this};
        }

        protected string AbsorberTypeString
        {
            get
            {
                return AbsorberType.ToString();
            }
        }

        internal static object[][] NamesTypesArray()
        {
            return new object[][]{new object[]{"ID", typeof(int)},
                new object[]{"Coefficients", typeof(string)},
                new object[]{"Type", typeof(string)},
                new object[]{"Impedance model", typeof(string)},
                new object[]{"Description", typeof(string)},
                new object[]{"entry", typeof(AbsorberDatabaseEntry)} // store entry itself
            };
        }

        public object ImpedanceModelString
        {
            get
            {
                // Each value has a fixed number of decimals: R 12.34, m 0.5 and d 0.0123 give "R:
                // 12.3, m: 0.50, d: 0.012".
                return string.Format("R: {0:0.0}, m: {1:0.00}, d: {2:0.000}", R, m, d);
            }
        }
    }
}
