namespace MageAds { }
