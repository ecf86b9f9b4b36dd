/*
 * Wraps a ShapeLib attribute-table handle so callers can define columns and write cell values by
 * row and column index. Instances come only from Open or Create, because the constructor is
 * private. AddField fixes up each column's length and precision by type before adding it natively,
 * and keeps a copy of those settings in a dictionary. The AddObject overloads then write values
 * either from text parsed by type or from typed values. Close, Dispose and the finalizer all
 * release the handle through the same idempotent Close.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MapTools;

namespace SHPCommons
{
	public class DbfFile : IDisposable
	{
		private bool _disposed;
		private IntPtr _hDbf = IntPtr.Zero;
		/// <summary>
		/// Keyed by the caller's field key, which may differ from the column name; it holds
		/// settings after AddField has adjusted them.
		/// </summary>
		private Dictionary<string, DbfPropertyDefinition> propDefCol = new Dictionary<string, DbfPropertyDefinition>();

		private DbfFile(IntPtr hDbf)
		{
			_hDbf = hDbf;
		}

		/// <summary>
		/// Runs only if Dispose was never called, and still closes the native handle.
		/// </summary>
		~DbfFile()
		{
			this.Dispose(false);
		}
		/// <summary>
		/// Replacing the dictionary changes none of the columns already added to the file.
		/// </summary>
		public Dictionary<string, DbfPropertyDefinition> PropertyDefinitionCollection
		{
			get { return propDefCol; }
			set { propDefCol = value; }
		}

		public static DbfFile Open(string fileNm)
		{
			return DbfFile.Open(fileNm, "rb+");
		}

		public static DbfFile Open(string fileNm, string openMode)
		{
			return new DbfFile(ShapeLib.DBFOpen(fileNm, openMode));
		}

		/// <summary>
		/// Zeroing the handle makes repeated Close calls, and the later Dispose, do nothing.
		/// </summary>
		public void Close()
		{
			if (_hDbf != IntPtr.Zero)
			{
				ShapeLib.DBFClose(_hDbf);
				_hDbf = IntPtr.Zero;
			}
		}

		public static DbfFile Create(string fileNm)
		{
			return new DbfFile(ShapeLib.DBFCreate(fileNm));
		}

		/// <summary>
		/// Length and precision are overridden by type: Date is forced to 8, Integer to 10 and
		/// Logical to 5, and String turns a length of 0 into 255. For Double, a length of 0 and
		/// precision of 0 become 255 and 127 (255 / 2 in integer division). Other types pass
		/// through unchanged. The return value is whatever DBFAddField reports.
		/// </summary>
		public int AddField(string fieldKey, string fieldNm, int type, int length, int precision)
		{
			switch ((ShapeLib.DBFFieldType)type)
			{
				case ShapeLib.DBFFieldType.FTDate:
					length = 8;
					break;
				case ShapeLib.DBFFieldType.FTDouble:
					if (length == 0) length = 255;
					if (precision == 0) precision = length / 2;
					break;
				case ShapeLib.DBFFieldType.FTInteger:
					length = 10;
					break;
				case ShapeLib.DBFFieldType.FTLogical:
					length = 5;
					break;
				case ShapeLib.DBFFieldType.FTString:
					if (length == 0) length = 255;
					break;
				default:
					break;
			}	
			// The dictionary entry is added first, so a duplicate key throws ArgumentException
			// before any native column is created.
			this.propDefCol.Add(fieldKey, new DbfPropertyDefinition(fieldNm, type, length, precision));
			return ShapeLib.DBFAddField(this._hDbf, fieldNm, (ShapeLib.DBFFieldType)type, length, precision);
		}

		/// <summary>
		/// Uses the column name as the dictionary key too.
		/// </summary>
		public int AddField(string fieldNm, int type, int length, int precision)
		{
			return this.AddField(fieldNm, fieldNm, type, length, precision);
		}

		/// <summary>
		/// A null value writes a NULL cell whatever the type. Otherwise the text is parsed for the
		/// column type with the current culture, so text that does not parse throws
		/// FormatException. For example, "1.5" with FTDouble is written as the double 1.5.
		/// FTInvalid and unrecognised types also write NULL.
		/// </summary>
		public int AddObject(int row, int col, string value, int type)
		{
			int result = 0;
			if (value == null)
			{
				result = ShapeLib.DBFWriteNULLAttribute(this._hDbf, row, col);
				return result;
			}
			switch ((ShapeLib.DBFFieldType)type)
			{
				case ShapeLib.DBFFieldType.FTDate:
					result = ShapeLib.DBFWriteDateAttribute(this._hDbf, row, col, DateTime.Parse(value));
					break;
				case ShapeLib.DBFFieldType.FTDouble:
					result = ShapeLib.DBFWriteDoubleAttribute(this._hDbf, row, col, double.Parse(value));
					break;
				case ShapeLib.DBFFieldType.FTInteger:
					result = ShapeLib.DBFWriteIntegerAttribute(this._hDbf, row, col, int.Parse(value));
					break;
				case ShapeLib.DBFFieldType.FTInvalid:
					result = ShapeLib.DBFWriteNULLAttribute(this._hDbf, row, col);
					break;
				case ShapeLib.DBFFieldType.FTLogical:
					result = ShapeLib.DBFWriteLogicalAttribute(this._hDbf, row, col, bool.Parse(value));
					break;
				case ShapeLib.DBFFieldType.FTString:
					result = ShapeLib.DBFWriteStringAttribute(this._hDbf, row, col, value);
					break;
				default:
					result = ShapeLib.DBFWriteNULLAttribute(this._hDbf, row, col);
					break;
			}
			return result;
		}

		public int AddObject(int row, int col, int value)
		{
			return ShapeLib.DBFWriteIntegerAttribute(this._hDbf, row, col, value);
		}

		public int AddObject(int row, int col, double value)
		{
			return ShapeLib.DBFWriteDoubleAttribute(this._hDbf, row, col, value);
		}

		/// <summary>
		/// A null literal resolves to this overload rather than the four-argument one, so it is
		/// handed straight to DBFWriteStringAttribute instead of being written as NULL.
		/// </summary>
		public int AddObject(int row, int col, string value)
		{
			return ShapeLib.DBFWriteStringAttribute(this._hDbf, row, col, value);
		}

		public int AddObject(int row, int col, DateTime value)
		{
			return ShapeLib.DBFWriteDateAttribute(this._hDbf, row, col, value);
		}

		public int AddObject(int row, int col, bool value)
		{
			return ShapeLib.DBFWriteLogicalAttribute(this._hDbf, row, col, value);
		}

		public int AddNullObject(int row, int col)
		{
			return ShapeLib.DBFWriteNULLAttribute(this._hDbf, row, col);
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The flag makes a second call a no-op, whichever path (Dispose or the finalizer) came
		/// first.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			this.Close();
			_disposed = true;
		}
	}

	/// <summary>
	/// Holds the field name, type code, length and precision that AddField recorded for one column.
	/// </summary>
	public class DbfPropertyDefinition
	{
		private string fieldNm;
		private int type;
		private int length;
		private int precision;

		public DbfPropertyDefinition()
		{
		}
		public DbfPropertyDefinition(string fieldNm, int type, int length, int precision)
		{
			this.fieldNm = fieldNm;
			this.type = type;
			this.length = length;
			this.precision = precision;
		}
		public string FieldNm
		{
			get { return fieldNm; }
			set { fieldNm = value; }
		}
		public int Type
		{
			get { return type; }
			set { type = value; }
		}
		public int Length
		{
			get { return length; }
			set { length = value; }
		}
		public int Precision
		{
			get { return precision; }
			set { precision = value; }
		}
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			return sb.ToString();
		}
	}
}
