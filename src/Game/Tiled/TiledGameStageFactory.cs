/*
 * Builds a scene object for a map ID from the loader's parsed map and assets. Install creates a
 * child per tile layer and per object group, then orders the children, and RunCommands hands each
 * command to the executor. Tiled pixels become units by dividing by the map's tile width on both
 * axes, and y is negated because Tiled's y grows downward.
 */
using Tiled;

using UnityEngine;
using UnityEngine.Tilemaps;
using System.Linq;

namespace Game.Tiled
{
	public class TiledGameStageFactory : IGameStageFactory
	{
		private readonly TiledGameMapLoader m_loader;
		private readonly IGameMapCommandExecutor m_executor;

		private Material m_mapMaterial;
		public TiledGameStageFactory(TiledGameMapLoader pLoader , IGameMapCommandExecutor pExecutor , Material mapMaterial)
		{
			m_loader = pLoader;
			m_executor = pExecutor;
			m_mapMaterial = mapMaterial;
		}
		public GameStageObject CreateStage(string pID)
		{
			var map = m_loader.Get(pID);
			var instance = Install(map.Tilemap, map.Asset);
			// Commands run after Install so the executor is initialised with the finished map
			// object, children included.
			RunCommands(map.Tilemap, instance);
			return instance.AddComponent<GameStageObject>();
		}
		private void RunCommands(TiledTileMap pTilemap, GameObject pMapInstance)
		{
			m_executor.Init(pMapInstance);
			float tileWidth = pTilemap.TileWidth;
			foreach (var command in pTilemap.Commands)
			{
				// Puts the command at the centre of its tile cell: with tile width 16 and a
				// command at (32, 48), x = (32+8)/16 = 2.5 and y = (-48-8)/16+1 = -2.5, the middle
				// of cell (2, -3), where the tile code below puts row 3.
				var commandPosition = new Vector3( 
					(command.x + tileWidth / 2) / tileWidth,
					(-command.y - tileWidth / 2) / tileWidth + 1
				);
				m_executor.Execute(new CommandData(command.command, pMapInstance, commandPosition));
			}
		}
		private GameObject Install(TiledTileMap pTilemap, TiledAssetData pData)
		{
			float tileWidth = pTilemap.TileWidth;
			var gameMapObject = new UnityEngine.GameObject("Game Map");
			foreach (var layer in pTilemap.Layers)
			{
				// Named by layer id so the sibling ordering below can find it with Find; object
				// group containers are named the same way.
				var gameMapObjectLayer = new GameObject(layer.id.ToString());
				gameMapObjectLayer.AddComponent<Grid>();
				gameMapObjectLayer.transform.SetParent(gameMapObject.transform);
				var tilemap = gameMapObjectLayer.AddComponent<UnityEngine.Tilemaps.Tilemap>();

				var renderer = gameMapObjectLayer.AddComponent<UnityEngine.Tilemaps.TilemapRenderer>();
				renderer.sortingOrder = layer.order;
				renderer.material = m_mapMaterial;
				if (!string.IsNullOrEmpty(layer.RenderLayer))
				{
					renderer.gameObject.layer = LayerMask.NameToLayer(layer.RenderLayer);
				}

				foreach (var chunk in layer.chunks)
				{
					// Chunk data is row-major: x runs to chunk.Width, then wraps and y advances,
					// so with width 16 the 17th entry lands at (chunk.X, -chunk.Y - 1).
					var x = 0;
					var y = 0;

					foreach (int gid in chunk.Data)
					{
						// A gid of 0 is an empty cell and is never looked up; a gid with no loaded
						// tile sets a null tile after GetTile logs a warning.
						if (gid != 0)
						{
							UnityEngine.Tilemaps.Tile tile = pData.GetTile(gid);
							tilemap.SetTile(new Vector3Int(chunk.X + x, -chunk.Y - y), tile);
						}

						x++;
						if (x == chunk.Width)
						{
							x = 0;
							++y;
						}
					}
				}
				tilemap.RefreshAllTiles();
			}

			foreach (var objectGroup in pTilemap.ObjectGroups)
			{
				var container = new GameObject(objectGroup.id.ToString());
				container.transform.SetParent(gameMapObject.transform);
				if (objectGroup.name.Equals("Collision"))
				{
					foreach (var objectElement in objectGroup.objects)
					{

						var collisionGameObject = new GameObject("collider");
						collisionGameObject.tag = "Wall";
						collisionGameObject.transform.SetParent(container.transform);
						var collider = collisionGameObject.AddComponent<BoxCollider2D>();
						// Size is in tiles and the centre is offset from Tiled's top-left corner:
						// with tile width 16, a 32×16 box at (0, 48) gets size (2, 1) and centre
						// (1, -2.5), covering the same row as tile row 3.
						collider.size = new Vector3(objectElement.width / tileWidth, objectElement.height / tileWidth);
						collisionGameObject.transform.position = new Vector3((objectElement.x / tileWidth) + (collider.size.x / 2), (-objectElement.y / tileWidth) + (1 - collider.size.y / 2));
						if (objectElement.properties?.Any() == true)
						{
							if (objectElement.properties.Where((pro) => pro.name.Equals("HalfTile")).FirstOrDefault()?.value == "true")
							{
								collider.usedByEffector = true;
								collisionGameObject.AddComponent<PlatformEffector2D>();
							}
						}
					}
				}
				else
				{
					foreach (var objectElement in objectGroup.objects)
					{
						if (objectElement.gid != 0)
						{
							var objectGameObject = new GameObject(objectElement.name);
							objectGameObject.transform.SetParent(container.transform);
							var sr = objectGameObject.AddComponent<SpriteRenderer>();
							var sprite = pData.GetSprite(objectElement.gid);
							sr.sprite = sprite;

							// Bounds times pixelsPerUnit gives the new sprite's size in pixels at
							// scale 1, so the scale below stretches it to the object's Tiled size;
							// a 32-pixel-wide sprite in a 64-wide object gets x scale 2.
							var spriteSize = new Vector2(sr.bounds.size.x * sprite.pixelsPerUnit, sr.bounds.size.y * sprite.pixelsPerUnit);

							// Adds half the height instead of subtracting it because Tiled anchors
							// a tile object's y at its bottom edge; with tile width 16, a 16×16
							// object at (16, 64) centres at (1.5, -2.5).
							sr.transform.position = new Vector3(
									(objectElement.x + objectElement.width / 2) / tileWidth,
									(-objectElement.y + objectElement.height / 2) / tileWidth + 1
							);
							sr.transform.localScale = new Vector3(
								objectElement.width / spriteSize.x,
								objectElement.height / spriteSize.y
							);
						}
					}
				}
			}

			// Children take successive sibling indices in LayerOrder order; ids with no matching
			// child use no index, and a repeated id moves its child again.
			int siblingIndex = 0;
			foreach (var id in pTilemap.LayerOrder)
			{
				var tr = gameMapObject.transform.Find(id.ToString());
				if (tr == null)
				{
					continue;
				}
				tr.SetSiblingIndex(siblingIndex);
				siblingIndex++;
			}
			return gameMapObject;
		}

	}
}
