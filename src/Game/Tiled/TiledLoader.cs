/*
 * Builds loaded tilesets from parsed Tiled tileset descriptions, turning each image a tileset
 * names into whole sprites or sliced tiles, read either from the filesystem under a given
 * directory or from Unity Resources. Image tilesets keep one sprite per image, while sliced
 * tilesets collect the tiles cut from each image in image order. Each loader returns null as soon
 * as one image fails, so a caller gets either a full set or nothing. The combined loader relies on
 * that null to fall back from the filesystem to Resources.
 */
using System.Collections.Generic;
using System.IO;
using Tiled;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Game.Tiled
{
	public class TiledLoader
	{
		/// <summary>
		/// Sprites are appended in the tileset's image order, which the renderer uses to give each
		/// image its gid as FirstGid plus its position.
		/// </summary>
		public static LoadedImageTileset LoadImageTileset(TiledTileset pTileset, string pPath, int pPixelsPerUnit)
		{
			LoadedImageTileset buffer = new LoadedImageTileset();
			buffer.Name = pTileset.name;
			buffer.Tileset = pTileset;
			buffer.Images = new List<Sprite>();
			foreach(string image in pTileset.Images)
			{
				Sprite sprite = SpriteLoader.LoadSprite(Path.Combine(pPath, image), pPixelsPerUnit);
				// One missing image discards the whole tileset instead of returning a partial list
				// whose later positions would shift.
				if(sprite == null)
				{
					return null;
				}
				buffer.Images.Add(sprite);
			}
			return buffer;
		}

		public static LoadedImageTileset LoadImageTilesetFromResources(TiledTileset pTileset, string pPath, int pPixelsPerUnit)
		{
			LoadedImageTileset buffer = new LoadedImageTileset();
			buffer.Name = pTileset.name;
			buffer.Tileset = pTileset;
			buffer.Images = new List<Sprite>();
			foreach(string image in pTileset.Images)
			{
				// Resources.Load takes a path relative to a Resources folder with no file
				// extension, so the extension is stripped after joining.
				string path = PathUtility.GetPathWithoutExtension(Path.Combine(pPath, image));
				Sprite sprite = Resources.Load<Sprite>(path);
				if(sprite == null)
				{
					return null;
				}
				// A mismatch is only logged, and the sprite is still added at its own scale.
				if(sprite.pixelsPerUnit != pPixelsPerUnit)
				{
					Debug.LogError(string.Format("pixcelsPerUnit of {0}({1}) is {2}, which must be {3}", path ,sprite.name, sprite.pixelsPerUnit, pPixelsPerUnit));
				}
				buffer.Images.Add(sprite);
			}
			return buffer;
		}

		/// <summary>
		/// Resources are consulted only when the filesystem attempt returns null.
		/// </summary>
		public static LoadedTileset LoadTilesetFromResourcesAndFilesystem(TiledTileset pTileset, string pPath)
		{
			var loaded = LoadTileset(pTileset, pPath);
			if(loaded != null)
			{
				return loaded;
			}
			return LoadTilesetFromResources(pTileset, pPath);
		}

		public static LoadedTileset LoadTileset(TiledTileset pTileset, string pPath)
		{
			LoadedTileset buffer = new LoadedTileset();
			buffer.Name = pTileset.name;
			buffer.Tileset = pTileset;
			buffer.Tiles = new List<Tile>();
			int n = 0;
			foreach(string image in pTileset.Images)
			{
				List<Tile> tiles = SpriteLoader.LoadTiles(Path.Combine(pPath, image), pTileset.tileWidth, pTileset.tileHeight, pTileset.tileWidth, pTileset.tileCount, pTileset.columns);
				if(tiles == null)
				{
					return null;
				}
				buffer.Tiles.AddRange(tiles);
				if(n == pTileset.tileCount)
				{
					break;
				}
			}
			return buffer;
		}

		public static LoadedTileset LoadTilesetFromResources(TiledTileset pTileset, string pPath)
		{
			LoadedTileset buffer = new LoadedTileset();
			buffer.Name = pTileset.name;
			buffer.Tileset = pTileset;
			buffer.Tiles = new List<Tile>();
			int n = 0;
			foreach(string image in pTileset.Images)
			{
				// The directory here is the fixed folder Map, so pPath has no effect on this
				// lookup.
				string path = PathUtility.GetPathWithoutExtension(Path.Combine("Map", image));
				List<Tile> tiles = SpriteLoader.LoadTilesFromResources(path, pTileset.tileWidth, pTileset.tileHeight, pTileset.tileWidth, pTileset.tileCount, pTileset.columns);
				if(tiles == null)
				{
					Debug.LogWarning("Image [" + image + "] is not found at Resources [" + path + "]");
					return null;
				}
				buffer.Tiles.AddRange(tiles);
				if(n == pTileset.tileCount)
				{
					break;
				}
			}
			return buffer;
		}
	}
}
