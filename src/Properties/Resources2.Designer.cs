using System.Drawing;
using System.Resources;

namespace ToBlog.Properties
{
	/// <summary>
	/// The menu images of Resources2.resx.
	/// </summary>
	internal class Resources2
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("ToBlog.Properties.Resources2", typeof(Resources2).Assembly);
				}
				return resourceMan;
			}
		}

		internal static Bitmap Fairuu { get { return (Bitmap)ResourceManager.GetObject("Fairuu"); } }
		internal static Bitmap Hirakuuu { get { return (Bitmap)ResourceManager.GetObject("Hirakuuu"); } }
		internal static Bitmap Hozon { get { return (Bitmap)ResourceManager.GetObject("Hozon"); } }
		internal static Bitmap Uwahozon { get { return (Bitmap)ResourceManager.GetObject("Uwahozon"); } }
		internal static Bitmap Syuryo { get { return (Bitmap)ResourceManager.GetObject("Syuryo"); } }
		internal static Bitmap Kaitennn { get { return (Bitmap)ResourceManager.GetObject("Kaitennn"); } }
		internal static Bitmap Migi { get { return (Bitmap)ResourceManager.GetObject("Migi"); } }
		internal static Bitmap Hidari { get { return (Bitmap)ResourceManager.GetObject("Hidari"); } }
		internal static Bitmap Risaizu { get { return (Bitmap)ResourceManager.GetObject("Risaizu"); } }
		internal static Bitmap Akarusa { get { return (Bitmap)ResourceManager.GetObject("Akarusa"); } }
		internal static Bitmap Sentakuha1 { get { return (Bitmap)ResourceManager.GetObject("Sentakuha1"); } }
		internal static Bitmap Url { get { return (Bitmap)ResourceManager.GetObject("Url"); } }
		internal static Bitmap Enpitu { get { return (Bitmap)ResourceManager.GetObject("Enpitu"); } }
	}
}
