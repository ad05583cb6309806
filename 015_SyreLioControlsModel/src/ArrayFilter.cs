/*
 * Holds one filter entry: an array name, an index range from StartIndex to EndIndex, and flags to
 * upload all of the array or none of it.
 */
namespace SyreLio.Controls.Model
{
	public class ArrayFilter
	{
		public ArrayFilter(string arrayName, int startIndex, int endIndex, bool uploadAll, bool uploadNothing)
		{
			ArrayName = arrayName;
			StartIndex = startIndex;
			EndIndex = endIndex;
			UploadAll = uploadAll;
			UploadNothing = uploadNothing;
		}

		public string ArrayName { get; set; }

		public int StartIndex { get; set; }

		public int EndIndex { get; set; }

		public bool UploadAll { get; set; }

		public bool UploadNothing { get; set; }
	}
}
