// Stand-in for the non-generic Matrix of old Math.NET Numerics releases, which is not served:
// only the members that TalmeDex calls, each handing the work on to MathNet.Numerics 5.0.0.
using MatrixOfDouble = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace MathNet.Numerics.LinearAlgebra
{
    public class Matrix
    {
        private readonly MatrixOfDouble values;

        private Matrix(MatrixOfDouble values)
        {
            this.values = values;
        }

        public static Matrix Create(double[,] array)
        {
            return new Matrix(MatrixOfDouble.Build.DenseOfArray(array));
        }

        public static Matrix Transpose(Matrix matrix)
        {
            return new Matrix(matrix.values.Transpose());
        }

        public int RowCount
        {
            get { return values.RowCount; }
        }

        public double this[int row, int column]
        {
            get { return values[row, column]; }
        }

        public Matrix Multiply(Matrix other)
        {
            return new Matrix(values.Multiply(other.values));
        }

        public Matrix Inverse()
        {
            return new Matrix(values.Inverse());
        }

        /// <summary>Adds other to this matrix in place.</summary>
        public void Add(Matrix other)
        {
            values.Add(other.values, values);
        }

        /// <summary>Subtracts other from this matrix in place.</summary>
        public void Subtract(Matrix other)
        {
            values.Subtract(other.values, values);
        }

        public double[,] CopyToArray()
        {
            return values.ToArray();
        }

        public static Matrix operator *(double scalar, Matrix matrix)
        {
            return new Matrix(matrix.values.Multiply(scalar));
        }
    }
}
