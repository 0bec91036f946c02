// Stand-in for the Google Mobile Ads plug-in's BannerView: a banner ad; there is no screen to show it on.
namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public void Show()
        {
        }
    }
}
