using System;
using System.Linq;

namespace AdjacencyAnalysisModule
{
    /// <summary>
    /// Wraps a RareMatrix so that rows are transitions and columns are places; every accessor takes
    /// the place index first and the transition index second.
    /// </summary>
    public class AdjacencyMatrix<ValueType, ValueCalculator> where ValueCalculator : ICalculator<ValueType>, new()
        where ValueType : IConvertible
    {
        /// <summary>
        /// The wrapper never copies this matrix, so a RareMatrix passed to the constructor stays
        /// shared with the caller.
        /// </summary>
        private RareMatrix<ValueType, ValueCalculator> matrix;

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a m*n adjacency matrix (all values are 0).
        /// </summary>
        /// <param name="numberOfPlaces">Number of colomns of the adjacency matrix</param>
        /// <param name="numberOfTransitions">Number of rows of the adjacency matrix</param>
        public AdjacencyMatrix(int numberOfPlaces, int numberOfTransitions)
        {
            // RareMatrix is built with places first and transitions second, while the properties
            // below read Rows as transitions and Columns as places.
            matrix = new RareMatrix<ValueType, ValueCalculator>(numberOfPlaces, numberOfTransitions);
        }

        /// <summary>
        /// Initializes an adjacency matrix with an existing rare matrix.
        /// </summary>
        /// <param name="rarematrix">A rare matrix</param>
        public AdjacencyMatrix(RareMatrix<ValueType, ValueCalculator> rarematrix)
        {
            // The given matrix is kept by reference, so later changes through either object show
            // in both.
            matrix = rarematrix;
        }

        #endregion


        #region MANIPULATING THE MATRIX
        /// <summary>
        /// Place comes first here to match GetItem, even though a row is a transition.
        /// </summary>
        public void AddItem(int placeID, int transitionID, ValueType value)
        {
            matrix.AddItem(placeID, transitionID, value);
        }
        public void OverwriteItem(int placeID, int transitionID, ValueType value)
        {
            matrix.OverwriteItem(placeID, transitionID, value);
        }

        /// <summary>
        /// Column (place) index first, row (transition) index second, the reverse of the usual
        /// row-then-column order.
        /// </summary>
        public ValueType GetItem(int place_colID, int transition_rowID)
        {
            return matrix.GetItem(place_colID, transition_rowID);
        }
        public bool SafeGetItem(int placeID, int transitionID, out ValueType value)
        {
            return matrix.SafeGetItem(placeID, transitionID,out value);
        }

        /// <summary>
        /// A row holds one entry per place for the given transition.
        /// </summary>
        public ValueType[] GetRow(int transitionID)
        {
            return matrix.GetRow(transitionID);
        }
        /// <summary>
        /// A column holds one entry per transition for the given place.
        /// </summary>
        public ValueType[] GetColumn(int placeID)
        {
            return matrix.GetColumn(placeID);
        }

        #endregion

        /// <summary>
        /// Read from the live matrix, so this changes after DeleteRow or AddRow.
        /// </summary>
        public int Transitions
        {
            get
            {
                return matrix.Rows;
            }
        }

        public int Places
        {
            get
            {
                return matrix.Columns;
            }
        }

        /// <summary>
        /// Deleting the selected row from the matrix.
        /// </summary>
        /// <param name="transitionID">Row's ID</param>
        public void DeleteRow(int transitionID)
        {
            matrix.DeleteRow(transitionID);
        }

        /// <summary>
        /// Multiply the selected row with a selected value
        /// </summary>
        /// <param name="transitionID">Row's ID</param>
        /// <param name="value">A multiplicator value</param>
        public void MultiplyRow(int transitionID,ValueType value)
        {
            matrix.MultiplyRow(transitionID, value);
        }
        /// <summary>
        /// Add a new row in the matrix
        /// </summary>
        /// <param name="newrow">Array</param>
        /// <returns>Returns 1 if it's ok.</returns>
        public int AddRow(ValueType[] newrow)
        {
            return matrix.AddRow(newrow);
        }

        /// <summary>
        /// To print the upper left quarter of the matrix
        /// </summary>
        public void WriteDiag()
        {
            matrix.WriteDiag();
        }

        /// <summary>
        /// To print the whole matrix
        /// </summary>
        public string WriteMatrix()
        {
            return matrix.WriteMatrix();
        }

        /// <summary>
        /// Returns a copy of the current matrix.
        /// </summary>
        public AdjacencyMatrix<ValueType, ValueCalculator> Clone()
        {
            // Passing false keeps the same orientation; the clone shares no storage with this
            // matrix through this wrapper.
            RareMatrix<ValueType, ValueCalculator> rm = matrix.Clone(false);
            AdjacencyMatrix<ValueType, ValueCalculator> clone = new AdjacencyMatrix<ValueType, ValueCalculator>(rm);
            return clone;
        }

        /// <summary>
        /// Returns a transposed copy of the current matrix.
        /// </summary>
        public TransposedAdjacencyMatrix<ValueType, ValueCalculator> TransposedClone()
        {
            // Passing true swaps rows and columns, so the copy fits the transposed wrapper, which
            // indexes rows by place.
            RareMatrix<ValueType, ValueCalculator> rm = matrix.Clone(true);
            TransposedAdjacencyMatrix<ValueType, ValueCalculator> clone = new TransposedAdjacencyMatrix<ValueType, ValueCalculator>(rm);
            return clone;
        }

        /// <summary>
        /// Returns a double clone of the current matrix.
        /// </summary>
        public AdjacencyMatrix<double, DoubleCalculator> CloneDouble()
        {
            // Converts every value to double, for work such as elimination that needs fractions.
            RareMatrix<double, DoubleCalculator> rm = matrix.CloneDouble(false);
            AdjacencyMatrix<double, DoubleCalculator> clone = new AdjacencyMatrix<double, DoubleCalculator>(rm);
            return clone;

        }

        /// <summary>
        /// Works on this matrix in place and passes the other matrix along to the same call; the
        /// messenger may be null when progress reporting is off.
        /// </summary>
        public int MakeUpperTriangularForm(RareMatrix<ValueType, ValueCalculator> also, AnalysisTaskMessenger messenger)
        {
            return matrix.MakeUpperTriangularForm(also, messenger);
        }
    }

    /// <summary>
    /// Mirror of AdjacencyMatrix with rows as places and columns as transitions; the public methods
    /// still take the place first and swap the order on the inner calls.
    /// </summary>
    public class TransposedAdjacencyMatrix<ValueType, ValueCalculator>
        where ValueCalculator : ICalculator<ValueType>, new()
        where ValueType : IConvertible
    {
        private RareMatrix<ValueType, ValueCalculator> matrix;

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes an m*n adjacency matrix (all values are 0).
        /// </summary>
        /// <param name="numberOfPlaces">Number of rows of the adjacency matrix</param>
        /// <param name="numberOfTransitions">Number of colomns of the adjacency matrix</param>
        public TransposedAdjacencyMatrix(int numberOfPlaces, int numberOfTransitions)
        {
            // Transitions are passed before places here, the reverse of AdjacencyMatrix, which
            // gives the transposed shape.
            matrix = new RareMatrix<ValueType, ValueCalculator>(numberOfTransitions, numberOfPlaces);
        }
        
        /// <summary>
        /// Initializes an adjacency matrix with an existing rare matrix.
        /// </summary>
        /// <param name="rarematrix">A rare matrix</param>
        public TransposedAdjacencyMatrix(RareMatrix<ValueType, ValueCalculator> rarematrix)
        {
            matrix = rarematrix;
        }

        #endregion


        #region MANIPULATING THE MATRIX

        /// <summary>
        /// Adding an item to the transposed adjacency matrix.
        /// </summary>
        /// <param name="placeID">Place's ID</param>
        /// <param name="transitionID">Transition's ID</param>
        /// <param name="value">Value of the item</param>
        public void AddItem(int placeID, int transitionID, ValueType value)
        {
            // The order is swapped so callers can keep using place-then-transition for both
            // wrappers.
            matrix.AddItem(transitionID, placeID, value);
        }
        
        /// <summary>
        /// Overwriting an item to the transposed adjacency matrix.
        /// </summary>
        /// <param name="placeID">Place's ID</param>
        /// <param name="transitionID">Transition's ID</param>
        /// <param name="value">Value of the item</param>
        public void OverwriteItem(int placeID, int transitionID, ValueType value)
        {
            matrix.OverwriteItem(transitionID, placeID, value);
        }
        
        /// <summary>
        /// Returns a value from the matrix. If does not exist, the return value will be 0.
        /// </summary>
        /// <param name="placeID">Place's ID</param>
        /// <param name="transitionID">Transition's ID</param>
        public ValueType GetItem(int placeID, int transitionID)
        {
            return matrix.GetItem(transitionID, placeID);
        }

        /// <summary>
        /// Geting a value from the matrix. If the value isn't exist in the value, the function returns false.
        /// </summary>
        /// <param name="placeID">Place's ID</param>
        /// <param name="transitionID">Transition's ID</param>
        /// <param name="value">[out] The value wich have to get out from the matrix</param>
        public bool SafeGetItem(int placeID, int transitionID, out ValueType value)
        {
            return matrix.SafeGetItem(transitionID, placeID, out value);
        }

        /// <summary>
        /// Returns a matrix's row
        /// </summary>
        /// <param name="placeID">Row's ID</param>
        public ValueType[] GetRow(int placeID)
        {
            // In this orientation a row belongs to a place.
            return matrix.GetRow(placeID);
        }
        
        /// <summary>
        /// Returns a matrix'x column
        /// </summary>
        /// <param name="transitionID">Column's ID</param>
        public ValueType[] GetColumn(int transitionID)
        {
            return matrix.GetColumn(transitionID);
        }

        #endregion

        public int Transitions
        {
            get
            {
                return matrix.Columns;
            }
        }

        public int Places
        {
            get
            {
                return matrix.Rows;
            }
        }

        /// <summary>
        /// Deleting the selected row from the matrix.
        /// </summary>
        /// <param name="placeID">Row's ID</param>
        public void DeleteRow(int placeID)
        {
            matrix.DeleteRow(placeID);
        }

        /// <summary>
        /// Multiply the selected row with a selected value
        /// </summary>
        /// <param name="placeID">Row's ID</param>
        /// <param name="value">A multiplicator value</param>
        public void MultiplyRow(int placeID, ValueType value)
        {
            matrix.MultiplyRow(placeID, value);
        }

        /// <summary>
        /// Add a new row in the matrix
        /// </summary>
        /// <param name="newrow">Array</param>
        /// <returns>Returns 1 if it's ok.</returns>
        public int AddRow(ValueType[] newrow)
        {
            return matrix.AddRow(newrow);
        }

        /// <summary>
        /// To print the upper left quarter of the matrix
        /// </summary>
        public void WriteDiag()
        {
            matrix.WriteDiag();
        }

        /// <summary>
        /// To print the whole matrix
        /// </summary>
        public string WriteMatrix()
        {
            return matrix.WriteMatrix();
        }

        /// <summary>
        /// Returns a copy of the current matrix.
        /// </summary>
        public TransposedAdjacencyMatrix<ValueType, ValueCalculator> Clone()
        {
            RareMatrix<ValueType, ValueCalculator> rm = matrix.Clone(false);
            TransposedAdjacencyMatrix<ValueType, ValueCalculator> clone = new TransposedAdjacencyMatrix<ValueType, ValueCalculator>(rm);
            return clone;
        }

        /// <summary>
        /// Returns a transposed copy of the current matrix.
        /// </summary>
        public AdjacencyMatrix<ValueType, ValueCalculator> TransposedClone()
        {
            // Transposing a transposed matrix gives back the plain orientation, so an
            // AdjacencyMatrix is returned.
            RareMatrix<ValueType, ValueCalculator> rm = matrix.Clone(true);
            AdjacencyMatrix<ValueType, ValueCalculator> clone = new AdjacencyMatrix<ValueType, ValueCalculator>(rm);
            return clone;
        }

        /// <summary>
        /// Returns a double clone of the current matrix.
        /// </summary>
        public TransposedAdjacencyMatrix<double, DoubleCalculator> CloneDouble()
        {
            RareMatrix<double, DoubleCalculator> rm = matrix.CloneDouble(false);
            TransposedAdjacencyMatrix<double, DoubleCalculator> clone = new TransposedAdjacencyMatrix<double, DoubleCalculator>(rm);
            return clone;

        }

        public int MakeUpperTriangularForm(RareMatrix<ValueType, ValueCalculator> also, AnalysisTaskMessenger messenger)
        {
            return matrix.MakeUpperTriangularForm(also, messenger);
        }
    }
}
