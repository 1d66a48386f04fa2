/*
 * Two serializable holders pair a parsed tileset with the Unity assets loaded for it: per-tile
 * sprites for image tilesets, tiles otherwise.
 */
using System;
using System.Collections.Generic;

using Tiled;

using UnityEngine;
using UnityEngine.Tilemaps;

namespace Game.Tiled
{
	[Serializable]
	public class LoadedImageTileset
	{
		public string Name;
		public TiledTileset Tileset;

		public List<Sprite> Images;
	}
	[Serializable]
	public class LoadedTileset
	{
		public string Name;
		public TiledTileset Tileset;

		public List<UnityEngine.Tilemaps.Tile> Tiles;

	}
}
