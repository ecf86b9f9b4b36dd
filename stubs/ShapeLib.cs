// Stand-in for MapTools.ShapeLib, the C# face of the C shapelib library: each call is handed on
// to Debian's shapelib (libshp-dev, shapelib 1.5.0) through DllImport of "shp".
// Only the members that SHPCommons calls are here.
using System;
using System.Runtime.InteropServices;

namespace MapTools
{
	public class ShapeLib
	{
		private const string Lib = "shp";

		/// <summary>
		/// This stub names only NullShape, whereas the library enum names every type (Point = 1,
		/// PolyLine = 3, …). ShpFile casts plain ints, so any value still passes.
		/// </summary>
		public enum ShapeType
		{
			NullShape = 0
		}

		public enum PartType
		{
		}

		public enum DBFFieldType
		{
			FTString = 0,
			FTInteger = 1,
			FTDouble = 2,
			FTLogical = 3,
			FTDate = 4,
			FTInvalid = 5
		}

		[DllImport(Lib)]
		public static extern IntPtr SHPOpen(string szShapeFile, string szAccess);

		[DllImport(Lib)]
		public static extern IntPtr SHPCreate(string szShapeFile, ShapeType shpType);

		[DllImport(Lib)]
		public static extern void SHPClose(IntPtr hSHP);

		[DllImport(Lib)]
		public static extern IntPtr SHPCreateSimpleObject(ShapeType shpType, int nVertices, double[] adfX, double[] adfY, double[] adfZ);

		[DllImport(Lib)]
		public static extern IntPtr SHPCreateObject(ShapeType shpType, int nShapeId, int nParts, int[] panPartStart, PartType[] paPartType, int nVertices, double[] adfX, double[] adfY, double[] adfZ, double[] adfM);

		[DllImport(Lib)]
		public static extern int SHPWriteObject(IntPtr hSHP, int iShape, IntPtr psObject);

		[DllImport(Lib)]
		public static extern void SHPDestroyObject(IntPtr psObject);

		[DllImport(Lib)]
		public static extern IntPtr DBFOpen(string szDBFFile, string szAccess);

		[DllImport(Lib)]
		public static extern IntPtr DBFCreate(string szDBFFile);

		[DllImport(Lib)]
		public static extern void DBFClose(IntPtr hDBF);

		[DllImport(Lib)]
		public static extern int DBFAddField(IntPtr hDBF, string szFieldName, DBFFieldType eType, int nWidth, int nDecimals);

		[DllImport(Lib)]
		public static extern int DBFWriteIntegerAttribute(IntPtr hDBF, int iShape, int iField, int nFieldValue);

		[DllImport(Lib)]
		public static extern int DBFWriteDoubleAttribute(IntPtr hDBF, int iShape, int iField, double dFieldValue);

		[DllImport(Lib)]
		public static extern int DBFWriteStringAttribute(IntPtr hDBF, int iShape, int iField, string szFieldValue);

		[DllImport(Lib)]
		public static extern int DBFWriteNULLAttribute(IntPtr hDBF, int iShape, int iField);

		[DllImport(Lib, EntryPoint = "DBFWriteLogicalAttribute")]
		private static extern int DBFWriteLogicalChar(IntPtr hDBF, int iShape, int iField, byte lFieldValue);

		// The C function takes the character 'T' or 'F'.
		public static int DBFWriteLogicalAttribute(IntPtr hDBF, int iShape, int iField, bool lFieldValue)
		{
			return DBFWriteLogicalChar(hDBF, iShape, iField, (byte)(lFieldValue ? 'T' : 'F'));
		}

		// shapelib 1.5.0 has no date writer: a date field ('D', width 8) takes yyyyMMdd as an integer.
		public static int DBFWriteDateAttribute(IntPtr hDBF, int iShape, int iField, DateTime dFieldValue)
		{
			return DBFWriteIntegerAttribute(hDBF, iShape, iField, dFieldValue.Year * 10000 + dFieldValue.Month * 100 + dFieldValue.Day);
		}
	}
}
