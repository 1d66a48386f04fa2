/*
 * Turns a Tiled map file into a scene hierarchy through three inspector buttons that must run in
 * order. Parse reads the map and each tileset file it references, Load turns those tilesets into
 * tiles and sprites keyed by global id, and Install builds a root object with one Tilemap per tile
 * layer and children for each object group. Load pairs m_tilemap.Tilesets with m_tileset by
 * position, so both must come from the same Parse. Reload runs all three steps in sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Tiled;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;

namespace Game.Tiled
{
	public class TiledRenderer : MonoBehaviour {
		[SerializeField]
		private List<TiledTileset> m_tileset = new List<TiledTileset>();
		[SerializeField]
		private string m_tilemapPath;
		[SerializeField, Header("Parsed")]
		private TiledTileMap m_tilemap;
		[SerializeField, Header("Loaded")]
		private List<LoadedTileset> m_loadedTileset = new List<LoadedTileset>();
		[SerializeField]
		private List<LoadedImageTileset> m_loadedImageTileset = new List<LoadedImageTileset>();

		/// <summary>
		/// Keyed by global tile id, which Load builds from the tileset's FirstGid plus the tile's
		/// position in that tileset; Install reads it for tile layers.
		/// </summary>
		private Dictionary<int, Tile> m_tilesByIndex = new Dictionary<int, Tile>();
		/// <summary>
		/// Keyed the same way for image tilesets, whose sprites Install places for object-group
		/// objects that carry a gid.
		/// </summary>
		private Dictionary<int, Sprite> m_spriteByIndex = new Dictionary<int, Sprite>();

		/// <summary>
		/// Root of the hierarchy built by the last Install, kept so the next Install can destroy it
		/// before building again.
		/// </summary>
		private GameObject m_lastMapInstance;

		[InspectorButton("Parse")]
		private void Parse()
		{
			var text = System.IO.File.ReadAllText(m_tilemapPath);
			m_tilemap = TiledParser.ParseTileMap(text);

			m_tileset.Clear();
			foreach(var tileset in m_tilemap.Tilesets)
			{
				// Tileset sources are paths relative to the map file's directory.
				var tilesetText = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(m_tilemapPath), tileset.Source));
				m_tileset.Add(TiledParser.ParseTileset(tilesetText));
			}
		}

		[InspectorButton("Load")]
		private void Load()
		{
			var dir = System.IO.Path.GetDirectoryName(m_tilemapPath);
			
			m_loadedTileset.Clear();
			m_loadedImageTileset.Clear();
			m_tilesByIndex.Clear();
			m_spriteByIndex.Clear();

			// Each tileset goes to one of two lists, so within each kind the lists keep map order.
			foreach(var tileset in m_tileset)
			{
				if(tileset.IsImageTileset)
				{
					var loaded = TiledLoader.LoadImageTileset(tileset, dir, m_tilemap.TileWidth);
					m_loadedImageTileset.Add(loaded);
				}
				else
				{
					var loaded = TiledLoader.LoadTileset(tileset, dir);
					m_loadedTileset.Add(loaded);
				}
			}

			// n and i index the regular and image lists and t indexes m_tileset; they advance in
			// the same order as the loop above, which keeps each map tileset paired with what was
			// loaded for it.
			int n = 0;
			int i = 0;
			int t = 0;

			foreach(var tileset in m_tilemap.Tilesets)
			{
				int loc = 0;

				if(m_tileset[t].IsImageTileset)
				{
					foreach(var it in m_loadedImageTileset[i].Images)
					{
						// Example: FirstGid 5 with three images gives keys 5, 6 and 7. Overlapping
						// ranges make Dictionary.Add throw.
						m_spriteByIndex.Add(loc + tileset.FirstGid, it);
						loc++;
					}
					i++;
				}
				else
				{
					foreach(var it in m_loadedTileset[n].Tiles)
					{
						m_tilesByIndex.Add(loc + tileset.FirstGid, it);
						loc++;
					}
					n++;
				}
				t++;
			}

		}

		[InspectorButton("Install")]
		private void Install()
		{
			if(m_lastMapInstance != null)
			{
				// Pressed from the inspector in edit mode too, where only DestroyImmediate is allowed.
				DestroyImmediate(m_lastMapInstance);
			}

			float tileWidth = m_tilemap.TileWidth;

			m_lastMapInstance = new GameObject("Game Map");
			m_lastMapInstance.AddComponent<SortingGroup>();

			foreach(var layer in m_tilemap.Layers)
			{
				GameObject layerObject = new GameObject(layer.id.ToString());
				layerObject.AddComponent<Grid>();
				layerObject.transform.SetParent(m_lastMapInstance.transform);
				var map = layerObject.AddComponent<UnityEngine.Tilemaps.Tilemap>();
				layerObject.AddComponent<TilemapRenderer>();
				int chunkIndex = 0;
				foreach(var chunk in layer.chunks)
				{
					// Chunk data is row-major: x counts up to chunk.Width and then wraps to the
					// next row.
					int x = 0;
					int y = 0;

					foreach(var gid in chunk.Data)
					{
						// A gid of 0 is Tiled's empty cell and sets nothing; any other gid that is
						// missing from m_tilesByIndex throws.
						if(gid != 0)
						{
							var tile = m_tilesByIndex[gid];
							// Tiled's y grows downward and Unity's grows upward, so rows are
							// negated. Example: in a chunk at (16, 32), the third cell of the
							// second row lands at (18, -33).
							map.SetTile(new Vector3Int(chunk.X + x, -chunk.Y - y), tile);
						}

						x++;

						if(x == chunk.Width)
						{
							x = 0;
							y++;
						}
					}

					chunkIndex++;
				}
				map.RefreshAllTiles();
			}

			foreach(var group in m_tilemap.ObjectGroups)
			{
				GameObject groupObject = new GameObject(group.id.ToString());
				groupObject.transform.SetParent(m_lastMapInstance.transform);

				if(group.name.Equals("Collision"))
				{
					foreach(var obj in group.objects)
					{
						GameObject colliderObject = new GameObject("collider");
						colliderObject.transform.SetParent(groupObject.transform);
						var boxCollider = colliderObject.AddComponent<BoxCollider2D>();
						// Pixel sizes are divided by the tile width to get units. Example: with
						// 32-pixel tiles, a 64 by 32 rectangle gives a 2 by 1 box.
						boxCollider.size = new Vector3(obj.width / tileWidth, obj.height / tileWidth);
						// Tiled places the rectangle by its top-left corner, so half the size
						// moves it to the centre. Example: at (32, 64) with a 2 by 1 box, the
						// position is (2, -1.5).
						colliderObject.transform.position = new Vector3(obj.x / tileWidth + boxCollider.size.x / 2f, -obj.y / tileWidth - boxCollider.size.y / 2f + 1f);
						if(obj.properties?.Any() ?? false)
						{
							// An object with other properties but none named HalfTile stays a plain wall.
							if(obj.properties.Where(pro => pro.name.Equals("HalfTile")).FirstOrDefault()?.value == "true")
							{
								// The effector lets the collider act as a one-way platform.
								boxCollider.usedByEffector = true;
								colliderObject.AddComponent<PlatformEffector2D>();
							}
						}
					}
				}
				else
				{
					foreach(var obj in group.objects)
					{
						if(obj.gid != 0)
						{
							GameObject objectObject = new GameObject(obj.name);
							objectObject.transform.SetParent(groupObject.transform);
							var spriteRenderer = objectObject.AddComponent<SpriteRenderer>();
							// Throws unless the gid belongs to an image tileset that Load indexed.
							var sprite = m_spriteByIndex[obj.gid];
							spriteRenderer.sprite = sprite;
							// Turns the sprite's world bounds back into pixels so the scale below
							// stretches it to the object's pixel size. Example: a 32 by 32 sprite
							// on a 64 by 32 object is scaled by (2, 1).
							var size = new Vector2(spriteRenderer.bounds.size.x * sprite.pixelsPerUnit, spriteRenderer.bounds.size.y * sprite.pixelsPerUnit);
							Debug.Log(size);
							spriteRenderer.transform.position = new Vector3((obj.x + obj.width / 2f) / tileWidth, (-obj.y + obj.height / 2f) / tileWidth + 1);
							spriteRenderer.transform.localScale = new Vector3(obj.width / size.x, obj.height / size.y);
						}
					}
				}
			}

			int layerIndex = 0;

			// Reorders the children by the map's layer order so they draw in the intended sequence
			// inside the SortingGroup. An id with no matching child, such as the command layer's, is skipped.
			foreach(int order in m_tilemap.LayerOrder)
			{
				m_lastMapInstance.transform.Find(order.ToString())?.SetSiblingIndex(layerIndex);
				layerIndex++;
			}
		}

		[InspectorButton("Reload")]
		private void Reload()
		{
			// Each step reads what the previous one fills, so this order is required.
			Parse();
			Load();
			Install();
		}
	}
}
