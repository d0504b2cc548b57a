using System.Drawing;
using System.Drawing.Text;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using Image=TalteLin.Halfling.Graphics.Image;

namespace TalteLin.Halfling.Text
{
	/// <summary>
	/// Renders text using GDI+ fonts as well as an IRenderer. These are bitmap
	/// fonts. The characters are generated directly from an instance of System.Drawing.Font.
	/// </summary>
	/// <remarks>
	/// <para>When drawing strings, a newline is drawn as a space and the string continues on the
	/// next line. There is no special support for tabs.</para>
	/// <para>The fonts are generated in preassigned sets. The full character rangle is 0-255, but the
	/// chars from 0 - 31 are only useful for newlines and tabs. On systems with small amounts of memory, 
	/// it is possible to specifiy a range from 32 - 127. This gives the normal US character set, including
	/// punctuation and space.</para>
	/// <para>DrawChar makes no special effort not to draw control characters. If it is 
	/// desired not to draw these characters, they should be removed before
	/// calling it. The GetCharWidth method returns the width of four spaces for '\t'.</para>
	/// </remarks>
	public class FontRenderer
	{
		/// <summary>
		/// Multiplied by the width of a space to give ItalicsXBend, so at 1.0 the top of an italic
		/// glyph leans right by one space width.
		/// </summary>
		private const float ITALICS_RATIO =1.0f;

		private System.Drawing.Font font;
		private IRenderer ren;
		private Image image;
		private Rect[] charRects;
		private int height;
		private int[] widths;
		private Size size;
		private char charLow;
		private char charHigh;

		/// <summary>
		/// Makes a font renderer using the specified System.Drawing.Font object and 
		/// IRenderer.
		/// </summary>
		/// <param name="font">The System.Drawing.Font to create the bitmap from.</param>
		/// <param name="ren">The IRenderer to draw the character bitmap.</param>
		/// <param name="fullCharacterSet">Whether to generate a full character set (values 0-255)
		/// or a smaller set (values 32-127). On systems with small amounts of video memory, 
		/// it is recommended to use the smaller set.</param>
		public FontRenderer( Font font, IRenderer ren, bool fullCharacterSet )
		{
			this.font = font;
			this.ren = ren;

			// The glyph tables cover charLow up to charHigh - 1. Any other character gives an
			// index outside charRects and widths, so the array access throws.
			if ( fullCharacterSet )
			{
				charLow = (char)0;
				charHigh = (char)256;
			}
			else
			{
				// The small set covers 32 to 127, which makes 96 entries. 128 is an exclusive
				// upper bound, not a drawn character.
				charLow = (char)32;
				charHigh = (char)128;
			}

			// Both tables are indexed by (c - charLow) and must be allocated before createFont
			// fills them.
			this.charRects = new Rect[charHigh-charLow];
			this.widths = new int[charHigh - charLow];
			this.createFont();	
		}

		/// <summary>
		/// Draws a character at a location, with color, and background color, in italics
		/// or not, and underlined or not.
		/// </summary>
		/// <param name="c">The character to draw.</param>
		/// <param name="loc">The location on the screen to draw it (in pixels).</param>
		/// <param name="depth">The depth on the screen (between 0.0 and 1.0) to draw the character.</param>
		/// <param name="col">The color of the character. The alpha channel is used as well.</param>
		/// <param name="bc">The background color of the character. Use Color.Transparent to draw no background.
		/// The alpha channel is used.</param>
		/// <param name="italics">Whether to draw this character in italics.</param>
		/// <param name="underlined">Whether to draw this character underlined.</param>
		/// <param name="orthogonal">Whether to use an orthogonal transform when drawing.</param>
		public RectF DrawChar(char c, RectF loc, float depth, Color col, Color bc, bool italics, bool underlined, bool orthogonal)
		{
			// The pushed state is popped at the end, so the caller's view and projection come back
			// unchanged.
			if ( orthogonal )
			{
				this.ren.PushState( new RenderState() );
				this.ren.State.View = Matrix.Identity;
				this.ren.State.Projection = Matrix.ProjectionOrthogonal( this.ren.Display );
			}

			// The background quad is drawn first with no texture and only where alpha is non-zero,
			// so the glyph lands on top of it.
			if ( bc.A > 0 )
			{
				// The italic shear is scaled by loc.Width over the unscaled glyph width, so a
				// stretched character leans by a matching amount.
				this.ren.DrawQuad( loc, depth, italics ? ItalicsXBend*(loc.Width/this.GetCharWidth(c)) : 0, 0, 0.0f, new PointF(0.5f,0.5f), bc, null, this.charRects[c-charLow] );
			}
			this.ren.DrawQuad( loc, depth, italics ? ItalicsXBend*(loc.Width/this.GetCharWidth(c)) : 0, 0, 0.0f, new PointF(0.5f,0.5f), col, this.image, this.charRects[c-charLow] );

			if ( underlined )
			{
				// The underline is the '_' glyph stretched over the same cell as the character.
				this.ren.DrawQuad( loc, depth, italics ? ItalicsXBend*(loc.Width/this.GetCharWidth(c)) : 0 , 0, 0.0f, new PointF(0.5f,0.5f), col, this.image, this.charRects['_'-charLow]);
			}

			if ( orthogonal )
			{
				this.ren.PopState();
			}

			return loc;
		}

		/// <summary>
		/// Draws a string at a location, with a certain scale, color, background color, in italics
		/// or not, and underlined or not.
		/// </summary>
		/// <param name="text">The string to draw.</param>
		/// <param name="loc">The location on the screen to draw it (in pixels).</param>
		/// <param name="xscale">The width of the string is multiplied by this amount.</param>
		/// <param name="yscale">The height of the string is multiplied by this amount.</param>
		/// <param name="depth">The depth on the screen (between 0.0 and 1.0) to draw the string.</param>
		/// <param name="col">The color of the character. The alpha channel is used as well.</param>
		/// <param name="bc">The background color of the string. Use Color.Transparent to draw no background.
		/// The alpha channel is used.</param>
		/// <param name="italics">Whether to draw the string in italics.</param>
		/// <param name="underlined">Whether to draw the string underlined.</param>
		/// <param name="orthogonal">Whether to use an orthogonal transform when drawing.</param>
		/// <returns>The area of the string on the screen (in pixels).</returns>
		public RectF DrawString(string text, PointF loc, float xscale, float yscale, float depth, Color col, Color bc, bool italics, bool underlined, bool orthogonal)
		{
			if ( orthogonal )
			{
				this.ren.PushState( new RenderState() );
				this.ren.State.View = Matrix.Identity;
				this.ren.State.Projection = Matrix.ProjectionOrthogonal( this.ren.Display );
			}

			// The background runs as its own pass over the whole string, before any glyph is
			// drawn, so no highlight quad covers text.
			if ( bc.A > 0 )
			{
				RectF backCell = new RectF( loc.X, loc.Y, 0, this.height*yscale );
				foreach ( char c in text )
				{
					char glyph = c;
					if ( glyph == '\n' )
						glyph = ' ';
					// Each cell starts where the last one ended. Width begins at 0, so the first
					// character sits exactly at loc.X.
					backCell.X = backCell.Right;
					// The scaled advance for this character comes from its measured width.
					backCell.Width = this.widths[glyph-this.charLow]*xscale;
					this.ren.DrawQuad( backCell, depth, italics ? ItalicsXBend : 0, 0,0, new PointF(0.5f,0.5f), bc, null, this.charRects[glyph-this.charLow] );
					// The newline has already been drawn as a space. Afterwards the cursor goes
					// back to loc.X one scaled line lower, with zero width.
					if ( c == '\n' )
					{
						backCell.Y += this.height*yscale;
						backCell.X = loc.X;
						backCell.Width = 0;
					}
				}
			}

			// bounds starts as the first line's rectangle and only grows, right and down, as glyphs
			// and newlines are placed. It is the returned extent.
			RectF cell = new RectF( loc.X, loc.Y, 0, this.height*yscale );
			RectF bounds = cell;
			foreach ( char c in text )
			{
				char glyph = c;
				if ( glyph == '\n' )
					glyph = ' ';
				cell.X = cell.Right;
				cell.Width = this.widths[glyph-this.charLow]*xscale;
				if ( cell.Right > bounds.Right )
					bounds.Right = cell.Right;
				this.ren.DrawQuad( cell, depth, italics ? ItalicsXBend : 0, 0, 0.0f, new PointF(0.5f,0.5f), col, this.image, this.charRects[glyph-this.charLow] );
				if ( c == '\n' )
				{
					cell.Y += this.height*yscale;
					cell.X = loc.X;
					cell.Width = 0;
					if ( cell.Bottom > bounds.Bottom )
						bounds.Bottom = cell.Bottom;
				}
			}

			// The underline pass walks the same layout again so each '_' lines up with its
			// character.
			if ( underlined )
			{
				cell = new RectF( loc.X, loc.Y, 0, this.height*yscale );
				foreach ( char c in text )
				{
					char glyph = c;
					if ( glyph == '\n' )
						glyph = ' ';
					cell.X = cell.Right;
					cell.Width = this.widths[glyph-this.charLow]*xscale;
					this.ren.DrawQuad( cell, depth, italics ? ItalicsXBend : 0, 0, 0.0f, new PointF(0.5f,0.5f), col, this.image,
						this.charRects['_'-this.charLow]);
					if ( c == '\n' )
					{
						cell.Y += this.height*yscale;
						cell.X = loc.X;
						cell.Width = 0;
					}
				}
			}

			if ( orthogonal )
			{
				this.ren.PopState();
			}

			return bounds;
		}

		/// <summary>
		/// Draws the internal font bitmap to the screen. Use this method
		/// for debugging. The image will have text under it telling what it is,
		/// and explaining that it is the bottom of the image.
		/// </summary>
		public void DrawFontImage()
		{
			// The whole sheet is drawn at its native size from the origin, with the label placed
			// just below it.
			this.ren.DrawQuad( new Rect(0,0,size.Width, size.Height), this.image, Color.White );
			this.DrawString( "End of character image.", new Point(0,size.Height), 1.0f,1.0f, 0.0f, Color.Blue, Color.Transparent, true, false, true );
		}
		
		/// <summary>
		/// Determines the width of a character in the font, when the font would be
		/// drawn in pixels without scaling.
		/// </summary>
		/// <param name="c">The character to check.</param>
		/// <returns>The width of the character.</returns>
		public int GetCharWidth( char c )
		{
			return this.widths[c-charLow];
		}
		
		/// <summary>
		/// Determines the location of a character in the font bitmap.
		/// </summary>
		/// <param name="c">The character to check.</param>
		/// <returns>The location of the character.</returns>
		public Rect GetCharRect( char c )
		{
			return this.charRects[c-charLow];
		}

		/// <summary>
		/// The Image object that represents the bitmap of this font.
		/// </summary>
		public Image Image
		{
			get
			{
				return this.image;
			}
		}

		/// <summary>
		/// The height of the font (in pixels, before scaling).
		/// </summary>
		public int FontHeight
		{
			get {return this.height;}
		}

		/// <summary>
		/// How far an italicised character bends to the right.
		/// (The amount of space in front the top the character.)
		/// Measured in pixels(before scaling).
		/// </summary>
		public int ItalicsXBend
		{
			// The result is truncated to whole pixels. For example, a space width of 7 gives a
			// bend of 7.
			get {return (int)(ITALICS_RATIO*this.GetCharWidth(' '));}
		}


		#region Internal methods.
		/// <summary>
		/// Lays glyphs left to right in rows of font height on a bitmap of the size set by
		/// calcImageSize. It fills widths and charRects, then uploads the bitmap as the font image.
		/// </summary>
		private void createFont()
		{
			Rect loc = new Rect( 0,0,0,0 );
			this.calcImageSize();

			Bitmap map = new Bitmap( size.Width, size.Height );
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( map );

			// Every row and every glyph rect uses this single line height.
			this.height = font.Height;

			loc.Height = this.height;
			for ( char c=this.charLow;c<this.charHigh;c++ )
			{
				int charwidth;
				// The space is measured with the default format, so its width includes GDI+
				// padding. With the typographic format it would measure close to zero.
				if ( c == ' ' )
					charwidth = (int)g.MeasureString( c.ToString(), font ).Width;
				else if ( c == '\t' )
					charwidth = (int)g.MeasureString( " ", font ).Width * 4;
				else
					charwidth = (int)g.MeasureString( c.ToString(), font, new Point(0,0), StringFormat.GenericTypographic).Width;
				this.widths[c-this.charLow] = charwidth;
				loc.X = loc.Right;
				// The cell is 1.5 times the measured width to leave room for overhang. For
				// example, a width of 10 gives a cell of 15.
				loc.Width = charwidth*3/2;
				// If the cell does not fit, it moves to a new row. It throws when a single cell is
				// wider than the sheet, or when the new row goes past the bottom.
				if ( loc.Right > this.size.Width )
				{
					loc.X = 0;
					loc.Width = charwidth*3/2;
					if ( loc.Right > this.size.Width )
					{
						throw new HalflingException(this,"Font image too skinny for character.");
					}
					loc.Y += this.height;
                    if (loc.Bottom > this.size.Height) {
                        throw new HalflingException(this, "Font image too small for to draw all the characters.");
                    }
				}
				this.charRects[c-this.charLow].X = loc.X;
				this.charRects[c-this.charLow].Y = loc.Y;
				// The sampled width goes back to about the glyph width plus one pixel. For
				// example, a cell of 15 samples 11 pixels, which leaves the overhang area out of
				// the rect.
				this.charRects[c-this.charLow].Width = loc.Width*2/3+1;
				this.charRects[c-this.charLow].Height = loc.Height;
				// Glyphs are drawn in white so the vertex colour can tint them when rendered.
				g.DrawString( c.ToString(), font, Brushes.White, loc.Location, StringFormat.GenericTypographic );
			}
			this.image = this.ren.Display.CreateImage( map );
			// The image holds its own copy of the pixels, so the drawing surface is released.
			g.Dispose();
			map.Dispose();
		}

		/// <summary>
		/// Sets size to the smallest power-of-two square, from 32 by 32 up, that holds every
		/// glyph.
		/// </summary>
		private void calcImageSize()
		{
			this.size = new Size( 32, 32 );
			while ( !this.checkImageSize( this.size ) )
				this.size = new Size( this.size.Width*2, this.size.Height*2 );
		}

		/// <summary>
		/// Runs the same layout as createFont without drawing. It returns false instead of throwing
		/// when the glyphs would not fit in s.
		/// </summary>
		private bool checkImageSize( Size s )
		{
			Rect loc = new Rect( 0,0,0,0 );

			Bitmap map = new Bitmap( s.Width, s.Height );
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( map );

			this.height = font.Height;

			loc.Height = this.height;
			for ( char c=this.charLow;c<this.charHigh;c++ )
			{
				int charwidth;
				if ( c == ' ' )
					charwidth = (int)g.MeasureString( c.ToString(), font ).Width;
				else if ( c == '\t' )
					charwidth = (int)g.MeasureString( " ", font ).Width * 4;
				else
					charwidth = (int)g.MeasureString( c.ToString(), font, new Point(0,0), StringFormat.GenericTypographic).Width;
				loc.X = loc.Right;
				loc.Width = charwidth*3/2;
				if ( loc.Right > s.Width )
				{
					loc.X = 0;
					loc.Width = charwidth*3/2;
					if ( loc.Right > s.Width )
					{
						g.Dispose();
						map.Dispose();
						return false;
					}
					loc.Y += this.height;
					if ( loc.Bottom > s.Height )
					{
						g.Dispose();
						map.Dispose();
						return false;
					}
				}
			}
			g.Dispose();
			map.Dispose();
			return true;
		}

		#endregion
	}
}
