/*
 * Builds a three-record point shapefile with a matching attribute table and projection file, then
 * zips the shape directory, extracts it again and prints each returned path. The first argument
 * names the output root; with no arguments the program throws at the first access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FGDConverter;
using MapTools;
using SHPCommons;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string shpDir = Path.Combine(args[0], "shape");
            Directory.CreateDirectory(shpDir);
            string basePath = Path.Combine(shpDir, "stations");
            string[] names = { "Tokyo", "Osaka", "Hakata" };
            double[] xs = { 139.767, 135.500, 130.421 };
            double[] ys = { 35.681, 34.733, 33.590 };

            // Both files share one base path, and the using blocks end before the projection file
            // and zip are made, so both writers are disposed first.
            using (ShpFile shp = ShpFile.Create(basePath, (int)FgdGeometryType.pos))
            using (DbfFile dbf = DbfFile.Create(basePath + ".dbf"))
            {
                dbf.AddField("name", (int)ShapeLib.DBFFieldType.FTString, 20, 0);
                dbf.AddField("lon", (int)ShapeLib.DBFFieldType.FTDouble, 12, 3);
                for (int i = 0; i < names.Length; i++)
                {
                    // Each point geometry is three one-element arrays: x, y, then z.
                    shp.AddObject((int)FgdGeometryType.pos, new List<double[]> { new[] { xs[i] }, new[] { ys[i] }, new[] { 0.0 } });
                    dbf.AddObject(i, 0, names[i]);
                    dbf.AddObject(i, 1, xs[i]);
                }
            }
            ShpUtil.CreatePrjFile(basePath + ".prj", "GEOGCS[\"JGD2011\",DATUM[\"D_JGD_2011\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]");

            string zipPath = Path.Combine(args[0], "stations.zip");
            ZipUtil.Zip(shpDir, zipPath);
            foreach (string path in ZipUtil.UnZip(zipPath, Path.Combine(args[0], "extracted"), true))
            {
                Console.WriteLine(path);
            }
        }
    }
}
