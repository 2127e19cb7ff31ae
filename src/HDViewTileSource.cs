using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace HDViewSL
{
    /// <summary>
    /// Pyramid image data source for Deep Zoom public access.
    /// </summary>
    public class HDViewTileSource : MultiScaleTileSource
    {
        private HDViewImageSet imageSet;

        /// <summary>
        /// Create a new tile source for an existing image set.
        /// </summary>
        public HDViewTileSource(HDViewImageSet imageSet)
            : base(imageSet.Width, imageSet.Height, imageSet.TileWidth, imageSet.TileHeight, imageSet.TileOverlap) 
        {
            this.ImageSet = imageSet;
        }

        /// <summary>
        /// Get the underlying ImageSet associated with the TileSource.
        /// </summary>
        public HDViewImageSet ImageSet
        {
            get { return this.imageSet; }
            private set { this.imageSet = value; }
        }

        /// <summary>
        /// Returns the Uri(s) for multiple source images
        /// for a given cell location, at the highest resolution.
        /// </summary>
        /// <param name="tileLevel">Tile level in pyramid</param>
        /// <param name="tilePositionX">X tile position, from left to right</param>
        /// <param name="tilePositionY">Y tile position, from top to bottom</param>
        /// <param name="tileImageLayerSources">List receiving the tile image Uri</param>
        protected override void GetTileLayers(
            int tileLevel, 
            int tilePositionX, 
            int tilePositionY, 
            IList<object> tileImageLayerSources)
        {
            // Deep Zoom counts levels up from a 1x1 image, so shifting by FirstLevel maps them
            // onto the stored levels. For example, FirstLevel 8 turns Deep Zoom level 10 into
            // stored level 2.
            tileLevel -= ImageSet.FirstLevel;
            if (tileLevel < 0)
            {
                // Levels below FirstLevel have no stored images, so no layer is added and nothing
                // is fetched for them.
                return;
            }
            string imageUriString = ImageSet.UriPattern;
            // Lowercase placeholders take zero-based values and uppercase ones add one, so column
            // 3 gives {c}=3 and {C}=4.
            imageUriString = imageUriString.Replace("{l}", tileLevel.ToString());
            imageUriString = imageUriString.Replace("{L}", (tileLevel + 1).ToString());
            imageUriString = imageUriString.Replace("{c}", tilePositionX.ToString());
            imageUriString = imageUriString.Replace("{C}", (tilePositionX + 1).ToString());
            imageUriString = imageUriString.Replace("{r}", tilePositionY.ToString());
            imageUriString = imageUriString.Replace("{R}", (tilePositionY + 1).ToString());
            Uri imageUri;
            // This flag is set once at parse time from a sample address. It is not rechecked per
            // tile.
            if (ImageSet.IsUriAbsolute)
                imageUri = new Uri(imageUriString, UriKind.Absolute);
            else
                imageUri = new Uri(ImageSet.BaseUri, imageUriString);
            tileImageLayerSources.Add(imageUri);
        }
    }
}
