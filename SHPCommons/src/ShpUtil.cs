using System.IO;
using System.Text;
using MapTools;
namespace SHPCommons
{
	/// <summary>
	/// Writes a coordinate-system string as the only line of a projection file.
	/// </summary>
	public class ShpUtil
	{
        /// <summary>
        /// Registers code-page encodings so that Encoding.GetEncoding(932) in the two-argument
        /// overload can be resolved.
        /// </summary>
        static ShpUtil()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static void CreatePrjFile(string filePath, string crsStr)
        {
            CreatePrjFile(filePath, crsStr, Encoding.GetEncoding(932));
        }

        public static void CreatePrjFile(string filePath, string crsStr, Encoding enc)
        {
            // Passing false overwrites any existing file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(filePath, false, enc))
            {
                sw.WriteLine(crsStr);
                sw.Flush();
            }
        }
        
	}
}
