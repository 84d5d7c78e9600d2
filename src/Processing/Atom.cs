/*
 * Holds one record from the input file: a position in file units, the unit cell length, a position
 * number used for masking, a type label, and probabilities that AtomBuldier turns into color and
 * transparency.
 */
using System;

namespace ComplexAlloysVisualisation
{
    public class Atom
    {
        /// <summary>
        /// Multiplier that AtomBuldier applies to X, Y and Z before placing a sphere.
        /// </summary>
        public static readonly double ToAngstrom = 28.239;

        public double X
        {
            get;
            set;
        }

        public double Y
        {
            get;
            set;
        }

        public double Z
        {
            get;
            set;
        }

        public int UnitCellLength
        {
            get;
            set;
        }

        public int PositionNumber
        {
            get;
            set;
        }

        public String AtomType
        {
            get;
            set;
        }

        public double Prob
        {
            get;
            set;
        }

        public double VacancyProbability
        {
            get;
            set;
        }

        public double AluminiumProbability
        {
            get;
            set;
        }

        public double MagnesiumProbability
        {
            get;
            set;
        }
    }
}
