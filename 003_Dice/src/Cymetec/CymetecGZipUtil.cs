/*
 * Converts strings to and from UTF-8, compresses and decompresses byte arrays as gzip in memory,
 * and checks a buffer or a file's first two bytes for the gzip signature.
 */
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Cymetec {
	public class CymetecGZipUtil
	{
		public static byte[] EncodeString(string inputString) {
			return Encoding.UTF8.GetBytes(inputString);
		}
		
		public static string DecodeToString(byte[] data) {
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}
		
		public static byte[] Compress(string source)
		{
			return Compress(EncodeString(source));
		}
		
		public static byte[] Compress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					gz.Write(data, 0, data.Length);
					// Closing writes the final compressed block and the gzip trailer into ms
					// before it is read; without it the output would be truncated.
					gz.Close();
					// ToArray returns only the written data, with no trailing zero bytes.
					return ms.ToArray();
				}
			}
		}
		
		public static string DecompressAndDecode(byte[] data)
		{
			return DecodeToString(Decompress(data));
		}
		
		public static byte[] Decompress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream(data))
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
				{
					using (MemoryStream dest = new MemoryStream())
					{
						// CopyTo moves 4096 bytes at a time until Read returns zero.
						CopyTo(gz, dest);
						return dest.ToArray();
					}
				}
			}
		}
		
		private static void CopyTo(Stream src, Stream dest)
		{
			byte[] bytes = new byte[4096];

			int cnt;

			while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
			{
				dest.Write(bytes, 0, cnt);
			}
		}
		
		public static bool BufferIsGZipped(byte[] buffer) {
			
			// Matches the two gzip magic bytes; a buffer shorter than two bytes throws.
			if (buffer[0] == 0x1f && buffer[1] == 0x8b) {
				return true;
			}
			return false;
		}
		
		public static bool FileIsGZipped(string filePath) {

			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
				byte[] gZipTest = new byte[2];
				// For a file under two bytes the unread slots stay zero, so the result is false.
				fs.Read(gZipTest, 0, gZipTest.Length);
				
				return CymetecGZipUtil.BufferIsGZipped(gZipTest);
			}
		}
	}
}
