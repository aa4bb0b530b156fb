// Stands in for the mshtml structs (Microsoft.mshtml) that the browser-hosting declarations use.
namespace mshtml
{
	public struct tagPOINT
	{
		public int x;
		public int y;
	}

	public struct tagRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
