// Stand-in for the iAd banner plug-in: the banner component only holds its OnShowBanner delegate.
using UnityEngine;

namespace SyveTor.FMWP.Core
{
	public class iPhone : MonoBehaviour
	{
		public delegate void ShowBannerDelegate(bool fullScreen, bool show, float width, float height);

		public ShowBannerDelegate OnShowBanner;
	}
}
