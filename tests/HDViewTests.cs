/*
 * xUnit tests that fix how an image set is parsed from XML and how a tile source turns a Deep Zoom
 * level, column and row into tile addresses. The parse tests cover values, defaults,
 * locale-independent numbers and a null result for bad input. The tile tests share one 5000 by
 * 3000, six-level image set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace HDViewSL.Tests
{
    public class HDViewImageSetTests
    {
        private static readonly Uri Base = new Uri("http://example.com/pano/imageset.xml");

        [Fact]
        public void ParseReadsTheImageSet()
        {
            // Leading whitespace and an imageset nested under another root are accepted.
            // FirstLevel is 8 because 5000 needs levels 0 to 13 (2^13 = 8192), fourteen in all,
            // and 14 - 6 = 8.
            var imageSet = HDViewImageSet.Parse(
                "  <?xml version=\"1.0\"?><root><imageset url=\"tiles/{l}_{c}_{r}.jpg\" width=\"5000\" height=\"3000\" levels=\"6\"" +
                " projection=\"cylindrical\" thetaMin=\"-180\" thetaMax=\"180\" phiMin=\"-45\" phiMax=\"45\" rollPitchYaw=\"1  2 3 4\"" +
                " maxZoom=\"2\" maxFOV=\"90\" tileWidth=\"510\" tileHeight=\"254\" tileOverlap=\"1\"/></root>", Base);
            Assert.Equal("tiles/{l}_{c}_{r}.jpg", imageSet.UriPattern);
            Assert.Equal(Base, imageSet.BaseUri);
            Assert.Equal(new[] { 5000, 3000, 6, 8 }, new[] { imageSet.Width, imageSet.Height, imageSet.Levels, imageSet.FirstLevel });
            Assert.Equal(HDViewProjection.Cylindrical, imageSet.Projection);
            // The values of rollPitchYaw may be split by several spaces, and only the first three
            // are read, so the trailing 4 is dropped.
            Assert.Equal(new double[] { -180, 180, -45, 45, 1, 2, 3, 2, 90 }, new[] {
                imageSet.ThetaMin, imageSet.ThetaMax, imageSet.PhiMin, imageSet.PhiMax,
                imageSet.Roll, imageSet.Pitch, imageSet.Yaw, imageSet.MaxZoom, imageSet.MaxFOV });
            Assert.Equal(new[] { 510, 254, 1 }, new[] { imageSet.TileWidth, imageSet.TileHeight, imageSet.TileOverlap });
            Assert.False(imageSet.IsUriAbsolute);

            // Image set files write decimals with a dot, whatever the reader's locale.
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator, so a culture-dependent parse
            // would misread -180.5. Restoring the culture in finally keeps the other tests
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                imageSet = HDViewImageSet.Parse("<imageset url=\"a.jpg\" thetaMin=\"-180.5\" rollPitchYaw=\"0.25 1 2\"/>", Base);
                Assert.Equal(new[] { -180.5, 0.25 }, new[] { imageSet.ThetaMin, imageSet.Roll });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each case gives null rather than throwing: no imageset element, a missing url, a
        /// non-numeric width, an unknown projection, unclosed XML and null.
        /// </summary>
        [Theory]
        [InlineData("<images url=\"a.jpg\"/>")]
        [InlineData("<imageset width=\"10\"/>")]
        [InlineData("<imageset url=\"a.jpg\" width=\"wide\"/>")]
        [InlineData("<imageset url=\"a.jpg\" projection=\"fisheye\"/>")]
        [InlineData("<imageset url=\"a.jpg\"")]
        [InlineData(null)]
        public void ParseReturnsNullForBadInput(string xml)
        {
            Assert.Null(HDViewImageSet.Parse(xml, Base));
        }

        [Fact]
        public void AbsentAttributesTakeDefaultsAndProjectionNamesIgnoreCase()
        {
            // A single rollPitchYaw value sets only Roll, and the pitch and yaw that are absent
            // stay 0.
            var imageSet = HDViewImageSet.Parse("<imageset url=\"a.jpg\" width=\"1\" height=\"1\" rollPitchYaw=\"5\"/>", Base);
            Assert.Equal(HDViewProjection.Perspective, imageSet.Projection);
            Assert.Equal(new[] { 0, 256, 256, 0 }, new[] { imageSet.Levels, imageSet.TileWidth, imageSet.TileHeight, imageSet.TileOverlap });
            Assert.Equal(new double[] { 0, 0, 0, 0, 5, 0, 0, 0, 0 }, new[] {
                imageSet.ThetaMin, imageSet.ThetaMax, imageSet.PhiMin, imageSet.PhiMax,
                imageSet.Roll, imageSet.Pitch, imageSet.Yaw, imageSet.MaxZoom, imageSet.MaxFOV });
            Assert.Equal(HDViewProjection.SphericalTransverse,
                HDViewImageSet.Parse("<imageset url=\"a.jpg\" projection=\"SPHERICALtransverse\"/>", Base).Projection);
        }

        [Fact]
        public void MoreLevelsThanTheFullPyramidGiveFirstLevelZero()
        {
            // 1024 needs levels 0 to 10, eleven in all. 11 - 20 is negative, so the result becomes
            // 0.
            Assert.Equal(0, HDViewImageSet.Parse("<imageset url=\"a.jpg\" width=\"1024\" height=\"1000\" levels=\"20\"/>", Base).FirstLevel);
        }
    }

    public class HDViewTileSourceTests
    {
        private static HDViewTileSource TileSource(string url)
        {
            var imageSet = HDViewImageSet.Parse(
                "<imageset url=\"" + url + "\" width=\"5000\" height=\"3000\" levels=\"6\"/>",
                new Uri("http://example.com/pano/imageset.xml"));
            return new HDViewTileSource(imageSet);
        }

        [Fact]
        public void HostGetsTheTileAddress()
        {
            // Host level 10 minus FirstLevel 8 gives 2 for {l}, and the relative pattern resolves
            // next to imageset.xml.
            var layers = TileSource("tiles/{l}/{c}_{r}.jpg").GetTileLayerSources(10, 3, 4);
            Assert.Equal(new object[] { new Uri("http://example.com/pano/tiles/2/3_4.jpg") }, layers.ToArray());
        }

        [Fact]
        public void AbsolutePatternIsKeptAndUpperCasePlaceholdersAddOne()
        {
            var tileSource = TileSource("https://cdn.example.org/x/{L}-{C}-{R}/{l}-{c}-{r}.png");
            Assert.True(tileSource.ImageSet.IsUriAbsolute);
            var layers = tileSource.GetTileLayerSources(8, 0, 5);
            // Level 8 is the first level, so {l} is 0 and {L} is 1. Column 0 and row 5 become 1
            // and 6 in upper case.
            Assert.Equal(new object[] { new Uri("https://cdn.example.org/x/1-1-6/0-0-5.png") }, layers.ToArray());
        }

        [Fact]
        public void LevelBelowFirstLevelAddsNoLayer()
        {
            // Level 7 is below FirstLevel 8, so no layer is added.
            Assert.Empty(TileSource("a.jpg").GetTileLayerSources(7, 0, 0));
        }
    }
}
