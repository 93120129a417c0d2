// Replacement for MathNet.Numerics.Data.Matlab (not served): writes the program's exports as an
// uncompressed MATLAB Level-5 MAT file, one named double matrix per entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MathNet.Numerics.LinearAlgebra;

namespace MathNet.Numerics.Data.Matlab
{
    /// <summary>
    /// Writes matrices to a MATLAB Level-5 MAT file.
    /// </summary>
    public static class MatlabWriter
    {
        private const int MiInt8 = 1;
        private const int MiInt32 = 5;
        private const int MiUInt32 = 6;
        private const int MiDouble = 9;
        private const int MiMatrix = 14;
        private const int MxDoubleClass = 6;

        /// <summary>
        /// Writes each entry as a real double matrix named by its key (rows x columns, stored
        /// column-major), replacing the file.
        /// </summary>
        public static void Write(string fileName, Dictionary<string, Matrix<double>> matrices)
        {
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                var text = "MATLAB 5.0 MAT-file, Platform: " + Environment.OSVersion.Platform +
                           ", Created on: " + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy",
                               System.Globalization.CultureInfo.InvariantCulture);
                writer.Write(Encoding.ASCII.GetBytes(text.PadRight(116).Substring(0, 116)));
                writer.Write(new byte[8]);
                writer.Write((short)0x0100);
                writer.Write((short)0x4D49);

                foreach (var entry in matrices)
                {
                    var name = Encoding.ASCII.GetBytes(entry.Key);
                    var matrix = entry.Value;
                    var dataSize = 8 * matrix.RowCount * matrix.ColumnCount;
                    var size = 16 + 16 + 8 + Padded(name.Length) + 8 + Padded(dataSize);

                    WriteTag(writer, MiMatrix, size);
                    WriteTag(writer, MiUInt32, 8);
                    writer.Write(MxDoubleClass);
                    writer.Write(0);
                    WriteTag(writer, MiInt32, 8);
                    writer.Write(matrix.RowCount);
                    writer.Write(matrix.ColumnCount);
                    WriteTag(writer, MiInt8, name.Length);
                    writer.Write(name);
                    writer.Write(new byte[Padded(name.Length) - name.Length]);
                    WriteTag(writer, MiDouble, dataSize);
                    for (int column = 0; column < matrix.ColumnCount; column++)
                        for (int row = 0; row < matrix.RowCount; row++)
                            writer.Write(matrix[row, column]);
                }
            }
        }

        private static void WriteTag(BinaryWriter writer, int type, int size)
        {
            writer.Write(type);
            writer.Write(size);
        }

        private static int Padded(int size)
        {
            return (size + 7) / 8 * 8;
        }
    }
}
