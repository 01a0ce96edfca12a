/*
 * Stores a two-dimensional grid in one flat row-major array and offers (row, column) indexing,
 * whole-row and whole-column copies, bulk fills and transposition. Every access goes through
 * getIndex, which multiplies the row by the row length. Every method therefore relies on rowSize
 * matching the current shape, and TransposeSelf swaps the shape fields together with the data.
 */
using System;
using System.Threading.Tasks;

namespace tOposCore
{
    /// <summary>
    /// Linear matrix
    /// </summary>
    /// <remarks>
    /// Rows and Columns represent spacial data
    /// </remarks>
    public class LinearMatrix<T>
    {
        /// <summary>
        /// Backing store of Count elements in row-major order. ToArray returns this array itself
        /// and SetAll(T[]) adopts the caller's array, so changes through either reference show up
        /// in the matrix.
        /// </summary>
        private T[] data;
        private int count;
        private int columnCount;
        /// <summary>
        /// Length of one column, which is the number of rows. rowSize below is the length of one
        /// row, which is the number of columns.
        /// </summary>
        private int columnSize;
        private int rowCount;
        private int rowSize;

        public int Count
        {
            get { return count; }
        }
        public int RowSize
        {
            get { return rowSize; }
        }
        public int ColumnSize
        {
            get { return columnSize; }
        }

        /// <summary>
        /// Returns or sets an <c>Row,Column</c> object in the matrix.
        /// </summary>
        public T this[int row, int col]
        {
            get { return data[getIndex(row, col)]; }
            set { data[getIndex(row, col)] = value; }
        }

        /// <summary>
        /// For (3, 4), rowSize and columnCount become 4, columnSize and rowCount become 3, and
        /// Count is 12, with every element default(T).
        /// </summary>
        public LinearMatrix(int row, int col)
        {
            this.columnCount = rowSize = col;
            this.rowCount = columnSize = row;
            count = rowCount * columnCount;
            data = new T[count];
        }

        public T[] ToArray()
        {
            return this.data;
        }

        public T[] GetRowData(int rowIndex)
        {
            try
            {
                T[] rowData = new T[rowSize];
                for (int i = 0; i < rowSize; i++)
                {
                    rowData[i] = data[getIndex(rowIndex, i)];//row*rowSize+col
                }
                return rowData;
            }
            catch (IndexOutOfRangeException)
            {
                throw new IndexOutOfRangeException("rowIndex bigger then Matrix size");
            }
        }

        public T[] GetColumnData(int colIndex)
        {
            try
            {
                T[] colData = new T[columnSize];
                for (int i = 0; i < columnSize; i++)
                {
                    colData[i] = data[getIndex( i, colIndex)];
                }
                return colData;
            }
            catch (IndexOutOfRangeException)
            {
                throw new IndexOutOfRangeException("columnIndex bigger then Matrix size");
            }
        }

        /// <summary>
        /// Sets all values in LinearMatrix to desired value.
        /// </summary>
        /// <param name="value"></param>
        public void SetAll(T value)
        {
            // Each index is written by exactly one iteration, so the parallel fill needs no
            // locking.
            Parallel.For(0, this.count, i =>
            {
                this.data[i] = value;
            });
        }

        /// <summary>
        /// Sets internal linear array to linearArray. Length of arrays has to be same. Same as Count.
        /// </summary>
        /// <param name="linearArray"></param>
        public void SetAll(T[] linearArray)
        {
            // Only the total length is compared, so any array of Count elements is accepted
            // whatever shape it came from.
            if (linearArray.Length == this.data.Length)
            {
                this.data = linearArray;
            }
            else
            {
                throw new ArgumentOutOfRangeException("Incoming array is not proper size. Not equal to declared size of matrix");
            }
        }

        /// <summary>
        /// Transforms matrix into it transpose.
        /// </summary>
        public void TransposeSelf()
        {
            // Transpose must run before the shape fields change, because it reads rowCount,
            // columnCount and, through the indexer, rowSize of the current shape.
            this.data = this.Transpose().ToArray();
            int oldRowCount = this.rowCount;
            this.rowCount = columnSize = this.columnCount;
            this.columnCount = rowSize = oldRowCount;
        }

        /// <summary>
        /// Return new transpose instance of matrix.
        /// </summary>
        public LinearMatrix<T> Transpose() 
        {
            LinearMatrix<T> afterTranspose = new LinearMatrix<T>(this.columnCount, this.rowCount);

            // Rows are split across threads. Iteration i writes only column i of the result, so no
            // two threads write the same element; a 3x4 source gives a 4x3 result.
            Parallel.For(0, this.rowCount, i =>
            {
                for (int j = 0; j < this.columnCount; j++)
                {
                    afterTranspose[j, i] = this[i, j];
                }
            });
            return afterTranspose;
        }

        int getIndex(int row, int col)
        {
            // Row-major mapping: with rowSize 4, element [2,1] is at 2*4+1 = 9.
            return row * this.rowSize + col;
        }
    }
}
