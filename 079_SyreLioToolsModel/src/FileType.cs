/*
 * Exposes the resource texts naming the two parameter file kinds, Gold and Simpllq, as static
 * read-only properties.
 */
using SyreLio.Tools.Model.Properties;
namespace SyreLio.Tools.Model
{
	public class FileType
	{
		public static string Gold
		{
			get
			{
				return Resources.GoldParametersFile;
			}
		}
		public static string Simpllq
		{
			get
			{
				return Resources.SimpllqParametersFiles;
			}
		}
	}
}
