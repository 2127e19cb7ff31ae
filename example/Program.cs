/*
 * Parses an image set file, prints its parsed settings, then builds a tile source from it and
 * prints each layer it gives for one level, column and row. Parsing must succeed first, because a
 * null image set ends the run with exit code 1 before any tile source is built.
 */
using System;
using System.IO;
using HDViewSL;

namespace Example
{
    /// <summary>
    /// Reads an image set file and asks its tile source for one tile, as the Deep Zoom host does.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly four arguments are needed. Any other count prints the usage and exits with
            // 2, which keeps it apart from the 1 used for an unreadable file.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Example <imageset.xml> <level> <column> <row>");
                return 2;
            }
            // The full path makes the Uri absolute, because a bare relative path would make the
            // Uri constructor throw. It is also the base that relative tile patterns resolve
            // against.
            string path = Path.GetFullPath(args[0]);
            HDViewImageSet imageSet = HDViewImageSet.Parse(File.ReadAllText(path), new Uri(path));
            if (imageSet == null)
            {
                Console.Error.WriteLine("{0} could not be read as an image set.", args[0]);
                return 1;
            }
            Console.WriteLine("projection: {0}", imageSet.Projection);
            Console.WriteLine("size: {0} x {1}", imageSet.Width, imageSet.Height);
            Console.WriteLine("levels: {0}, first level: {1}", imageSet.Levels, imageSet.FirstLevel);
            Console.WriteLine("tiles: {0} x {1}, overlap {2}", imageSet.TileWidth, imageSet.TileHeight, imageSet.TileOverlap);
            Console.WriteLine("absolute address pattern: {0}", imageSet.IsUriAbsolute);

            var tileSource = new HDViewTileSource(imageSet);
            int level = int.Parse(args[1]), column = int.Parse(args[2]), row = int.Parse(args[3]);
            var layers = tileSource.GetTileLayerSources(level, column, row);
            // A level below the first level gives an empty list, so "none" is printed and the loop
            // prints nothing.
            if (layers.Count == 0)
            {
                Console.WriteLine("tile {0}/{1}/{2}: none", level, column, row);
            }
            foreach (var layer in layers)
            {
                Console.WriteLine("tile {0}/{1}/{2}: {3}", level, column, row, layer);
            }
            return 0;
        }
    }
}
