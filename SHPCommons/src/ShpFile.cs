/*
 * Wraps a ShapeLib geometry-file handle and writes shapes built from a list of coordinate arrays,
 * in the order ShapeLib's create calls take them: x, y, z and, for multi-part shapes, m. Each
 * write builds a temporary native object, writes it at the given index, then destroys it. The Add
 * methods call the Insert methods with index -1. Close and Dispose release the handle once.
 */
using System;
using System.Collections.Generic;
using MapTools;

namespace SHPCommons
{
	public class ShpFile : IDisposable
	{
		private bool _disposed;
		private IntPtr _hShp = IntPtr.Zero;

		private ShpFile(IntPtr hShp)
		{
			_hShp = hShp;
		}

		~ShpFile()
		{
			this.Dispose(false);
		}

		public static ShpFile Open(string fileNm)
		{
			return ShpFile.Open(fileNm, "rb+");
		}

		public static ShpFile Open(string fileNm, string openMode)
		{
			return new ShpFile(ShapeLib.SHPOpen(fileNm, openMode));
		}

		public void Close()
		{
			if (_hShp != IntPtr.Zero)
			{
				ShapeLib.SHPClose(_hShp);
				_hShp = IntPtr.Zero;
			}
		}

		public static ShpFile Create(string fileNm, int type)
		{
			return new ShpFile(ShapeLib.SHPCreate(fileNm, (ShapeLib.ShapeType)type));
		}

		/// <summary>
		/// Passes -1 as the index, which ShapeLib's write call uses to append a new shape.
		/// </summary>
		public int AddObject(int type, List<double[]> geom)
		{
			return this.InsertObject(type, -1, geom);
		}

		public int AddObject(int type, int[] partStart, int[] partType, List<double[]> geom)
		{
			return this.InsertObject(type, -1, partStart, partType, geom);
		}
		public int AddNullObject()
		{
			return this.InsertNullObject(-1);
		}

		/// <summary>
		/// Returns 0 without writing unless geom has exactly three arrays. The vertex count is
		/// taken from geom[0].Length.
		/// </summary>
		public int InsertObject(int type, int index, List<double[]> geom)
		{
			if (geom.Count != 3)
			{
				return 0;
			}
			IntPtr shpObject = ShapeLib.SHPCreateSimpleObject((ShapeLib.ShapeType)type, geom[0].Length, geom[0], geom[1], geom[2]);
			int result = ShapeLib.SHPWriteObject(_hShp, index, shpObject);
			// Frees the temporary object once it is written; the file keeps its own copy of the
			// data.
			ShapeLib.SHPDestroyObject(shpObject);
			return result;
		}

		/// <summary>
		/// With three arrays, a zero-filled measure array is appended to the caller's own list. For
		/// example, 5 vertices get five 0.0 measures, and the list then holds four arrays. Any
		/// count other than 3 or 4 returns 0.
		/// </summary>
		public int InsertObject(int type, int index, int[] partStart, int[] partType, List<double[]> geom)
		{
			if (geom.Count == 3)
			{
				double[] measures = new double[geom[0].Length];
				for (int i = 0; i < measures.Length; i++)
				{
					measures[i] = 0.0;
				}
				geom.Add(measures);
			}
			else
			{
				if (geom.Count != 4)
				{
					return 0;
				}
			}

			ShapeLib.PartType[] pts = new ShapeLib.PartType[partType.Length];
			for (int i = 0; i < partType.Length; i++)
			{
				pts[i] = (ShapeLib.PartType)partType[i];
			}
			// The index is also passed as the object's shape id, and the part count comes from
			// partStart.Length.
			IntPtr shpObject = ShapeLib.SHPCreateObject((ShapeLib.ShapeType)type, index, partStart.Length, partStart, pts, geom[0].Length, geom[0], geom[1], geom[2], geom[3]);
			int result = ShapeLib.SHPWriteObject(_hShp, index, shpObject);
			ShapeLib.SHPDestroyObject(shpObject);
			return result;
		}

		public int InsertNullObject(int index)
		{
			// Builds a null shape with no vertices, so it takes up a record without geometry.
			IntPtr shpObject = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.NullShape, 0, new double[0], new double[0], new double[0]);
			int result = ShapeLib.SHPWriteObject(_hShp, index, shpObject);
			ShapeLib.SHPDestroyObject(shpObject);
			return result;
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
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
}
