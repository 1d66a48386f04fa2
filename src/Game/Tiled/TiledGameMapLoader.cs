using System;
using System.Collections.Generic;
using System.IO;

using Tiled;

using UnityEngine;

namespace Game.Tiled
{
	/// <summary>
	/// Pairs a parsed map with the assets its gids resolve to.
	/// </summary>
	public struct TiledGameMapData
	{
		public TiledTileMap Tilemap { get; }
		public TiledAssetData Asset { get; }
		public TiledGameMapData(TiledTileMap pTilemap ,TiledAssetData pAsset)
		{
			Tilemap = pTilemap;
			Asset = pAsset;
		}
	}

	/// <summary>
	/// tilemap에 쓰일 에셋 데이터입니다.
	/// tile과 sprite를 각 인덱스별로 모두 저장하고 이들을 불러오기만 하는 역할을 합니다.
	/// </summary>
	/// <remarks>
	/// tilemap에 배치될 타일과 스프라이트들이 저장된 컨테이너입니다.
	/// 데이터 클래스이므로 따로 수정하는 로직은 제거합니다.
	/// </remarks>
	public class TiledAssetData
	{
		private Dictionary<int, UnityEngine.Tilemaps.Tile> m_tilesByIndex = new Dictionary<int, UnityEngine.Tilemaps.Tile>();
		private Dictionary<int, Sprite> m_spriteByIndex = new Dictionary<int, UnityEngine.Sprite>();

		/// <summary>
		/// 클래스를 초기화합니다.
		/// </summary>
		/// <param name="tilesByIndex">타일들</param>
		/// <param name="spriteByIndex">스프라이트들</param>
		public TiledAssetData(
			Dictionary<int, UnityEngine.Tilemaps.Tile> tilesByIndex,
			Dictionary<int, UnityEngine.Sprite> spriteByIndex)
		{
			m_tilesByIndex = tilesByIndex;
			m_spriteByIndex = spriteByIndex;
		}

		/// <summary>
		/// 주어진 인덱스에 해당하는 타일을 가져옵니다.
		/// </summary>
		/// <param name="pTileIndex">가져오고자 하는 타일의 인덱스</param>
		/// <returns>주어진 인덱스에 해당하는 타일, 없으면 null</returns>
		public UnityEngine.Tilemaps.Tile GetTile(int pTileIndex)
		{
			if(m_tilesByIndex.TryGetValue(pTileIndex , out UnityEngine.Tilemaps.Tile tile))
			{
				return tile;
			}
			Debug.LogWarning($"{pTileIndex} is not assigned");
			return null;
		}

		/// <summary>
		/// 주어진 인덱스에 해당하는 스프라이트를 가져옵니다.
		/// </summary>
		/// <param name="pSpriteIndex">가져오고자 하는 스프라이트의 인덱스</param>
		/// <returns>주어진 인덱스에 해당하는 스프라이트, 없으면 null</returns>
		public Sprite GetSprite(int pSpriteIndex)
		{
			if(m_spriteByIndex.TryGetValue(pSpriteIndex, out Sprite sprite))
			{
				return sprite;
			}
			// A missing sprite is logged as an error here, while a missing tile is only a warning,
			// because the stage builder reads sprite.pixelsPerUnit right after this call and fails
			// on null.
			Debug.LogError($"{pSpriteIndex} is not assigned");
			return null;
		}
	}

	/// <summary>
	/// 타일맵을 불러오는 로더입니다.
	/// 주어진 경로에서 모든 타일맵을 불러와 각 키 값과 데이터로 보유합니다.
	/// </summary>
	public class TiledGameMapLoader
	{
		private static readonly string MAPDATA_PATH = "Map/Data";
		private string m_workPath;

		//로드에 쓰일 임시 컨테이너 입니다.
		private Dictionary<string , LoadedImageTileset> m_loadedImageTilesets;
		private Dictionary<string , LoadedTileset> m_loadedTilesets;

		//로드한 자원, 셋업된 실제 데이터
		private Dictionary<string, TiledTileMap> m_tilemaps;
		private Dictionary<string, TiledAssetData> m_assets;

		/// <summary>
		/// 클래스를 초기화합니다.
		/// </summary>
		/// <param name="pWorkPath">타일맵을 불러오고자 하는 경로</param>
		public TiledGameMapLoader(string pWorkPath)
		{
			m_workPath = pWorkPath;
			Load();
		}

		/// <summary>
		/// 타일맵을 불러옵니다.
		/// </summary>
		public void Load()
		{
			m_loadedImageTilesets	= new Dictionary<string, LoadedImageTileset>();
			m_loadedTilesets		= new Dictionary<string, LoadedTileset>();
			m_tilemaps = new Dictionary<string, TiledTileMap>();
			m_assets		= new Dictionary<string, TiledAssetData>();
			LoadFolder(m_workPath);
		}
		/// <summary>
		/// 폴더 내 모든 파일을 순회하며 .tmx에 명시된 파일들을 로드합니다.
		/// </summary>
		private void LoadFolder(string pPath)
		{
			if (!Directory.Exists(pPath))
			{
				return;
			}

			var fileSystems = Directory.GetFileSystemEntries(pPath);
			foreach (var fileSystem in fileSystems)
			{
				// Extension match is case-sensitive, so ".TMX" files are skipped.
				if (Path.GetExtension(fileSystem).Equals(".tmx"))
				{
					LoadTilemapByFile(fileSystem, pPath);
				}
				else if (Directory.Exists(fileSystem))
				{
					LoadFolder(fileSystem);
				}
			}
		}

		/// <summary>
		/// 주어진 경로의 파일을 읽어와 타일맵 데이터를 생성합니다.
		/// </summary>
		private void LoadTilemapByFile(string pTilemapPath, string pCurrentPath)
		{
			Debug.Log("Loading Tilemap : " + pTilemapPath);
			var tiledTilemap = TiledParser.ParseTileMap(File.ReadAllText(pTilemapPath));
			var key = Path.GetFileNameWithoutExtension(pTilemapPath);
			// Keys are file names without extension, so two maps with the same name in different
			// subfolders make Add throw.
			m_tilemaps.Add(key, tiledTilemap);
			foreach (var tilesetRef in tiledTilemap.Tilesets)
			{
				// Tileset sources resolve relative to the map's own folder.
				var source = Path.Combine(Path.GetDirectoryName(pTilemapPath), tilesetRef.Source);
				TiledTileset tileset = TiledParser.ParseTileset(File.ReadAllText(source));

				if (tileset.IsImageTileset)
				{
					LoadedImageTileset loadedTileset = TiledLoader.LoadImageTileset(tileset, pCurrentPath, tiledTilemap.TileWidth);
					// Cached by the resolved path, so same-named tilesets of maps in other folders
					// stay apart, and a tileset shared by maps is reloaded and overwritten each time.
					m_loadedImageTilesets[source] = loadedTileset;
				}
				else
				{
					LoadedTileset loadedTileset = TiledLoader.LoadTilesetFromResourcesAndFilesystem(tileset, pCurrentPath);
					m_loadedTilesets[source] = loadedTileset;
				}
			}
			var sprites = new Dictionary<int, Sprite>();
			var tiles = new Dictionary<int, UnityEngine.Tilemaps.Tile>();

			foreach (var tilesetRef in tiledTilemap.Tilesets)
			{
				var index = 0;
				var source = Path.Combine(Path.GetDirectoryName(pTilemapPath), tilesetRef.Source);
				if (!m_loadedTilesets.ContainsKey(source))
				{
					foreach (Sprite sprite in m_loadedImageTilesets[source].Images)
					{
						// Local index plus FirstGid gives the global gid, e.g. FirstGid 33, third
						// image gives gid 35. Add throws on duplicate gids, whereas tiles below
						// overwrite.
						sprites.Add(index + tilesetRef.FirstGid, sprite);
						index++;
					}
					continue;
				}
				foreach (UnityEngine.Tilemaps.Tile tile in m_loadedTilesets[source].Tiles)
				{
					tiles[index + tilesetRef.FirstGid] = tile;
					index++;
				}
			}

			m_assets[key] = new TiledAssetData(tiles, sprites);
		}

		/// <summary>
		/// 주어진 ID에 대해 타일맵을 반환합니다.
		/// </summary>
		/// <param name="pID">가져오고자 하는 타일맵의 ID</param>
		/// <returns>주어진 ID에 해당하는 타일맵 데이터</returns>
		/// <exception cref="Exception">주어진 ID에 타일맵 또는 타일맵 로드에 쓰이는 에셋이 없을 경우 발생하는 예외</exception>
		public TiledGameMapData Get(string pID)
		{
			if(!m_tilemaps.TryGetValue(pID , out var tilemap))
			{
				throw new Exception(pID + " is not assigned for tilemap");
			}
			if (!m_assets.TryGetValue(pID, out var asset))
			{
				throw new Exception(pID + " is not assigned for tilemap asset");
			}
			return new TiledGameMapData(tilemap, asset);
		}
	}
}
