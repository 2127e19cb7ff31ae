// Stand-in for Silverlight's Deep Zoom tile-source base class (System.Windows.Media.MultiScaleTileSource).
// Silverlight does not run here, so this holds only what the project calls, and GetTileLayerSources
// does the host's part: what Deep Zoom's image control does when it needs a tile.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public abstract class MultiScaleTileSource
    {
        protected MultiScaleTileSource(int imageWidth, int imageHeight, int tileWidth, int tileHeight, int tileOverlap)
        {
        }

        protected abstract void GetTileLayers(int tileLevel, int tilePositionX, int tilePositionY, IList<object> tileImageLayerSources);

        /// <summary>
        /// The host's call for one tile: returns the layer sources that the tile source adds for it.
        /// </summary>
        public IList<object> GetTileLayerSources(int tileLevel, int tilePositionX, int tilePositionY)
        {
            var tileImageLayerSources = new List<object>();
            GetTileLayers(tileLevel, tilePositionX, tilePositionY, tileImageLayerSources);
            return tileImageLayerSources;
        }
    }
}
