using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using System.Linq;

namespace HDViewSL
{
    /// <summary>
    /// Enumeration of possible projection types.
    /// </summary>
    public enum HDViewProjection
    {
        /// <summary>
        /// Zero value, so an image set without a projection attribute is Perspective.
        /// </summary>
        Perspective = 0,
        Cylindrical,
        CylindricalTransverse,
        Spherical,
        SphericalTransverse
    }

    /// <summary>
    /// Description of a tiled panoramic image set.
    /// </summary>
    public class HDViewImageSet
    {
        private Uri baseUri;
        private bool isUriAbsolute;
        private string uriPattern;
        private int levels;
        private int firstLevel;
        private int width;
        private int height; 
        private HDViewProjection projection;
        private double phiMin;
        private double phiMax;
        private double thetaMin;
        private double thetaMax;
        private double roll;
        private double pitch;
        private double yaw;
        private double maxZoom;
        private double maxFOV;
        private Rect subRect;
        private int tileWidth;
        private int tileHeight;
        private int tileOverlap;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HDViewImageSet()
        {
            this.Projection = HDViewProjection.Perspective;
            // These match the defaults Parse uses when the tile size attributes are absent.
            this.TileWidth = this.TileHeight = 256;
        }

        /// <summary>
        /// Base Uri to resolve relative Uris.
        /// </summary>
        public Uri BaseUri { get { return this.baseUri; } set { this.baseUri = value; } }
        /// <summary>
        /// Indicates if the Uri pattern is absolute or relative to the base Uri
        /// </summary>
        public bool IsUriAbsolute { get { return this.isUriAbsolute; } set { this.isUriAbsolute = value; } }
        /// <summary>
        /// Uri pattern, eg http://example.com/images/image_{l}_{c}_{r}.png
        /// </summary>
        public string UriPattern { get { return this.uriPattern; } set { this.uriPattern = value; } }
        /// <summary>
        /// Number of levels actually present in the images (100% is last).
        /// </summary>
        public int Levels { get { return this.levels; } set { this.levels = value; } }
        /// <summary>
        /// Usually, this is 0.  If you choose to omit small levels in the
        /// pyramid (iPhone, for example), set this to the first one available.
        /// </summary>
        public int FirstLevel { get { return this.firstLevel; } set { this.firstLevel = value; } }
        /// <summary>
        /// Full width of the panoramic image.
        /// </summary>
        public int Width { get { return this.width; } set { this.width = value; } }
        /// <summary>
        /// Full height of the panoramic image.
        /// </summary>
        public int Height { get { return this.height; } set { this.height = value; } } 
        /// <summary>
        /// Current HDViewProjection of the panoramic image.
        /// </summary>
        public HDViewProjection Projection { get { return this.projection; } set { this.projection = value; } }
        /// <summary>
        /// Each angle is 0 when its attribute is absent from the XML.
        /// </summary>
        public double PhiMin { get { return this.phiMin; } set { this.phiMin = value; } }
        public double PhiMax { get { return this.phiMax; } set { this.phiMax = value; } }
        public double ThetaMin { get { return this.thetaMin; } set { this.thetaMin = value; } }
        public double ThetaMax { get { return this.thetaMax; } set { this.thetaMax = value; } }
        /// <summary>
        /// Vector representing orientation.
        /// </summary>
        public double Roll { get { return this.roll; } set { this.roll = value; } }
        /// <summary>
        /// Pitch and Yaw come with Roll from the single rollPitchYaw attribute.
        /// </summary>
        public double Pitch { get { return this.pitch; } set { this.pitch = value; } }
        public double Yaw { get { return this.yaw; } set { this.yaw = value; } }
        /// <summary>
        /// Maximum zoom is a floating point number representing the minimum FOV
        /// this ImageSet was sampled to support.
        /// </summary>
        public double MaxZoom { get { return this.maxZoom; } set { this.maxZoom = value; } }
        public double MaxFOV { get { return this.maxFOV; } set { this.maxFOV = value; } }
        public Rect SubRect { get { return this.subRect; } set { this.subRect = value; } }
        /// <summary>
        /// Tile width for current tile source.
        /// </summary>
        public int TileWidth { get { return this.tileWidth; } set { this.tileWidth = value; } }
        /// <summary>
        /// Tile height for current tile source.
        /// </summary>
        public int TileHeight { get { return this.tileHeight; } set { this.tileHeight = value; } }
        /// <summary>
        /// Tile overlap of current tile source.
        /// </summary>
        public int TileOverlap { get { return this.tileOverlap; } set { this.tileOverlap = value; } }

        /// <summary>
        /// Parse an image set from an xml string.
        /// </summary>
        /// <param name="xmlString">An XML string in .dzi format</param>
        /// <param name="baseUri">A base Uri to resolve relative Uris</param>
        /// <returns>The parsed image set, or null if parsing failed</returns>
        public static HDViewImageSet Parse(string xmlString, Uri baseUri)
        {
            HDViewImageSet imageSet = null;
            // Any exception here makes the result null. That covers a null string, malformed XML,
            // no imageset element, a missing url, bad numbers or an unknown projection name.
            try
            {
                // Whitespace before an XML declaration makes loading fail, so it is trimmed first.
                xmlString = xmlString.Trim();
                using (var reader = new StringReader(xmlString))
                {
                    var document = XDocument.Load(reader);
                    imageSet = Parse(document, baseUri);
                }
            }
            catch (Exception)
            {
            }
            return imageSet;
        }

        /// <summary>
        /// Parse an image set from an XDocument.
        /// </summary>
        /// <param name="document">An XDocument in xml format</param>
        /// <param name="baseUri">A base Uri to resolve relative Uris</param>
        /// <returns>The parsed image set</returns>
        private static HDViewImageSet Parse(XDocument document, Uri baseUri)
        {
            // Only the first imageset element anywhere in the document is used. First throws when
            // there is none, and the public Parse turns that into null.
            var imageSetElement = (from d in document.Descendants("imageset") select d).First();
            if (imageSetElement == null)
            {
                return null;
            }
            HDViewImageSet imageSet = new HDViewImageSet();
            imageSet.BaseUri = baseUri;
            // The url attribute is required: a missing one throws. Every other attribute has a
            // default.
            imageSet.UriPattern = imageSetElement.Attribute("url").Value;
            imageSet.Levels = ParseIntAttribute(imageSetElement, "levels", 0);
            imageSet.Width = ParseIntAttribute(imageSetElement, "width", 0);
            imageSet.Height = ParseIntAttribute(imageSetElement, "height", 0);
            // Projection names match case-insensitively.
            imageSet.Projection = ParseEnumAttribute<HDViewProjection>(imageSetElement, "projection");
            // Decimals are read with the invariant culture, so the separator is always a dot.
            imageSet.ThetaMin = ParseDoubleAttribute(imageSetElement, "thetaMin");
            imageSet.ThetaMax = ParseDoubleAttribute(imageSetElement, "thetaMax");
            imageSet.PhiMin = ParseDoubleAttribute(imageSetElement, "phiMin");
            imageSet.PhiMax = ParseDoubleAttribute(imageSetElement, "phiMax");
            double roll, pitch, yaw;
            // Missing values in rollPitchYaw become 0, and values beyond the third are ignored.
            ParseThreeDoubleAttribute(imageSetElement, "rollPitchYaw", out roll, out pitch, out yaw);
            imageSet.Roll = roll;
            imageSet.Pitch = pitch;
            imageSet.Yaw = yaw;
            imageSet.MaxZoom = ParseDoubleAttribute(imageSetElement, "maxZoom");
            imageSet.MaxFOV = ParseDoubleAttribute(imageSetElement, "maxFOV");
            imageSet.TileWidth = ParseIntAttribute(imageSetElement, "tileWidth", 256);
            imageSet.TileHeight = ParseIntAttribute(imageSetElement, "tileHeight", 256);
            imageSet.TileOverlap = ParseIntAttribute(imageSetElement, "tileOverlap", 0);
            // Placeholders are filled with sample values so the check below tests a real tile
            // address rather than the raw pattern.
            string imageUriString = imageSet.UriPattern;
            imageUriString = imageUriString.Replace("{l}", "0");
            imageUriString = imageUriString.Replace("{L}", "1");
            imageUriString = imageUriString.Replace("{c}", "0");
            imageUriString = imageUriString.Replace("{C}", "1");
            imageUriString = imageUriString.Replace("{r}", "0");
            imageUriString = imageUriString.Replace("{R}", "1");
            // When this is false, each tile address is resolved against BaseUri.
            imageSet.IsUriAbsolute = Uri.IsWellFormedUriString(imageUriString, UriKind.Absolute);
            int maxDimension = Math.Max(imageSet.Width, imageSet.Height);
            // The full pyramid halves from full size down to one pixel. For example, 5000x3000
            // gives ceil(log2 5000)=13, so 14 levels. With Levels=6, FirstLevel is 8.
            int fullLevels = (int)Math.Ceiling(Math.Log(maxDimension, 2)) + 1;
            // Clamped so that Levels above the full count gives 0, not a negative first level.
            imageSet.FirstLevel = Math.Max(0, fullLevels - imageSet.Levels);
            return imageSet;
        }

        /// <summary>
        /// Parse a single integer attribute from an element.
        /// </summary>
        private static int ParseIntAttribute(XElement element, string attributeName, int defaultValue)
        {
            var attribute = element.Attribute(attributeName);
            // An attribute that is present but not an integer throws FormatException and is not
            // replaced by the default.
            return attribute == null ? defaultValue : int.Parse(attribute.Value);
        }

        /// <summary>
        /// Parse an enumer type attribute from an element, where T is an enum type.
        /// </summary>
        private static T ParseEnumAttribute<T>(XElement element, string attributeName)
            where T : struct
        {
            var attribute = element.Attribute(attributeName);
            // An absent attribute yields the zero-valued member. An unknown name throws.
            return attribute == null ? default(T) : (T)Enum.Parse(typeof(T), attribute.Value, true);
        }

        /// <summary>
        /// Parse a single double type attribute from an element.
        /// </summary>
        private static double ParseDoubleAttribute(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);
            return attribute == null ? 0.0 : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parse a three value double type attribute from an element.
        /// </summary>
        private static void ParseThreeDoubleAttribute(XElement element, string attributeName, out double value1, out double value2, out double value3)
        {
            var attribute = element.Attribute(attributeName);
            if (attribute == null)
            {
                value1 = value2 = value3 = 0.0;
                return;
            }
            // Only spaces separate the values, and repeated spaces are ignored.
            var parts = attribute.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            value1 = parts.Length > 0 ? double.Parse(parts[0], CultureInfo.InvariantCulture) : 0.0;
            value2 = parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 0.0;
            value3 = parts.Length > 2 ? double.Parse(parts[2], CultureInfo.InvariantCulture) : 0.0;
        }
    }
}
