// Stand-in for the Google Mobile Ads plug-in's AdRequest: an ad request, built and passed on as is.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
