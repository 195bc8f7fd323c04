/*
 * Holds one native ad's fields, the same eleven values the native ad success callback delivers,
 * and derives from EventArgs so it can be passed as event data.
 */
using System;

namespace DraraVo.NativeAd
{
	public class NativeAdModel : EventArgs
	{
		public NativeAdModel(){
		}
		public string title { get; set; }
		public string iconImgURL { get; set; }
		public int iconHeight { get; set; }
		public int iconWidth { get; set; }
		public string summary_description { get; set; }
		public string detail_description { get; set; }
		public string screenshotsImgURL { get; set; }
		public int screenShotsHeight { get; set; }
		public int screenShotsWidth { get; set; }
		public string rating { get; set; }
		public string action{ get; set; }
	}
}
