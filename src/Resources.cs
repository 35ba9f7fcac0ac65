using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.AlroNo
{
	/// <summary>
	/// The images shown by the browse tree, one per IMAGE_ index.
	/// </summary>
	/// <remarks>
	/// The icons are missing art: each image is a blank 16x16 placeholder made here.
	/// </remarks>
	public class Resources
	{
		#region Public Members
		public const int IMAGE_LOCAL_COMPUTER       = 0;
		public const int IMAGE_LOCAL_NETWORK        = 1;
		public const int IMAGE_LOCAL_SERVER         = 2;
		public const int IMAGE_YELLOW_SCROLL        = 3;
		public const int IMAGE_CLOSED_YELLOW_FOLDER = 4;
		public const int IMAGE_EXPLODING_BOX        = 5;
		public const int IMAGE_LIST_BOX             = 6;

		/// <summary>
		/// The shared instance.
		/// </summary>
		public static readonly Resources Instance = new Resources();

		/// <summary>
		/// The images, indexed by the IMAGE_ constants.
		/// </summary>
		public ImageList ImageList
		{
			get { return m_imageList; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Fills the image list with one placeholder per constant.
		/// </summary>
		private Resources()
		{
			for (int ii = IMAGE_LOCAL_COMPUTER; ii <= IMAGE_LIST_BOX; ii++)
			{
				m_imageList.Images.Add(new Bitmap(16, 16));
			}
		}
		#endregion

		#region Private Members
		private ImageList m_imageList = new ImageList();
		#endregion
	}
}
