using System;
using System.IO;
using System.Reflection;

namespace ByteScout.DocumentParser
{
    internal class TableLoader
	{
		private const int FirstSize = 7;
		private const int LastSize = 47;
		private const int TableCount = 21;

		private readonly ushort[][][] tables = new ushort[TableCount][][];

		private static TableLoader instance;

		public static void Load(string resourceName)
		{
			if (instance == null)
			{
				instance = new TableLoader(resourceName);
			}
		}

		private TableLoader(string filenameAndEndDigit)
		{
			Assembly thisEXE = Assembly.GetExecutingAssembly();
			string s = null;

			var list = thisEXE.GetManifestResourceNames();
			foreach (string i in list)
			{
				if (i.EndsWith(filenameAndEndDigit, StringComparison.Ordinal))
				{
					s = i;
					break;
				}
			}

			Stream resourceStream = thisEXE.GetManifestResourceStream(s);

			if(resourceStream == null)
			{
				throw new Exception("Resource not found");
			}

			BinaryReader reader = new BinaryReader(resourceStream);

			for (int i = 0; i < TableCount; i++)
			{
				int length = reader.ReadUInt16();

				tables[i] = new ushort[length][];

				for (ushort x = 0; x < length; x++)
				{
					tables[i][x] = new ushort[length];

					for (ushort y = 0; y < length; y++)
					{
						tables[i][x][y] = reader.ReadUInt16();
					}
				}
			}
		}

		public static ushort[][] GetTable(int width, int height)
		{
			if ((width == height) && (width % 2 == 1))
			{
				return instance.tables[(width - 7) / 2];
			}

			return null;
		}

		/// <summary>
		/// Reads the square tables from a text file and writes them out in binary form.
		/// 
		/// For each table the text file holds a line with the size M of the table,
		/// followed by M lines of M numbers separated by spaces, the last row first.
		/// 
		/// For each table the binary file holds a short with the size of the table,
		/// followed by the table data as a series of shorts.
		/// </summary>
		/// <param name="textStreamFilename"> Relative or complete name of the text file with the tables. </param>
		/// <param name="outputstreamFilename"> Relative or complete name of the binary file to write. </param>
		public static void ConvertFile(string textStreamFilename, string outputstreamFilename)
		{
			var reader = new StreamReader(new FileStream(textStreamFilename, FileMode.Open));

			var tables = new short[TableCount][][];

			for (int whichTable = 0; whichTable < TableCount; whichTable++)
			{
				int tableSize = int.Parse(reader.ReadLine());

				tables[whichTable] = new short[tableSize][];

				for (int i = 0; i < tableSize; i++)
				{
					tables[whichTable][i] = new short[tableSize];
				}

				for (int y = tableSize-1; y >= 0; y--)
				{
					var mrow = reader.ReadLine().Split(' ');

					for (int x = 0; x < tableSize; x++)
					{
						tables[whichTable][y][x] = short.Parse(mrow[x]);
					}
				}
			}

			var fos = new FileStream(outputstreamFilename, FileMode.Create);
			var writer = new BinaryWriter(fos);

			for (int i = 0; i < TableCount; i++)
			{
				var written = (short)tables[i].Length;
				writer.Write(written);
				for (int x = 0; x < written; x++)
				{
					for (int y = 0; y < written; y++)
					{
						writer.Write(tables[i][x][y]);
					}
				}
			}
			writer.Flush();
			fos.Close();
		}
	}
}
