/*
 * Writes shapefiles, attribute tables and projection files in a per-test temporary directory and
 * reads the raw bytes back, decoding only the offsets each check needs from the shapefile and DBF
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SHPCommons;
using Xunit;

namespace Tests
{
	public class ShpCommonsTests : TempDirTests
	{
		/// <summary>
		/// Reads four bytes most significant first, the order .shx offsets use; bytes 00 00 00 32
		/// give 50.
		/// </summary>
		private static int BigEndianInt(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		private static List<double[]> Geom(params double[][] arrays)
		{
			return new List<double[]>(arrays);
		}

		[Fact]
		public void WritesGeometriesAndAppendsAfterOpen()
		{
			string path = Path.Combine(dir, "roads");
			using (ShpFile shp = ShpFile.Create(path, 3))
			{
				shp.AddObject(3, Geom(new[] { 1.0, 2.0 }, new[] { 3.0, 4.0 }, new[] { 0.0, 0.0 }));
				shp.AddObject(3, new[] { 0, 2 }, new[] { 5, 5 }, Geom(new[] { 0.0, 1.0, 5.0, 6.0 }, new[] { 0.0, 1.0, 5.0, 6.0 }, new double[4]));
				shp.AddNullObject();
			}
			using (ShpFile shp = ShpFile.Open(path + ".shp"))
			{
				shp.AddObject(3, Geom(new[] { 10.5, 11.5 }, new[] { 20.5, 21.5 }, new[] { 0.0, 0.0 }));
			}

			byte[] shpBytes = File.ReadAllBytes(path + ".shp");
			byte[] shx = File.ReadAllBytes(path + ".shx");
			Assert.Equal(3, BitConverter.ToInt32(shpBytes, 32));
			// After the 100-byte header, .shx holds one 8-byte entry per record: two lines, the
			// null record and the appended one make four.
			Assert.Equal(4, (shx.Length - 100) / 8);
			// Offsets in .shx count 16-bit words, so doubling gives the byte position of the
			// fourth record.
			int lastRecord = BigEndianInt(shx, 100 + 3 * 8) * 2;
			Assert.Equal(3, BitConverter.ToInt32(shpBytes, lastRecord + 8));
			// Skips the 8-byte record header, shape type, 32-byte bounding box, part count, point
			// count and the single part index to reach the first x,y pair.
			int points = lastRecord + 8 + 4 + 32 + 4 + 4 + 4;
			Assert.Equal(new[] { 10.5, 20.5, 11.5, 21.5 }, new[] { BitConverter.ToDouble(shpBytes, points), BitConverter.ToDouble(shpBytes, points + 8), BitConverter.ToDouble(shpBytes, points + 16), BitConverter.ToDouble(shpBytes, points + 24) });
		}

		[Fact]
		public void InsertObjectWritesNothingWithoutThreeOrFourArrays()
		{
			string path = Path.Combine(dir, "points");
			using (ShpFile shp = ShpFile.Create(path, 1))
			{
				// Geometry lists of two or five arrays return 0 and leave the index with only its
				// 100-byte header.
				Assert.Equal(0, shp.AddObject(1, Geom(new[] { 1.0 }, new[] { 2.0 })));
				Assert.Equal(0, shp.AddObject(1, new[] { 0 }, new[] { 5 }, Geom(new[] { 1.0 }, new[] { 2.0 })));
				Assert.Equal(0, shp.AddObject(1, new[] { 0 }, new[] { 5 }, Geom(new[] { 1.0 }, new[] { 2.0 }, new[] { 0.0 }, new[] { 0.0 }, new[] { 0.0 })));
			}
			Assert.Equal(100, new FileInfo(path + ".shx").Length);
		}

		private static byte[] WriteTable(string path, int[] lengths, int[] precisions, params string[][] rows)
		{
			using (DbfFile dbf = DbfFile.Create(path))
			{
				for (int type = 0; type < 5; type++)
				{
					dbf.AddField("F" + type, type, lengths[type], precisions[type]);
				}
				for (int row = 0; row < rows.Length; row++)
				{
					for (int col = 0; col < 5; col++)
					{
						// Each cell passes its column index as the type, matching the field added
						// for that column.
						dbf.AddObject(row, col, rows[row][col], col);
					}
				}
			}
			return File.ReadAllBytes(path);
		}

		private static int[] Field(byte[] dbf, int col)
		{
			// Field descriptors start at byte 32, one every 32 bytes; bytes 11, 16 and 17 hold the
			// type letter, width and decimal count.
			return new int[] { dbf[32 + col * 32 + 11], dbf[32 + col * 32 + 16], dbf[32 + col * 32 + 17] };
		}

		[Fact]
		public void WritesAttributesOfEachTypeAndNull()
		{
			byte[] dbf = WriteTable(Path.Combine(dir, "attrs.dbf"), new int[5], new int[5],
				new[] { "abc", "42", "1.5", "true", "2024-03-05" },
				new[] { "xyz", null, "2", "false", "2024-12-31" });

			Assert.Equal(2, BitConverter.ToInt32(dbf, 4));
			Assert.Equal(new[] { 'C', 255, 0 }, Field(dbf, 0));
			Assert.Equal(new[] { 'N', 10, 0 }, Field(dbf, 1));
			Assert.Equal(new[] { 'N', 255, 127 }, Field(dbf, 2));
			Assert.Equal(new[] { 'L', 5, 0 }, Field(dbf, 3));
			Assert.Equal(new[] { 'D', 8, 0 }, Field(dbf, 4));
			int records = BitConverter.ToUInt16(dbf, 8);
			int recordLength = BitConverter.ToUInt16(dbf, 10);
			string first = Encoding.ASCII.GetString(dbf, records, recordLength);
			string second = Encoding.ASCII.GetString(dbf, records + recordLength, recordLength);
			// Each record starts with a one-byte deletion flag, so columns sit at 1, 256, 266, 521
			// and 526 for widths 255, 10, 255, 5 and 8.
			Assert.Equal("abc", first.Substring(1, 255).Trim());
			Assert.Equal("        42", first.Substring(256, 10));
			Assert.Equal(1.5, double.Parse(first.Substring(266, 255)));
			Assert.Equal("T    20240305", first.Substring(521, 13));
			Assert.Equal("**********", second.Substring(256, 10));
			Assert.Equal("F    20241231", second.Substring(521, 13));
		}

		[Fact]
		public void AddFieldKeepsGivenWidthsOnlyForStringAndDouble()
		{
			byte[] dbf = WriteTable(Path.Combine(dir, "widths.dbf"), new[] { 20, 3, 12, 1, 2 }, new[] { 0, 0, 3, 0, 0 },
				new[] { "abc", "42", "1.5", "true", "2024-03-05" });

			// Integer, logical and date widths of 3, 1 and 2 are replaced by 10, 5 and 8.
			Assert.Equal(new[] { 20, 10, 12, 5, 8 }, new[] { Field(dbf, 0)[1], Field(dbf, 1)[1], Field(dbf, 2)[1], Field(dbf, 3)[1], Field(dbf, 4)[1] });
			Assert.Equal(3, Field(dbf, 2)[2]);
			// The double column follows the flag byte and the 20- and 10-wide columns,
			// right-aligned in 12 characters with three decimals.
			Assert.Equal("       1.500", Encoding.ASCII.GetString(dbf, BitConverter.ToUInt16(dbf, 8) + 1 + 20 + 10, 12));
		}

		[Fact]
		public void WritesPrjInShiftJis()
		{
			string path = Path.Combine(dir, "roads.prj");
			string crs = "JGD2011 / 平面直角座標系 第9系";

			ShpUtil.CreatePrjFile(path, crs);

			// Expected bytes are the text plus the platform line ending, encoded with code page
			// 932.
			Assert.Equal(CodePagesEncodingProvider.Instance.GetEncoding(932).GetBytes(crs + Environment.NewLine), File.ReadAllBytes(path));
		}
	}
}
