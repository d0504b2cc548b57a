/*
 * Draws a grid of tiles by putting every tile's quad into one triangle batch per tile type, and
 * then drawing only the parts of each batch that belong to visible tree nodes. CreateBlank and
 * CreateRandom build a TileMap, fill its tile array and its TileMapNode tree, and then call
 * prepareStaticRendering. That call walks the tree once per tile type in child1, node, child2
 * order and registers each matching tile with its TileType. Because of that order, every node gets
 * one unbroken range of quad indices per type, which DrawType uses to draw a fully visible node
 * with a single call. TileType owns the batch and also reads and writes its Picture through XML
 * object reader and writer hooks.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;

using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Game {
	public class Tile : IBspObject, IRenderable {
		protected RectF pos;
		protected TileType type;
		/// <summary>
		/// Stays -1 until AddToType registers the tile; Draw then switches from a direct quad to
		/// the type's batch.
		/// </summary>
		protected int drawIndex = -1;
		
		public Tile(RectF pos, TileType type) {
			this.pos = pos;
			this.type = type;
		}
		
		/// <summary>
		/// Each call appends another quad to the type's batch, so calling it twice gives the tile a
		/// second quad and a new index.
		/// </summary>
		public virtual void AddToType() {
			this.drawIndex = this.type.AddTile(this);
		}
		
		public virtual void Draw() {
			if (this.drawIndex == -1)
				this.type.DrawDynamic(this.pos);
			else
				this.type.DrawStatic(this.drawIndex);
		}
		
		public virtual RectF Position {
			get {
				return this.pos;
			}
		}
		
		public virtual TileType Type {
			get {
				return this.type;
			}
		}
		
		public virtual int DrawIndex {
			get {
				return this.drawIndex;
			}
		}
	}
	
	public class TileMap : IRenderable {
		protected ITileSettingsProvider tsp;
		
		protected Tile[,] tiles;
		protected TileMapNode root;
		
		/// <summary>
		/// Inclusive column and row bounds, filled by getTileDrawIndices.
		/// </summary>
		protected struct TileDrawIndices {
			public int XLow, XHigh, YLow, YHigh;
		}
		
		protected TileMap(ITileSettingsProvider tsp, int width, int height, SizeF cellSize) {
			this.tsp = tsp;
			this.tiles = new Tile[width, height];
			
			RectF region = new RectF();
			
			region.Left = 0;
			region.Right = width * tsp.TileSize.Width;
			region.Top = 0;
			region.Bottom = height * tsp.TileSize.Height;
			
			// Same level count as BspTree's, but passed to the root unchanged: 64 by 64 tiles of
			// 32 pixels with a 256-pixel cell give 3 + 3 = 6 levels, and 64 leaves of 256 by 256
			// pixels, each eight by eight tiles.
			int numLevels = (int)(Math.Log(region.Width / cellSize.Width, 2) + 0.5) + (int)(Math.Log(region.Height / cellSize.Height, 2) + 0.5);
			// Each node keeps one DrawIndices slot per tile type.
			this.root = new TileMapNode(region, numLevels, tsp.TileTypes.Length);
		}
		
		public virtual void Draw() {
			int index = 0;
			RectF displayRegion = this.getDisplayRect();
			
			// The index follows the order of tsp.TileTypes, the same order prepareStaticRendering
			// used to fill each node's slots, so the two loops must enumerate the types alike.
			foreach (TileType tt in tsp.TileTypes) {
				this.root.DrawType(displayRegion, tt, index);
				
				index++;
			}
		}
		
		public virtual SizeF PixelSize {
			get {
				return new SizeF(Width * tsp.TileSize.Width, Height * tsp.TileSize.Height);
			}
		}
		
		public virtual int Width {
			get {
				return this.tiles.GetLength(0);
			}
		}
		
		public virtual int Height {
			get {
				return this.tiles.GetLength(1);
			}
		}
		
		public static TileMap CreateBlank(ITileSettingsProvider tsp, int width, int height, SizeF cellSize, TileType blankType) {
			TileMap newTileMap = new TileMap(tsp, width, height, cellSize);
			
			newTileMap.fillBlank(blankType);
			
			return newTileMap;
		}
		
		public static TileMap CreateRandom(ITileSettingsProvider tsp, int width, int height, SizeF cellSize) {
			TileMap newTileMap = new TileMap(tsp, width, height, cellSize);
			
			newTileMap.fillRandom();
			
			return newTileMap;
		}
		
		/// <summary>
		/// Passes the screen corners (0, 0) and the screen size through the renderer's
		/// UntransformVector and uses the two results as the top-left and bottom-right edges of the
		/// visible area.
		/// </summary>
		protected RectF getDisplayRect() {
			Vector2D upperLeft = (Vector2D)this.tsp.Renderer.UntransformVector(new Vector2D(0, 0), Matrix.Identity);
			
			Vector2D lowerRight = (Vector2D)this.tsp.Renderer.UntransformVector(new Vector2D(this.tsp.Renderer.Display.ScreenSize.Width, this.tsp.Renderer.Display.ScreenSize.Height), Matrix.Identity);
				
			RectF displayRegion = new RectF();
			
			displayRegion.Left = upperLeft.X;
			displayRegion.Right = lowerRight.X;
			displayRegion.Top = upperLeft.Y;
			displayRegion.Bottom = lowerRight.Y;
			
			return displayRegion;
		}
		
		protected TileMap.TileDrawIndices getTileDrawIndices() {
			RectF displayRegion = this.getDisplayRect();
			
			TileMap.TileDrawIndices tdi = new TileMap.TileDrawIndices();
			
			// With 32-pixel tiles, Left 100 gives 3.125, which truncates to 3, and Right 300 gives
			// 9.375 + 0.5, which truncates to 9.
			tdi.XLow = (int)(displayRegion.Left / this.tsp.TileSize.Width);
			tdi.XHigh = (int)(displayRegion.Right / this.tsp.TileSize.Width + 0.5f);
			tdi.YLow = (int)(displayRegion.Top / this.tsp.TileSize.Height);
			tdi.YHigh = (int)(displayRegion.Bottom / this.tsp.TileSize.Height + 0.5f);
			
			if (tdi.XLow < 0)
				tdi.XLow = 0;
			// The upper bounds are clamped to the last column and row so they can serve as
			// inclusive array indices.
			if (tdi.XHigh >= this.tiles.GetLength(0))
				tdi.XHigh = this.tiles.GetLength(0) - 1;
				
			if (tdi.YLow < 0)
				tdi.YLow = 0;
			if (tdi.YHigh >= this.tiles.GetLength(1))
				tdi.YHigh = this.tiles.GetLength(1) - 1;
				
			return tdi;
		}
		
		protected void fillBlank(TileType blankType) {
			for (int x = 0; x < this.Width; x++) {
				for (int y = 0; y < this.Height; y++) {
					// Tile x, y covers the pixel rectangle that starts at x and y times the tile
					// size.
					Tile t = new Tile(new RectF(x * this.tsp.TileSize.Width, y * this.tsp.TileSize.Height, this.tsp.TileSize.Width, this.tsp.TileSize.Height), blankType);
					this.tiles[x, y] = t;
					this.root.AddTile(t);
				}
			}
			
			// Registration waits until every tile is in the tree, because quad indices are handed
			// out in tree order and not in grid order.
			this.prepareStaticRendering();
		}
		
		protected void fillRandom() {
			for (int x = 0; x < this.Width; x++) {
				for (int y = 0; y < this.Height; y++) {
					// Picks an index between 0 and the last entry of tsp.TileTypes for each tile.
					Tile t = new Tile(new RectF(x * this.tsp.TileSize.Width, y * this.tsp.TileSize.Height, this.tsp.TileSize.Width, this.tsp.TileSize.Height), this.tsp.TileTypes[this.tsp.Rand.Roll(0, this.tsp.TileTypes.Length - 1)]);
					this.tiles[x, y] = t;
					this.root.AddTile(t);
				}
			}
			
			this.prepareStaticRendering();
		}

		/// <summary>
		/// This is where every tile gets its draw index, so a second call would append every tile's
		/// quad to its batch again.
		/// </summary>
		protected void prepareStaticRendering() {
			int index = 0;
			
			foreach (TileType tt in this.tsp.TileTypes) {
				this.root.PrepareTileTypeRendering(tt, index);
				
				index++;
			}
		}
	}
	
	public class TileMapNode {
		private RectF region;
		private TileMapNode child1;
		private TileMapNode child2;
		private int level;
		/// <summary>
		/// For each tile type, the inclusive range of batch quad indices used by this node's whole
		/// subtree; DoRender is false when the subtree has no tile of that type.
		/// </summary>
		private DrawIndices[] typeDrawIndices;
		
		/// <summary>
		/// Tiles that cross this node's dividing line, plus every tile at a leaf.
		/// </summary>
		private ArrayList objects = new ArrayList();
		
		public struct DrawIndices {
			public int Low;
			public int High;
			
			public bool DoRender;
		}
		
		public TileMapNode(RectF region, int numLevels, int numTileTypes) {
			this.region = region;
			this.level = numLevels;
			this.typeDrawIndices = new TileMapNode.DrawIndices[numTileTypes];
			
			if (numLevels > 0) {
				// Uses the same splitting rule as BspNode, so this node's region matches the one
				// the tiles were sorted against.
				if (region.Height >= region.Width) {
					float divLine = (region.Top + region.Bottom) / 2;
				
					this.child1 = new TileMapNode(RectF.FromLTRB(region.Left, region.Top, region.Right, divLine), numLevels - 1, numTileTypes);
					this.child2 = new TileMapNode(RectF.FromLTRB(region.Left, divLine, region.Right, region.Bottom), numLevels - 1, numTileTypes);
				}
				else {
					float divLine = (region.Left + region.Right) / 2;
					
					this.child1 = new TileMapNode(RectF.FromLTRB(region.Left, region.Top, divLine, region.Bottom), numLevels - 1, numTileTypes);
					this.child2 = new TileMapNode(RectF.FromLTRB(divLine, region.Top, region.Right, region.Bottom), numLevels - 1, numTileTypes);
				}
			}
		}
		
		public void AddTile(Tile t) {
			if (this.level > 0) {
				if (this.child1.region.Contains(t.Position))
					this.child1.AddTile(t);
				else if (this.child2.region.Contains(t.Position))
					this.child2.AddTile(t);
				else
					this.objects.Add(t);
			}
			else
				this.objects.Add(t);
		}
		
		public void DrawType(RectF r, TileType tt, int index) {
			// A subtree with no tile of this type is skipped without visiting its children.
			if (this.typeDrawIndices[index].DoRender) {
				if (this.level > 0) {
					// When the visible area covers the whole node, the node's contiguous range is
					// drawn in one call instead of recursing.
					if (r.Contains(this.region)) {
						tt.DrawStatic(this.typeDrawIndices[index].Low, this.typeDrawIndices[index].High);
					}
					else {
						if (this.child1.region.IntersectsWith(r))
							this.child1.DrawType(r, tt, index);
						
						if (this.child2.region.IntersectsWith(r))
							this.child2.DrawType(r, tt, index);
							
						// Indices left between child1's High and child2's Low belong to the tiles
						// this node keeps itself; a child without tiles of this type leaves the
						// node's own Low or High as that bound.
						int low = this.child1.typeDrawIndices[index].DoRender ? this.child1.typeDrawIndices[index].High + 1 : this.typeDrawIndices[index].Low;
						int high = this.child2.typeDrawIndices[index].DoRender ? this.child2.typeDrawIndices[index].Low - 1 : this.typeDrawIndices[index].High;
						if (low <= high)
							tt.DrawStatic(low, high);
					}
				}
				else
					tt.DrawStatic(this.typeDrawIndices[index].Low, this.typeDrawIndices[index].High);
			}
		}
		
		/// <summary>
		/// Registers tiles in the order child1, this node, child2, so the quad indices of any
		/// subtree form a single run. For example, if child1 gets 0..3, the node's own tiles get
		/// 4..5 and child2 gets 6..9, the node stores 0..9.
		/// </summary>
		public DrawIndices PrepareTileTypeRendering(TileType tt, int index) {
			DrawIndices drawVals = new DrawIndices();
			DrawIndices child1DrawVals = new DrawIndices(), child2DrawVals = new DrawIndices();
			
			drawVals.DoRender = false;
			// child1DrawVals needs no reset, because a new struct already has DoRender false.
			child2DrawVals.DoRender = false;
			
			if (this.level > 0) {
				child1DrawVals = child1.PrepareTileTypeRendering(tt, index);
				drawVals = this.prepareSelfIndices(tt, index);
				child2DrawVals = child2.PrepareTileTypeRendering(tt, index);
			}
			else {
				drawVals = this.prepareSelfIndices(tt, index);
			}
			
			// The run from child1's Low to child2's High also takes in any of this node's own
			// tiles, which were numbered between them.
			if (child1DrawVals.DoRender && child2DrawVals.DoRender) {
				DrawIndices newDrawVals = new DrawIndices();
				newDrawVals.DoRender = true;
				newDrawVals.Low = child1DrawVals.Low;
				newDrawVals.High = child2DrawVals.High;
				
				this.typeDrawIndices[index] = newDrawVals;
				
				return newDrawVals;
			}
			else {
				DrawIndices ret = drawVals;
				
				// With one child present, the node's own run is widened toward that child; with no
				// tiles of its own, the child's run is passed up unchanged.
				if (ret.DoRender) {
					if (child1DrawVals.DoRender)
						ret.Low = child1DrawVals.Low;
					else if (child2DrawVals.DoRender)
						ret.High = child2DrawVals.High;
				}
				else if (child1DrawVals.DoRender)
					ret = child1DrawVals;
				else if (child2DrawVals.DoRender)
					ret = child2DrawVals;
				
				this.typeDrawIndices[index] = ret;
				
				return ret;
			}
		}
		
		private DrawIndices prepareSelfIndices(TileType tt, int index) {
			DrawIndices di = new DrawIndices();
			
			di.DoRender = false;
			
			foreach (Tile t in this.objects) {
				if (t.Type == tt) {
					t.AddToType();
					
					if (!di.DoRender) {
						di.Low = t.DrawIndex;
						di.DoRender = true;
					}
					
					di.High = t.DrawIndex;
					
					// Indices from AddToType must rise in list order; if one comes back lower, a
					// HalflingException is thrown.
					if (di.High < di.Low)
						throw new HalflingException();
				}
			}
			
			return di;
		}
	}
	
	public class TileType {
		protected ITileSettingsProvider tp;
		
		protected Picture picture;
		
		protected TriangleBatch tb;
		
		public TileType(ITileSettingsProvider tp, Picture picture) {
			this.picture = picture;
			this.tp = tp;
			
			this.tb = new TriangleBatch(this.tp.Renderer);
		}
		
		/// <summary>
		/// Adds the tile as two triangles, its top-left and bottom-right halves, and returns the
		/// quad's number: after the first tile NumTriangles is 2, which gives 0, and after the
		/// second it is 4, which gives 1.
		/// </summary>
		public virtual int AddTile(Tile t) {
			this.tb.AddTriangle(Triangle.FromQuadTL(t.Position,
				0, 0, 0,
				0.0f,
				new PointF(0.5f, 0.5f),
				this.picture.Color,
				(this.picture.Image != null && this.picture.Source == Rect.Empty) ? this.picture.Image.SourceRect : this.picture.Source));
			
			this.tb.AddTriangle(Triangle.FromQuadBR(t.Position,
				0, 0, 0,
				0.0f,
				new PointF(0.5f, 0.5f),
				this.picture.Color,
				(this.picture.Image != null && this.picture.Source == Rect.Empty) ? this.picture.Image.SourceRect : this.picture.Source));
			
			return this.tb.NumTriangles / 2 - 1;
		}
		
		public void ToXml(XmlDataWriter writer, XmlNode node) {
			xmlWrite(writer, node, this);
		}
		
		public virtual void DrawDynamic(RectF pos) {
			this.tp.Renderer.DrawQuad(pos, this.picture, Matrix.Identity);
		}
		
		public virtual void DrawStatic(int firstIndex, int lastIndex) {
			// Quad indices map to pairs of triangles: quads 3 through 5 draw triangles 6 through
			// 11.
			this.tb.Draw(firstIndex * 2, lastIndex * 2 + 1, this.picture.Image, Matrix.Identity);
		}
		
		public virtual void DrawStatic(int index) {
			this.tb.Draw(index * 2, index * 2 + 1, this.picture.Image, Matrix.Identity);
		}
		
		public virtual void DrawStatic() {
			this.tb.Draw(this.picture.Image, Matrix.Identity);
		}
		
		public static TileType FromXml(ITileSettingsProvider tp, XmlDataReader reader, XmlNode node) {
			Picture picture = (Picture)reader.ReadObject(node, "Picture", typeof(Picture));
			
			return new TileType(tp, picture);
		}
		
		public static XmlObjectReader GetXmlObjectReader(ITileSettingsProvider tp) {
			return (new XmlTileTypeReader(tp)).XmlObjectReader;
		}
		
		public static XmlObjectWriter XmlObjectWriter {
			get {
				// Each access builds a new writer with the static check and write handlers
				// attached.
				XmlObjectWriter writer = new XmlObjectWriter();
				
				writer.CheckTypeMatch += new TalteLin.Utilities.Xml.TypeWriterRetBoolDelegate(xmlCheck);
				writer.WriteToXml += new TalteLin.Utilities.Xml.WriterNodeObjectDelegate(xmlWrite);
				
				return writer;
			}
		}
		
		protected static bool xmlCheck(Type t, XmlDataWriter writer) {
			return (t == typeof(TileType));
		}
		
		protected static void xmlWrite(XmlDataWriter w, XmlNode n, object o) {
			TileType tt = (TileType)o;
			
			// RemoveAll drops the node's existing children and attributes, so writing again to a
			// node does not leave old content behind.
			n.RemoveAll();
			w.WriteObject(n, "Picture", tt.picture);
		}
	}
	
	internal class XmlTileTypeReader {
		/// <summary>
		/// Holds the provider so that the instance handlers can pass it to TileType.FromXml, since
		/// the reader delegates' signatures have no slot for it.
		/// </summary>
		private ITileSettingsProvider tp;
		
		public XmlTileTypeReader(ITileSettingsProvider tp) {
			this.tp = tp;
		}
		
		public XmlObjectReader XmlObjectReader {
			get {
				XmlObjectReader reader = new XmlObjectReader();
				
				reader.CheckTypeMatch += new TalteLin.Utilities.Xml.TypeReaderRetBoolDelegate(xmlCheck);
				reader.ReadFromXml += new TalteLin.Utilities.Xml.ReaderNodeTypeRetObjectDelegate(xmlRead);
				
				return reader;
			}
		}
		
		private bool xmlCheck(Type t, XmlDataReader reader) {
			return (t == typeof(TileType));
		}
		
		private object xmlRead(XmlDataReader r, XmlNode n, Type t) {
			return TileType.FromXml(this.tp, r, n);
		}
	}
}
