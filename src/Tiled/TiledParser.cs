/*
 * Turns Tiled XML into the serializable data classes below. ParseTileMap reads the map's size and
 * id counters, its tileset references, each tile layer's gids (from chunks in infinite maps, or
 * one map-sized chunk otherwise) and its object groups, where any group named CommandLayer becomes
 * commands instead of objects. ParseTileset reads a tileset and records its image paths. Gids pass
 * through TileID to drop Tiled's flip flags. A missing required attribute throws, since
 * XElement.Attribute returns null and .Value is then read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using UnityEngine;

namespace Tiled
{
	#region Data
	/// <summary>
	/// One object from a CommandLayer group, keeping its Tiled pixel position and the value of its
	/// Command property.
	/// </summary>
	[Serializable]
	public class TiledCommand
	{
		public float x;
		public float y;

		public string command;

		public string name;
	}

	[Serializable]
	public class TiledObjectGroup
	{
		public int id;
		public string name;
		public List<TiledObject> objects;
	}
	[Serializable]
	public class TiledProperty
	{
		public string name;
		public string value;
	}

	[Serializable]
	public class TiledObject
	{
		public int id;
		public int gid;
		public string name;

		public float x;
		public float y;
		public float width;
		public float height;

		/// <summary>
		/// Stays null when the object has no property elements, so readers test it with ?.
		/// </summary>
		public List<TiledProperty> properties;
	}

	[Serializable]
	public class TiledTilesetRef
	{
		/// <summary>
		/// Tile n of the referenced tileset has gid FirstGid + n; Source is resolved against the
		/// map file's folder.
		/// </summary>
		public int FirstGid;
		public string Source;
	}

	[Serializable]
	public class TiledMapChunk
	{
		/// <summary>
		/// Gids in row-major order, Width per row, 0 for empty; X and Y are the chunk's origin in
		/// tiles.
		/// </summary>
		public int[] Data;
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}

	[Serializable]
	public class TiledMapLayer
	{
		public int id;
		public string name;
		public int width;
		public int height;
		/// <summary>
		/// Taken from the layer's class attribute, which must hold an integer, and used as the
		/// renderer's sorting order.
		/// </summary>
		public int order;

		/// <summary>
		/// Value of a RenderLayer property, or null when the layer has none.
		/// </summary>
		public string RenderLayer; 
		public List<TiledMapChunk> chunks;
	}

	[Serializable]
	public class TiledTileMap
	{
		public int Width;
		public int Height;
		public int TileWidth;
		public int TileHeight;
		public int NextLayerId;
		public int NextObjectId;
		/// <summary>
		/// Holds each tile layer id as it is parsed, then every layer and object group id again in
		/// file order.
		/// </summary>
		public List<int> LayerOrder;
		public List<TiledMapLayer> Layers;
		public List<TiledTilesetRef> Tilesets;
		public List<TiledObjectGroup> ObjectGroups;
		public List<TiledCommand> Commands;
	}

	[Serializable]
	public class TiledTileset
	{
		public string name;
		public int tileWidth;
		public int tileHeight;
		public int tileCount;
		public int columns;

		public List<string> Images;

		/// <summary>
		/// True when the tileset has no top-level image, so each tile carries its own image; Images
		/// then lists those paths in tile order.
		/// </summary>
		public bool IsImageTileset;
	}
	#endregion

	public class TiledParser
	{
		/// <summary>
		/// A gid is unsigned, and its top four bits are Tiled's flip and rotation flags; the tile's
		/// id is what is left once they are cleared.
		/// </summary>
		private static int TileID(uint pGid)
		{
			// Example: 0x80000005, tile 5 flipped horizontally, becomes 5; clearing the top bits
			// also keeps the cast to int from going negative.
			return (int)(pGid & 0x0FFFFFFF);
		}

		private static TiledTilesetRef ParseTileset(XElement tilesetElement)
		{
			TiledTilesetRef tileset = new TiledTilesetRef
			{
				FirstGid = int.Parse(tilesetElement.Attribute("firstgid").Value),
				Source = tilesetElement.Attribute("source").Value,
			};

			return tileset;
		}
		private static TiledObject ParseObject(XElement objectElement)
		{
			TiledObject tiledObject = new TiledObject();
			tiledObject.id = int.Parse(objectElement.Attribute("id").Value);
			tiledObject.name = objectElement.Attribute("name")?.Value ?? "";
			// An absent gid becomes 0, meaning the object shows no tile.
			tiledObject.gid = TileID(uint.Parse(objectElement.Attribute("gid")?.Value??"0"));

			// Tiled writes numbers with a dot, whatever the culture of the machine reading them.
			tiledObject.x = float.Parse(objectElement.Attribute("x").Value, CultureInfo.InvariantCulture);
			tiledObject.width = float.Parse(objectElement.Attribute("width")?.Value??"0", CultureInfo.InvariantCulture);
			tiledObject.y = float.Parse(objectElement.Attribute("y").Value, CultureInfo.InvariantCulture);
			tiledObject.height = float.Parse(objectElement.Attribute("height")?.Value ?? "0", CultureInfo.InvariantCulture);

			var properties = objectElement.Element("properties")?.Elements("property")
				?? Enumerable.Empty<XElement>();

			foreach (var property in properties)
			{
				// Created on the first property only, so an object without properties keeps null.
				if (tiledObject.properties == null)
				{
					tiledObject.properties = new List<TiledProperty>();
				}

				tiledObject.properties.Add(new TiledProperty
				{
					name = property.Attribute("name").Value,
					value = property.Attribute("value").Value,
				});
			}
			return tiledObject;
		}

		private static TiledObjectGroup ParseObjectGroup(XElement objectGroupElement)
		{
			TiledObjectGroup objectGroup = new TiledObjectGroup();
			objectGroup.objects = new List<TiledObject>();

			objectGroup.id = int.Parse(objectGroupElement.Attribute("id").Value);
			objectGroup.name = objectGroupElement.Attribute("name").Value;

			foreach (var item in objectGroupElement.Elements("object"))
			{
				var tiledObject = ParseObject(item);
				objectGroup.objects.Add(tiledObject);
			}

			return objectGroup;
		}

		public static TiledTileMap ParseTileMap(string xmlString)
		{
			TiledTileMap map = new TiledTileMap();
			map.Layers = new List<TiledMapLayer>();

			XElement mapElement = XDocument.Parse(xmlString).Element("map");

			map.Width = int.Parse(mapElement.Attribute("width").Value);
			map.Height = int.Parse(mapElement.Attribute("height").Value);
			map.TileWidth = int.Parse(mapElement.Attribute("tilewidth").Value);
			map.TileHeight = int.Parse(mapElement.Attribute("tileheight").Value);
			map.NextLayerId = int.Parse(mapElement.Attribute("nextlayerid").Value);
			map.NextObjectId = int.Parse(mapElement.Attribute("nextobjectid").Value);
			map.Tilesets = new List<TiledTilesetRef>();
			map.LayerOrder = new List<int>();
			foreach (var tilesetElement in mapElement.Elements("tileset"))
			{
				map.Tilesets.Add(ParseTileset(tilesetElement));
			}

			foreach (var layerElement in mapElement.Elements("layer"))
			{
				TiledMapLayer layer = new TiledMapLayer
				{
					name = layerElement.Attribute("name").Value,
					order = int.Parse(layerElement.Attribute("class").Value),
					id = int.Parse(layerElement.Attribute("id").Value),
					width = int.Parse(layerElement.Attribute("width").Value),
					height = int.Parse(layerElement.Attribute("height").Value),

					RenderLayer = 
						layerElement.Element("properties")?
						.Elements("property")
						.Where((property)=>property.Attribute("name")?.Value == "RenderLayer")
						.FirstOrDefault()?
						.Attribute("value")?
						.Value,
					chunks = new List<TiledMapChunk>(),
				};
				map.LayerOrder.Add(layer.id);
				// Infinite maps split data into chunk elements; finite maps keep one flat list of
				// gids inside data.
				var chunkElements = layerElement.Element("data").Elements("chunk");
				if (chunkElements.Any())
				{
					foreach (var chunkElement in chunkElements)
					{
						var chunk = new TiledMapChunk();
						// Logs the failing chunk's XML before letting the parse error propagate.
						try
						{
							chunk.X = int.Parse(chunkElement.Attribute("x").Value);
							chunk.Y = int.Parse(chunkElement.Attribute("y").Value);
							chunk.Width = int.Parse(chunkElement.Attribute("width").Value);
							chunk.Height = int.Parse(chunkElement.Attribute("height").Value);
						}
						catch (Exception e)
						{
							Debug.LogError(chunkElement.ToString());
							throw e;
						}
						// RemoveEmptyEntries drops the empty piece after a trailing comma, and
						// uint.TryParse accepts the surrounding newlines; any entry that still
						// fails is logged and becomes 0, an empty cell.
						chunk.Data =
							chunkElement.Value.Split(',', StringSplitOptions.RemoveEmptyEntries)
							.Select((s) => { if(uint.TryParse(s, out var result))
								{
									return TileID(result);
								}
								Debug.LogError(s);
								return 0;
							}).ToArray();
							
						layer.chunks.Add(chunk);
					}
				}else
				{
					// A finite layer becomes one chunk at the origin sized to the whole layer, so
					// the factory handles both map kinds alike.
					var chunk = new TiledMapChunk();
					chunk.X = 0;
					chunk.Y = 0;
					chunk.Width = layer.width;
					chunk.Height = layer.height;
					// Unlike the chunk path, a bad entry here throws from uint.Parse.
					chunk.Data =
						layerElement.Element("data").Value.Split(',', StringSplitOptions.RemoveEmptyEntries)
						.Select((s) => TileID(uint.Parse(s))).ToArray();
					layer.chunks.Add(chunk);
				}
				map.Layers.Add(layer);
			}

			// Every object group needs a name attribute, since both filters read it.
			map.ObjectGroups =
				mapElement.Elements("objectgroup")
					  .Where((element) => element.Attribute("name").Value != "CommandLayer")
					  .Select(ParseObjectGroup).ToList();
			map.Commands = new List<TiledCommand>();
			// Lazy query; the groups are parsed when the loop below walks them.
			var commands =
					 mapElement.Elements("objectgroup")
					  .Where((element) => element.Attribute("name").Value == "CommandLayer")
					  .Select(ParseObjectGroup);
			foreach (var item in commands)
			{
				foreach (var commandObject in item.objects)
				{
					// Objects without a non-empty Command property are dropped.
					string command =
						commandObject.properties?.Where((prop) => prop.name == "Command").FirstOrDefault()?.value;
					if (!string.IsNullOrEmpty(command))
					{
						var commandData = new TiledCommand
						{
							x = commandObject.x,
							y = commandObject.y,
							name = commandObject.name,
							command = command,
						};
						map.Commands.Add(commandData);
					}
				}
			}
			// Appends in document order, so tile layers 1 and 2 and object group 3 give LayerOrder
			// [1, 2, 1, 2, 3]; the CommandLayer group's id is included though no child is built
			// for it.
			var layers = mapElement.Elements().Where((e) => e.Name == "layer" || e.Name == "objectgroup");
			foreach (var item in layers)
			{
				map.LayerOrder.Add(int.Parse(item.Attribute("id").Value));
			}
			return map;
		}

		public static TiledTileset ParseTileset(string xmlString)
		{
			TiledTileset tileset = new TiledTileset();

			XElement tilesetElement = XDocument.Parse(xmlString).Element("tileset");

			tileset.name = tilesetElement.Attribute("name").Value;
			tileset.tileWidth = int.Parse(tilesetElement.Attribute("tilewidth").Value);
			tileset.tileHeight = int.Parse(tilesetElement.Attribute("tileheight").Value);
			tileset.tileCount = int.Parse(tilesetElement.Attribute("tilecount").Value);
			tileset.columns = int.Parse(tilesetElement.Attribute("columns").Value);

			tileset.Images = new List<string>();
			var imageElements = tilesetElement.Elements("image");

			// A top-level image means one sheet cut into tiles, so IsImageTileset is false;
			// otherwise each tile element must carry its own image.
			if (imageElements.Any())
			{
				foreach (var imageElement in imageElements)
				{
					tileset.Images.Add(imageElement.Attribute("source").Value);
				}

				tileset.IsImageTileset = false;
			}
			else
			{
				foreach (var tileElem in tilesetElement.Elements("tile"))
				{
					tileset.Images.Add(
						tileElem.Element("image").Attribute("source").Value
					);
				}
				tileset.IsImageTileset = true;
			}
			return tileset;
		}
	}
}
