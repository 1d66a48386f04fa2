/*
 * Tests the Tiled map pipeline from XML to scene objects. TiledParser turns .tmx and .tsx text
 * into map and tileset models, and TiledGameMapLoader loads a folder of maps with their tile and
 * sprite assets. TiledGameStageFactory builds a stage GameObject from a loaded map, and
 * TiledRenderer runs the same steps from its inspector buttons. Most tests read the Town map in
 * the streaming assets Map/Data folder, while edge cases use inline XML or temp folders. The
 * renderer test reaches private fields and button methods by reflection, so it depends on those
 * member names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Tiled;
using Tiled;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;
using Xunit;

public class TiledTests
{
    static string MapFolder => Path.Combine(Application.streamingAssetsPath, "Map/Data");
    static string Read(string pFile) => File.ReadAllText(Path.Combine(MapFolder, pFile));

    [Fact]
    public void ParseTileMap_ReadsTheTownMap()
    {
        var map = TiledParser.ParseTileMap(Read("Town.tmx"));
        // Town is 24 by 16 tiles of 16 px. Its tilesets start at gids 1 and 9, so gids 1 to 8
        // belong to the eight-tile sheet and 9 onward to the object images.
        Assert.Equal((24, 16, 16, 16), (map.Width, map.Height, map.TileWidth, map.TileHeight));
        Assert.Equal(new[] { (1, "Town_Tiles.tsx"), (9, "Town_Objects.tsx") }, map.Tilesets.Select(t => (t.FirstGid, t.Source)));

        // Layer tuples are id, name, order and render layer, and Ground has no render layer.
        Assert.Equal(new[] { (1, "Ground", 0, null), (2, "Walls", 1, "Wall") }, map.Layers.Select(l => (l.id, l.name, l.order, l.RenderLayer)));
        // A finite layer is one chunk of 24 × 16 = 384 cells in row order. walls[24] is therefore
        // the first cell of the second row, and walls[383] the last cell of the map.
        var ground = Assert.Single(map.Layers[0].chunks);
        Assert.Equal((0, 0, 24, 16, 384), (ground.X, ground.Y, ground.Width, ground.Height, ground.Data.Length));
        Assert.Equal(new[] { 2, 1, 1 }, ground.Data.Take(3));
        var walls = map.Layers[1].chunks[0].Data;
        Assert.Equal((6, 5, 0, 6), (walls[0], walls[24], walls[25], walls[383]));

        // The wall at index 4 has no properties, while object 5 has a single HalfTile=true
        // property.
        Assert.Equal(new[] { (3, "Collision", 6), (4, "Props", 2) }, map.ObjectGroups.Select(g => (g.id, g.name, g.objects.Count)));
        var wall = map.ObjectGroups[0].objects[4];
        Assert.Equal((5, "Wall", 0, 224f, 112f, 64f, 16f), (wall.id, wall.name, wall.gid, wall.x, wall.y, wall.width, wall.height));
        Assert.Null(wall.properties);
        var ledge = Assert.Single(map.ObjectGroups[0].objects[5].properties);
        Assert.Equal(("HalfTile", "true"), (ledge.name, ledge.value));
        var tree = map.ObjectGroups[1].objects[0];
        Assert.Equal(("Tree", 9, 208f, 160f, 16f, 32f), (tree.name, tree.gid, tree.x, tree.y, tree.width, tree.height));

        // Of the map's commands, the first is TeamBase at pixel (80, 64), and objects named Note
        // never become commands.
        Assert.Equal(20, map.Commands.Count);
        Assert.Equal(("TeamBase", "TeamBase()", 80f, 64f), (map.Commands[0].name, map.Commands[0].command, map.Commands[0].x, map.Commands[0].y));
        Assert.Equal("DayBlock(2)", map.Commands[19].command);
        Assert.DoesNotContain(map.Commands, c => c.name == "Note");
        // Ends with every layer and group id in document order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, map.LayerOrder.TakeLast(5));
    }

    [Fact]
    public void ParseTileMap_ReadsTheChunksOfAnInfiniteMap()
    {
        // An infinite map stores chunks at their own, possibly negative, offsets. The layer's
        // class of 3 becomes its order.
        const string xml = @"<map width='4' height='4' tilewidth='16' tileheight='16' infinite='1' nextlayerid='2' nextobjectid='1'>
 <layer id='1' name='Ground' class='3' width='4' height='4'>
  <data encoding='csv'>
   <chunk x='-16' y='0' width='2' height='2'>
1,2,
3,4
</chunk>
   <chunk x='0' y='16' width='2' height='1'>
5,oops
</chunk>
  </data>
 </layer>
</map>";
        TiledTileMap map = null;
        // The 'oops' cell is logged and stored as 0. With no object groups, the map has neither
        // commands nor groups.
        var output = GameRun.Capture(() => map = TiledParser.ParseTileMap(xml));
        var layer = Assert.Single(map.Layers);
        Assert.Equal(3, layer.order);
        Assert.Equal(new[] { (-16, 0, 2, 2), (0, 16, 2, 1) }, layer.chunks.Select(c => (c.X, c.Y, c.Width, c.Height)));
        Assert.Equal(new[] { 1, 2, 3, 4 }, layer.chunks[0].Data);
        // A cell that is not a number is logged and read as empty.
        Assert.Equal(new[] { 5, 0 }, layer.chunks[1].Data);
        Assert.Contains("[error] oops", output);
        Assert.Empty(map.Commands);
        Assert.Empty(map.ObjectGroups);
    }

    [Fact]
    public void ParseTileMap_ClearsTheFlipFlagsOfGids_AndReadsFractionsInAnyCulture()
    {
        // 2147483650 is gid 2 flipped horizontally, 3221225476 gid 4 flipped both ways.
        const string xml = @"<map width='2' height='1' tilewidth='16' tileheight='16' nextlayerid='3' nextobjectid='2'>
 <layer id='1' name='Fixed' class='0' width='2' height='1'><data encoding='csv'>2147483650,1</data></layer>
 <layer id='2' name='Chunked' class='1' width='2' height='1'><data encoding='csv'><chunk x='0' y='0' width='2' height='1'>3221225476,0</chunk></data></layer>
 <objectgroup id='3' name='Props'><object id='1' name='Crate' gid='2147483658' x='12.5' y='40.25' width='16' height='16'/></objectgroup>
</map>";
        // Under German culture a comma is the decimal separator, so this checks that 12.5 and
        // 40.25 are parsed independently of culture. The finally block restores the culture even
        // if an assertion fails.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var map = TiledParser.ParseTileMap(xml);
            Assert.Equal(new[] { 2, 1 }, map.Layers[0].chunks[0].Data);
            Assert.Equal(new[] { 4, 0 }, map.Layers[1].chunks[0].Data);
            var crate = map.ObjectGroups[0].objects[0];
            // The object gid 2147483658 is 2^31 plus 10, so clearing the flag bit leaves 10.
            Assert.Equal((10, 12.5f, 40.25f), (crate.gid, crate.x, crate.y));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ParseTileset_ReadsTheSheet_AndTheImageCollection()
    {
        var sheet = TiledParser.ParseTileset(Read("Town_Tiles.tsx"));
        // Town_Tiles has 8 tiles in 4 columns cut from one image. Town_Objects is a collection of
        // two tiles with one image each, listed in tile order.
        Assert.Equal(("Town_Tiles", 16, 16, 8, 4, false), (sheet.name, sheet.tileWidth, sheet.tileHeight, sheet.tileCount, sheet.columns, sheet.IsImageTileset));
        Assert.Equal(new[] { "Town_Tiles.png" }, sheet.Images);

        var images = TiledParser.ParseTileset(Read("Town_Objects.tsx"));
        Assert.Equal(("Town_Objects", 16, 32, 2, true), (images.name, images.tileWidth, images.tileHeight, images.tileCount, images.IsImageTileset));
        Assert.Equal(new[] { "Tree.png", "Crate.png" }, images.Images);
    }

    [Fact]
    public void MapLoader_LoadsTheFolder_TilesFromTheSheet_SpritesFromTheImages_AndAnUnknownIdThrows()
    {
        // Maps are found by file name without extension, so Town.tmx is Get("Town").
        var loader = new TiledGameMapLoader(MapFolder);
        var town = loader.Get("Town");
        Assert.Equal(20, town.Tilemap.Commands.Count);

        // Gids 1 to 8 become tiles that share the 64 × 32 sheet texture at 16 pixels per unit.
        var tiles = Enumerable.Range(1, 8).Select(town.Asset.GetTile).ToList();
        Assert.All(tiles, t => Assert.Equal((64, 32, 16f), (t.sprite.texture.width, t.sprite.texture.height, t.sprite.pixelsPerUnit)));
        // Sliced left to right, top row first, from the 64 x 32 sheet.
        Assert.Equal(new[] { (0f, 16f), (16f, 16f), (48f, 16f), (0f, 0f), (48f, 0f) },
            new[] { 0, 1, 3, 4, 7 }.Select(i => (tiles[i].sprite.rect.x, tiles[i].sprite.rect.y)));
        // Every slice is one 16 × 16 tile. With 4 columns, index 4 starts the lower row at (0, 0)
        // and index 7 ends it at (48, 0).
        Assert.All(tiles, t => Assert.Equal((16f, 16f), (t.sprite.rect.width, t.sprite.rect.height)));

        // Gids 9 and 10 are sprites sized to their own images, 16 × 32 and 16 × 16, and gid 9 has
        // no tile.
        var tree = town.Asset.GetSprite(9);
        var crate = town.Asset.GetSprite(10);
        Assert.Equal((16f, 32f, 16f), (tree.rect.width, tree.rect.height, tree.pixelsPerUnit));
        Assert.Equal((16f, 16f, 16f), (crate.rect.width, crate.rect.height, crate.pixelsPerUnit));
        Assert.Null(town.Asset.GetTile(9));

        // An unknown map name throws a plain Exception naming the map.
        var error = Assert.Throws<System.Exception>(() => loader.Get("Nowhere"));
        Assert.Equal("Nowhere is not assigned for tilemap", error.Message);
    }

    [Fact]
    public void MapLoader_KeepsSameNamedTilesetsOfMapsInOtherFolders_Apart()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(root, "a"));
        Directory.CreateDirectory(Path.Combine(root, "b"));
        // The map in the folder listed first uses its Shared.tsx as a sheet, the other as images.
        var folders = Directory.GetFileSystemEntries(root);
        void Write(string pFolder, string pFile, string pText) => File.WriteAllText(Path.Combine(pFolder, pFile), pText);
        // Both maps share the same XML and reference only Shared.tsx, so the result depends only
        // on which Shared.tsx each map reads.
        const string map = "<map width='1' height='1' tilewidth='16' tileheight='16' nextlayerid='1' nextobjectid='1'><tileset firstgid='1' source='Shared.tsx'/></map>";
        Write(folders[0], "Sheet.tmx", map);
        Write(folders[0], "Shared.tsx", "<tileset name='Shared' tilewidth='16' tileheight='16' tilecount='8' columns='4'><image source='Town_Tiles.png'/></tileset>");
        File.Copy(Path.Combine(MapFolder, "Town_Tiles.png"), Path.Combine(folders[0], "Town_Tiles.png"));
        Write(folders[1], "Images.tmx", map);
        Write(folders[1], "Shared.tsx", "<tileset name='Shared' tilewidth='16' tileheight='32' tilecount='1' columns='0'><tile id='0'><image source='Tree.png'/></tile></tileset>");
        File.Copy(Path.Combine(MapFolder, "Tree.png"), Path.Combine(folders[1], "Tree.png"));

        var loader = new TiledGameMapLoader(root);
        // Sheet gets a tile at gid 1 and Images gets a 32-high sprite, which could not both hold
        // if one Shared.tsx served both maps.
        Assert.NotNull(loader.Get("Sheet").Asset.GetTile(1));
        Assert.Equal(32f, loader.Get("Images").Asset.GetSprite(1).rect.height);
        Directory.Delete(root, true);
    }

    [Fact]
    public void StageFactory_BuildsTown_WithLayers_Colliders_Props_Commands_AndShadowCasters()
    {
        var loader = new TiledGameMapLoader(MapFolder);
        var asset = loader.Get("Town").Asset;
        // Commands go to a mock executor whose logged lines are counted below.
        var factory = new TiledGameStageFactory(loader, new MockGameMapCommandExecutor(), null);
        GameStageObject stage = null;
        var output = GameRun.Capture(() => stage = factory.CreateStage("Town"));
        var root = stage.transform;
        try
        {
            // The first four children are named after the layer and group ids. The rest are the
            // map commands, named by their command text.
            var children = Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).ToList();
            Assert.Equal(new[] { "1", "2", "3", "4" }, children.Take(4));

            var ground = root.Find("1");
            var walls = root.Find("2");
            // The layer order becomes the sorting order, and the Wall render layer puts that layer
            // on the Wall physics layer.
            Assert.Equal((0, 0), (ground.GetComponent<TilemapRenderer>().sortingOrder, ground.gameObject.layer));
            Assert.Equal((1, LayerMask.NameToLayer("Wall")), (walls.GetComponent<TilemapRenderer>().sortingOrder, walls.gameObject.layer));
            Assert.NotNull(ground.GetComponent<Grid>());
            var groundMap = ground.GetComponent<Tilemap>();
            var wallMap = walls.GetComponent<Tilemap>();
            // Cell i of a 24-wide layer lands at (i % 24, -(i / 24)). Cell 28 is (4, -1), cell 24
            // is (0, -1) and cell 383 is (23, -15).
            Assert.Same(asset.GetTile(2), groundMap.GetTile(new Vector3Int(0, 0)));
            Assert.Same(asset.GetTile(1), groundMap.GetTile(new Vector3Int(1, 0)));
            Assert.Same(asset.GetTile(2), groundMap.GetTile(new Vector3Int(4, -1)));
            Assert.Same(asset.GetTile(6), wallMap.GetTile(new Vector3Int(23, -15)));
            Assert.Same(asset.GetTile(5), wallMap.GetTile(new Vector3Int(0, -1)));
            // Walls cell 25 holds 0, so no tile is placed at (1, -1).
            Assert.Null(wallMap.GetTile(new Vector3Int(1, -1)));

            var colliders = root.Find("3").Cast<Transform>().ToList();
            Assert.Equal(6, colliders.Count);
            Assert.All(colliders, c => Assert.Equal(("collider", "Wall"), (c.name, c.tag)));
            var wall = colliders[4].GetComponent<BoxCollider2D>();
            // Pixels divide by 16, with y flipped so that row 0 spans world y 0 to 1. The wall at
            // (224, 112) sized 64 × 16 becomes a 4 × 1 collider centred at (14 + 2, 1 - 7 - 0.5) =
            // (16, -6.5).
            Assert.Equal((new Vector2(4, 1), new Vector3(16, -6.5f, 0)), (wall.size, wall.transform.position));
            var side = colliders[2].GetComponent<BoxCollider2D>();
            Assert.Equal((new Vector2(1, 14), new Vector3(0.5f, -7, 0)), (side.size, side.transform.position));
            // Only the HalfTile object gets a PlatformEffector2D with its collider used by the
            // effector. This makes the one-way ledge that PlayTests walks through from below.
            var ledge = colliders[5].GetComponent<BoxCollider2D>();
            Assert.True(ledge.usedByEffector);
            Assert.NotNull(ledge.GetComponent<PlatformEffector2D>());
            Assert.All(colliders.Take(5), c => Assert.Null(c.GetComponent<PlatformEffector2D>()));
            Assert.False(wall.usedByEffector);

            // Props become SpriteRenderers named after their objects and use the image sprites
            // looked up by gid.
            var props = root.Find("4").Cast<Transform>().Select(t => t.GetComponent<SpriteRenderer>()).ToList();
            Assert.Equal(new[] { "Tree", "Crate" }, props.Select(p => p.name));
            Assert.Same(asset.GetSprite(9), props[0].sprite);
            // The tree's y of 160 is its bottom edge, 1 - 10 = -9 in world units. Its 2-unit
            // height centres it at -8, and x 208/16 + 0.5 gives 13.5.
            Assert.Equal((new Vector3(13.5f, -8, 0), new Vector3(1, 2, 0)), (props[0].transform.position, props[0].bounds.size));
            Assert.Equal((new Vector3(6.5f, -11.5f, 0), new Vector3(1, 1, 0)), (props[1].transform.position, props[1].bounds.size));

            var commands = children.Skip(4).ToList();
            Assert.Equal(20, commands.Count);
            // One mock execution line per command shows that each of the 20 commands ran once.
            Assert.Equal(20, output.Split('\n').Count(l => l.Contains("Mock Execute : ")));
            // TeamBase at pixel (80, 64) falls in cell (5, -4), whose centre is (5.5, -3.5), the
            // position the player program prints for TeamBase(Clone).
            Assert.Equal(new Vector3(5.5f, -3.5f, 0), root.Find("TeamBase()").position);
            Assert.Equal(new Vector3(10.5f, -7.5f, 0), root.Find("DayBlock(2)").position);

            // Shadow shapes are read after one frame. Each collider's shape is a four-point
            // rectangle of its size around its centre, so the 4 × 1 wall gives ±2 by ±0.5.
            PlayerHost.RunFrames(1);
            foreach (var collider in colliders)
            {
                var caster = collider.GetComponent<ShadowCaster2D>();
                Assert.True(caster.castsShadows);
                Assert.Equal(4, caster.shapePath.Length);
            }
            Assert.Equal(new[] { new Vector3(-2, 0.5f), new Vector3(-2, -0.5f), new Vector3(2, -0.5f), new Vector3(2, 0.5f) },
                wall.GetComponent<ShadowCaster2D>().shapePath);
            // Props get no shadow caster.
            Assert.Null(props[0].GetComponent<ShadowCaster2D>());
        }
        finally
        {
            Object.Destroy(stage.gameObject);
        }
    }

    /// <summary>
    /// Finds the one non-public instance method whose InspectorButton attribute has the given name
    /// and calls it with no arguments. Single throws when zero or several methods match.
    /// </summary>
    static void Press(TiledRenderer pRenderer, string pButton) =>
        typeof(TiledRenderer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttribute<InspectorButtonAttribute>()?.Name == pButton)
            .Invoke(pRenderer, null);

    /// <summary>
    /// Reads a private field by name. A renamed field makes GetField return null, so this call
    /// throws.
    /// </summary>
    static T Field<T>(TiledRenderer pRenderer, string pName) =>
        (T)typeof(TiledRenderer).GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pRenderer);

    [Fact]
    public void TiledRenderer_ParseLoadAndInstall_FromTheInspectorButtons()
    {
        var renderer = new GameObject("TiledRenderer").AddComponent<TiledRenderer>();
        try
        {
            // The map path is set by reflection, then Parse, Load and Install are pressed in that
            // order, and the test checks the fields each one fills.
            typeof(TiledRenderer).GetField("m_tilemapPath", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(renderer, Path.Combine(MapFolder, "Town.tmx"));
            Press(renderer, "Parse");
            Assert.Equal(20, Field<TiledTileMap>(renderer, "m_tilemap").Commands.Count);
            Assert.Equal(new[] { "Town_Tiles", "Town_Objects" }, Field<List<TiledTileset>>(renderer, "m_tileset").Select(t => t.name));

            Press(renderer, "Load");
            var tiles = Field<Dictionary<int, Tile>>(renderer, "m_tilesByIndex");
            var sprites = Field<Dictionary<int, Sprite>>(renderer, "m_spriteByIndex");
            Assert.Equal(Enumerable.Range(1, 8), tiles.Keys.OrderBy(k => k));
            // Load keys tiles by gids 1 to 8 and sprites by gids 9 and 10, whose heights of 32 and
            // 16 come from their images.
            Assert.Equal(new[] { (9, 32f), (10, 16f) }, sprites.OrderBy(p => p.Key).Select(p => (p.Key, p.Value.rect.height)));

            Press(renderer, "Install");
            var map = Field<GameObject>(renderer, "m_lastMapInstance").transform;
            // Install builds the map under a SortingGroup with the same four layer and group
            // children as the stage factory.
            Assert.NotNull(map.GetComponent<UnityEngine.Rendering.SortingGroup>());
            Assert.Equal(new[] { "1", "2", "3", "4" }, map.Cast<Transform>().Select(t => t.name));
            Assert.Equal(6, map.Find("3").childCount);
            Assert.Equal(new[] { "Tree", "Crate" }, map.Find("4").Cast<Transform>().Select(t => t.name));

            // A collision object with other properties but no HalfTile is a plain wall.
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Walls.tmx");
            // The single 32 × 16 px object becomes a 2 × 1 collider under group 1 with no
            // effector.
            File.WriteAllText(file, @"<map width='2' height='1' tilewidth='16' tileheight='16' nextlayerid='2' nextobjectid='2'>
 <objectgroup id='1' name='Collision'><object id='1' x='0' y='0' width='32' height='16'><properties><property name='Note' value='gate'/></properties></object></objectgroup>
</map>");
            typeof(TiledRenderer).GetField("m_tilemapPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(renderer, file);
            // After Reload, m_lastMapInstance holds the map built from the new path.
            Press(renderer, "Reload");
            var wall = Field<GameObject>(renderer, "m_lastMapInstance").transform.Find("1/collider");
            Assert.Equal(new Vector2(2, 1), wall.GetComponent<BoxCollider2D>().size);
            Assert.Null(wall.GetComponent<PlatformEffector2D>());
        }
        finally
        {
            // Destroys the renderer's object even when an assertion fails.
            Object.Destroy(renderer.gameObject);
        }
    }
}
