/*
 * Runs BlogSizeForm as the main window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace ToBlog
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new BlogSizeForm());
		}
	}
}
