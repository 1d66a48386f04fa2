/*
 * Builds point-filtered textures, sprites and tile lists from image files on disk or from
 * Resources assets. LoadSprite and LoadTiles both go through LoadTexture, which returns null for a
 * missing file. Tiles are cut row by row, starting from the top of the image.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class SpriteLoader
{
    public static Sprite LoadSprite(string pFilePath, float pPixelsPerUnit = 100)
    {
        if (!File.Exists(pFilePath))
        {
            return null;
        }

        Texture2D spriteTexture = LoadTexture(pFilePath);

        return Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height), new Vector2(0.5f, 0.5f), pPixelsPerUnit);
    }

    public static Texture2D LoadTexture(string pFilePath)
    {
        if (!File.Exists(pFilePath))
        {
            return null;
        }

        byte[] fileData = File.ReadAllBytes(pFilePath);

        // LoadImage replaces the 2x2 size with the dimensions of the decoded image.
        Texture2D spriteTexture = new Texture2D(2, 2);
        spriteTexture.filterMode = FilterMode.Point; //유니티 기본은 Bilinear로 흐릿해보임
        spriteTexture.LoadImage(fileData);

        return spriteTexture;
    }

    public static List<Tile> LoadTiles(string pFilePath, int pTileWidth, int pTileHeight, int pPixelsPerUnit, int pTileCount, int pTileColumns)
    {
        List<Tile> tiles = new List<Tile>();

        Texture2D spriteTexture = LoadTexture(pFilePath);        
        if (spriteTexture == null)
        {
            return null;
        }

        // Row count uses integer division, so a remainder is dropped: 10 tiles in 4 columns gives
        // 2 rows and 8 tiles.
        for (int y = 0; y < pTileCount / pTileColumns; y++)
        {
            for (int x = 0; x < pTileColumns; x++)
            {
                // Texture y starts at the bottom, so rows are counted down from the top: with a
                // 64-pixel-high image and 16-pixel tiles, row 0 starts at y 48 and row 1 at y 32.
                Sprite sliceSprite = Sprite.Create(spriteTexture, new Rect(x * pTileWidth, spriteTexture.height - pTileHeight - (y * pTileHeight), pTileWidth, pTileHeight), new Vector2(0.5f, 0.5f), pPixelsPerUnit);
                            
                Tile tile = ScriptableObject.CreateInstance<Tile>();
                tile.sprite = sliceSprite;

                tiles.Add(tile);
            }
        }

        return tiles;
    }

    public static Texture2D LoadTextureFromResources(string pFilePath)
    {
        return Resources.Load<Texture2D>(pFilePath);
    }

    /// <summary>
    /// Same slicing as LoadTiles, but the path is a Resources asset path rather than a file path.
    /// </summary>
    public static List<Tile> LoadTilesFromResources(string pFilePath, int pTileWidth, int pTileHeight, int pPixelsPerUnit, int pTileCount, int pTileColumns)
    {
        List<Tile> tiles = new List<Tile>();

        Texture2D spriteTexture = LoadTextureFromResources(pFilePath);
        if (spriteTexture == null)
        {
            return null;
        }

        for (int y = 0; y < pTileCount / pTileColumns; y++)
        {
            for (int x = 0; x < pTileColumns; x++)
            {
                Sprite sliceSprite = Sprite.Create(spriteTexture, new Rect(x * pTileWidth, spriteTexture.height - pTileHeight - (y * pTileHeight), pTileWidth, pTileHeight), new Vector2(0.5f, 0.5f), pPixelsPerUnit);
                            
                Tile tile = ScriptableObject.CreateInstance<Tile>();
                tile.sprite = sliceSprite;

                tiles.Add(tile);
            }
        }

        return tiles;
    }
}
