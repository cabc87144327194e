// Part of the GCONVERT2Lib stand-in: a reader of netCDF classic files (CDF-1 and CDF-2 with 64-bit
// offsets), the container of AIA (ANDI) data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GCONVERT2Lib
{
    internal sealed class NetCdfDimension
    {
        public string Name;
        public int Length;
        public bool IsRecord;
    }

    internal sealed class NetCdfVariable
    {
        public string Name;
        public NetCdfDimension[] Dimensions;
        public Dictionary<string, object> Attributes;
        public int Type;
        public long Begin;
        public long Size;
        /// <summary>Numbers as doubles, or the text of a character variable (rows joined by '\0' ends).</summary>
        public object Values;

        public bool IsRecord
        {
            get { return Dimensions.Length > 0 && Dimensions[0].IsRecord; }
        }

        public double[] Numbers
        {
            get { return Values as double[] ?? new double[0]; }
        }

        /// <summary>The rows of a two-dimensional character variable, without their trailing NULs and blanks.</summary>
        public string[] Strings
        {
            get
            {
                var text = Values as string ?? string.Empty;
                int width = Dimensions.Length > 0 ? Dimensions[Dimensions.Length - 1].Length : 0;
                if (width == 0)
                    return new string[0];
                var rows = new List<string>();
                for (int i = 0; i + width <= text.Length; i += width)
                    rows.Add(text.Substring(i, width).TrimEnd('\0', ' '));
                return rows.ToArray();
            }
        }
    }

    internal sealed class NetCdfFile
    {
        private const int NcDimension = 10;
        private const int NcVariable = 11;
        private const int NcAttribute = 12;

        private NetCdfFile()
        {
        }

        public List<NetCdfDimension> Dimensions { get; private set; }

        public Dictionary<string, object> Attributes { get; private set; }

        public List<NetCdfVariable> Variables { get; private set; }

        public NetCdfVariable Variable(string name)
        {
            return Variables.FirstOrDefault(v => v.Name == name);
        }

        public static NetCdfFile Read(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            var reader = new Reader(data);
            // Only the classic and 64-bit-offset headers ('C','D','F' then version byte 1 or 2)
            // are accepted here; the netCDF library also reads the 64-bit-data format (version
            // byte 5) and HDF5-based netCDF-4 files, both of which this reader rejects as not
            // netCDF.
            if (data.Length < 8 || data[0] != 'C' || data[1] != 'D' || data[2] != 'F' || (data[3] != 1 && data[3] != 2))
            {
                throw new InvalidDataException(Path.GetFileName(path) + " is not a netCDF file.");
            }
            reader.Position = 4;
            bool offset64 = data[3] == 2;
            var file = new NetCdfFile();
            int records = reader.Int();
            file.Dimensions = reader.List(NcDimension, () =>
            {
                var dimension = new NetCdfDimension { Name = reader.Name(), Length = reader.Int() };
                dimension.IsRecord = dimension.Length == 0;
                return dimension;
            });
            foreach (var dimension in file.Dimensions.Where(d => d.IsRecord))
                dimension.Length = records;
            file.Attributes = reader.Attributes();
            file.Variables = reader.List(NcVariable, () =>
            {
                var variable = new NetCdfVariable { Name = reader.Name() };
                int count = reader.Int();
                variable.Dimensions = Enumerable.Range(0, count).Select(i => file.Dimensions[reader.Int()]).ToArray();
                variable.Attributes = reader.Attributes();
                variable.Type = reader.Int();
                variable.Size = reader.Int();
                variable.Begin = offset64 ? reader.Long() : reader.Int();
                return variable;
            });
            long recordSize = file.Variables.Where(v => v.IsRecord).Sum(v => v.Size);
            foreach (var variable in file.Variables)
            {
                reader.ReadValues(variable, records, recordSize);
            }
            return file;
        }

        private sealed class Reader
        {
            private readonly byte[] m_Data;

            public Reader(byte[] data)
            {
                m_Data = data;
            }

            public long Position { get; set; }

            private byte[] Take(int count)
            {
                if (Position < 0 || Position + count > m_Data.Length)
                    throw new InvalidDataException("The netCDF file ends too early.");
                var bytes = new byte[count];
                Array.Copy(m_Data, Position, bytes, 0, count);
                Position += count;
                return bytes;
            }

            private static byte[] BigEndian(byte[] bytes)
            {
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                return bytes;
            }

            public int Int()
            {
                return BitConverter.ToInt32(BigEndian(Take(4)), 0);
            }

            public long Long()
            {
                return BitConverter.ToInt64(BigEndian(Take(8)), 0);
            }

            public string Name()
            {
                int length = Int();
                string name = Encoding.UTF8.GetString(Take(length));
                Skip(length);
                return name;
            }

            private void Skip(long length)
            {
                Position += (4 - length % 4) % 4;
            }

            public List<T> List<T>(int tag, Func<T> item)
            {
                int kind = Int();
                int count = Int();
                if (kind == 0 && count == 0)
                    return new List<T>();
                if (kind != tag)
                    throw new InvalidDataException("The netCDF header is damaged.");
                return Enumerable.Range(0, count).Select(i => item()).ToList();
            }

            public Dictionary<string, object> Attributes()
            {
                var attributes = new Dictionary<string, object>();
                foreach (var pair in List(NcAttribute, () =>
                {
                    string name = Name();
                    int type = Int();
                    int count = Int();
                    object value = Values(type, count);
                    Skip(count * TypeSize(type));
                    return new KeyValuePair<string, object>(name, value);
                }))
                {
                    attributes[pair.Key] = pair.Value;
                }
                return attributes;
            }

            private object Values(int type, int count)
            {
                if (type == 2)
                    return Encoding.UTF8.GetString(Take(count)).TrimEnd('\0');
                var values = new double[count];
                for (int i = 0; i < count; i++)
                    values[i] = Number(type);
                return values;
            }

            private double Number(int type)
            {
                switch (type)
                {
                    case 1: return (sbyte)Take(1)[0];
                    case 3: return BitConverter.ToInt16(BigEndian(Take(2)), 0);
                    case 4: return BitConverter.ToInt32(BigEndian(Take(4)), 0);
                    case 5: return BitConverter.ToSingle(BigEndian(Take(4)), 0);
                    case 6: return BitConverter.ToDouble(BigEndian(Take(8)), 0);
                    default: throw new InvalidDataException("Unknown netCDF type " + type + ".");
                }
            }

            public static int TypeSize(int type)
            {
                switch (type)
                {
                    case 1:
                    case 2: return 1;
                    case 3: return 2;
                    case 4:
                    case 5: return 4;
                    case 6: return 8;
                    default: throw new InvalidDataException("Unknown netCDF type " + type + ".");
                }
            }

            /// <summary>
            /// Reads a variable's values: at its begin for fixed variables, its slice of each record
            /// for record variables.
            /// </summary>
            public void ReadValues(NetCdfVariable variable, int records, long recordSize)
            {
                int perSlice = variable.Dimensions.Skip(variable.IsRecord ? 1 : 0).Aggregate(1, (n, d) => n * d.Length);
                int slices = variable.IsRecord ? records : 1;
                var text = new StringBuilder();
                var numbers = new List<double>();
                for (int slice = 0; slice < slices; slice++)
                {
                    Position = variable.Begin + slice * recordSize;
                    if (variable.Type == 2)
                        text.Append(ValuesKeepingNul(perSlice));
                    else
                        numbers.AddRange((double[])Values(variable.Type, perSlice));
                }
                variable.Values = variable.Type == 2 ? text.ToString() : numbers.ToArray();
            }

            private string ValuesKeepingNul(int count)
            {
                return Encoding.UTF8.GetString(Take(count));
            }
        }
    }
}
