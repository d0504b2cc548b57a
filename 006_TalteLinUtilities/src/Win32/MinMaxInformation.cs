/*
 * Sequential struct in the Win32 min/max window information layout; field order must stay fixed
 * for marshaling.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalteLin.Utilities.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	public struct MinMaxInformation
	{
		public Point reserved;
		public Point MaxSize;
		public Point MaxPosition;
		public Point MinTrackSize;
		public Point MaxTrackSize;
	}
}
