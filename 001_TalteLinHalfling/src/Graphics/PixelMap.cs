using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Graphics {
	/// <summary>
	/// Splits one large pixel image into a grid of equally sized region images; pixel (x, y) lives
	/// in region (x / regionWidth, y / regionHeight) at offset (x % regionWidth, y % regionHeight).
	/// </summary>
	public class PixelMap : IPixelMap {
		// Private members.
		private IRenderer ren;
		private Size mapSize;
		private Size regionSize;
		private Image[,] regions;

		// Public members.
		public PixelMap(IRenderer ren, IImageCreator ic, Size mapSize, Size regionSize) {
			this.ren = ren;
			this.mapSize = mapSize;
			this.regionSize = regionSize;

			// Create the resulting regions
			int rWidth = mapSize.Width / regionSize.Width;
			if(mapSize.Width % regionSize.Width > 0) {
				rWidth++;
			}
			int rHeight = mapSize.Height / regionSize.Height;
			if(mapSize.Height % regionSize.Height > 0) {
				rHeight++;
			}
			regions = new Image[rWidth, rHeight];
			for(int x = 0; x < rWidth; x++) {
				for(int y = 0; y < rHeight; y++) {
					regions[x, y] = ic.CreateImage(regionSize);
				}
			}
		}

		/// <summary>
		/// The base constructor builds the regions first, so every WritePixel below has a region to
		/// land in.
		/// </summary>
		public PixelMap(IRenderer ren, IImageCreator ic, Image img, Size regionSize) : this(ren, ic, img.Size, regionSize) {
			// Write the image to this PixelMap
			for(int x = 0; x < img.Size.Width; x++) {
				for(int y = 0; y < img.Size.Height; y++) {
					WritePixel(x, y, img.ReadPixel(x, y));
				}
			}
		}
		public PixelMap(IRenderer ren, IImageCreator ic, Bitmap bmp, Size regionSize) : this(ren, ic, bmp.Size, regionSize) {
			// Write the image to this PixelMap
			for(int x = 0; x < bmp.Size.Width; x++) {
				for(int y = 0; y < bmp.Size.Height; y++) {
					WritePixel(x, y, bmp.GetPixel(x, y));
				}
			}
		}


		/// <summary>
		/// Each region covers regionSize/mapSize of the target rect, so a region that is only
		/// partly filled by the map still draws at full region size and extends past rect.Right or
		/// rect.Bottom.
		/// </summary>
		public void Draw(RectF rect, float depth, Color col) {
			// Draw each region
			for(int x = 0; x < regions.GetLength(0); x++) {
				for(int y = 0; y < regions.GetLength(1); y++) {
					RectF regionRect = new RectF();
					// Example: map 100 wide, regions 64, rect width 200 gives each column 128
					// units, so column 1 spans 328 to 456 when rect.Left is 200.
					regionRect.Left   = rect.Left   + x * rect.Width  * ((float)regionSize.Width  / (float)mapSize.Width);
					regionRect.Right  = rect.Left   + (x + 1) * rect.Width  * ((float)regionSize.Width  / (float)mapSize.Width);
					regionRect.Top    = rect.Top    + y * rect.Height * ((float)regionSize.Height / (float)mapSize.Height);
					regionRect.Bottom = rect.Top    + (y + 1) * rect.Height * ((float)regionSize.Height / (float)mapSize.Height);

					ren.DrawQuad(
						regionRect, depth, 0, 0, 0,
						new PointF(0.5f, 0.5f), col, regions[x, y], regions[x, y].SourceRect
					);
				}
			}
		}
		public void Draw(RectF rect, float depth, Color col, Matrix transform) {
			// Draw each region
			for(int x = 0; x < regions.GetLength(0); x++) {
				for(int y = 0; y < regions.GetLength(1); y++) {
					RectF regionRect = new RectF();
					regionRect.Left   = rect.Left   + x * rect.Width  * ((float)regionSize.Width  / (float)mapSize.Width);
					regionRect.Right  = rect.Left   + (x + 1) * rect.Width  * ((float)regionSize.Width  / (float)mapSize.Width);
					regionRect.Top    = rect.Top    + y * rect.Height * ((float)regionSize.Height / (float)mapSize.Height);
					regionRect.Bottom = rect.Top    + (y + 1) * rect.Height * ((float)regionSize.Height / (float)mapSize.Height);

					ren.DrawQuad(
						regionRect, depth, 0, 0, 0,
						new PointF(0.5f, 0.5f), col, regions[x, y], regions[x, y].SourceRect,
						transform
					);
				}
			}
		}


		/// <summary>
		/// Coordinates are not bounds-checked here; negative or out-of-range values fall through to
		/// the region array index.
		/// </summary>
		public void WritePixel(int x, int y, Color col) {
			Image img = GetRegion(x, y);
			img.WritePixel(
				x % regionSize.Width,
				y % regionSize.Height,
				col
			);
		}
		public Color ReadPixel(int x, int y) {
			Image img = GetRegion(x, y);
			return img.ReadPixel(
				x % regionSize.Width,
				y % regionSize.Height
			);
		}
		public Image GetRegion(int x, int y) {
			return regions[
				x / regionSize.Width,
				y / regionSize.Height
			];
		}

		// Accessors.
		public Color this[int x, int y] {
			get { return ReadPixel(x, y); }
			set { WritePixel(x, y, value); }
		}
		public Image[,] Regions {
			get { return regions; }
		}

		public Size Size {
			get { return mapSize; }
		}
		public Size RegionSize {
			get { return regionSize; }
		}

		// static
		public static void Fill(IPixelMap map, Color col) {
			FillSquare(map, new Rect(0, 0, map.Size.Width, map.Size.Height), col);
		}
		/// <summary>
		/// Right and Bottom are inclusive, so they are clamped to Size - 1 rather than Size.
		/// </summary>
		public static void FillSquare(IPixelMap map, Rect area, Color col) {
			// Sort out any area overboard
			if(area.Left < 0) area.Left = 0;
			if(area.Right >= map.Size.Width) area.Right = map.Size.Width - 1;
			if(area.Top < 0) area.Top = 0;
			if(area.Bottom >= map.Size.Height) area.Bottom = map.Size.Height - 1;

			// Loop through each pixel within the given area,
			// and fill it in
			for(int x = area.Left; x <= area.Right; x++) {
				for(int y = area.Top; y <= area.Bottom; y++) {
					map[x, y] = col;
				}
			}
		}
		/// <summary>
		/// Scans the clamped bounding square and keeps pixels whose distance from loc is at most
		/// radius; the edge is inclusive.
		/// </summary>
		public static void FillCircle(IPixelMap map, Point loc, int radius, Color col) {
			Rect area = new Rect();
			area.Left = loc.X - radius;
			area.Right = loc.X + radius;
			area.Top = loc.Y - radius;
			area.Bottom = loc.Y + radius;

			// Sort out any area overboard
			if(area.Left < 0) area.Left = 0;
			if(area.Right >= map.Size.Width) area.Right = map.Size.Width - 1;
			if(area.Top < 0) area.Top = 0;
			if(area.Bottom >= map.Size.Height) area.Bottom = map.Size.Height - 1;

			// Loop through each pixel within the given area,
			// and determine whether it fits in the circle.
			// Use the equation: (x - loc.x)^2 + (y - loc.y)^2 = distance^2
			for(int x = area.Left; x <= area.Right; x++) {
				for(int y = area.Top; y <= area.Bottom; y++) {
					double a = Math.Pow(x - loc.X, 2);
					double b = Math.Pow(y - loc.Y, 2);
					double distance = Math.Sqrt(a + b);

					// If it fits, fill it in
					if(distance <= radius) {
						map[x, y] = col;
					}
				}
			}
		}
		/// <summary>
		/// width and height are half-extents, and the y offset is scaled by width/height so the
		/// ellipse test reduces to a circle of radius width. Example: width 10, height 5, a pixel 5
		/// below loc maps to distance 10 and is filled.
		/// </summary>
		public static void FillOval(IPixelMap map, Point loc, int width, int height, Color col) {
			Rect area = new Rect();
			area.Left = loc.X - width;
			area.Right = loc.X + width;
			area.Top = loc.Y - height;
			area.Bottom = loc.Y + height;

			// Sort out any area overboard
			if(area.Left < 0) area.Left = 0;
			if(area.Right >= map.Size.Width) area.Right = map.Size.Width - 1;
			if(area.Top < 0) area.Top = 0;
			if(area.Bottom >= map.Size.Height) area.Bottom = map.Size.Height - 1;

			// Loop through each pixel within the given area,
			// and determine whether it fits in the oval.
			// Use the equation: (x - loc.x)^2 + ((y - loc.y) * width / height)^2 = distance^2
			for(int x = area.Left; x <= area.Right; x++) {
				for(int y = area.Top; y <= area.Bottom; y++) {
					double a = Math.Pow(x - loc.X, 2);
					double b = Math.Pow((y - loc.Y) * ((float)width / height), 2);
					double distance = Math.Sqrt(a + b);

					// If it fits, fill it in
					if(distance <= width) {
						map[x, y] = col;
					}
				}
			}
		}
		/// <summary>
		/// Passes half the rect width and height, which FillOval uses as half-extents, so the
		/// filled oval fits the rect.
		/// </summary>
		public static void FillOval(IPixelMap map, Rect area, Color col) {
			FillOval(map, area.Center, area.Width / 2, area.Height / 2, col);
		}
	}
}
