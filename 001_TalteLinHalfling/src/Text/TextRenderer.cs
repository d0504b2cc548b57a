using System;
using System.Collections;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using Image=TalteLin.Halfling.Graphics.Image;

namespace TalteLin.Halfling.Text
{
	/// <summary>
	/// Renders text to the screen. Supports word wrapping, alignment, autoscaling,
	/// and complex properties. Draws using orthogonal transforms.
	/// </summary>
	/// <remarks>
	/// <para>This class uses FontRenderer objects that create the character images.</para>
	/// <para>The name of this class is the same as that of the TextRenderer class in
	/// System.Windows.Forms. To use both, define a using alias for this one in the
	/// file. (using TextRenderer = TalteLin.Halfling.Text.TextRenderer;)</para>
	/// </remarks>
	public class TextRenderer : IBoundedRenderable
	{
		#region Member variables.
		/// <summary>
		/// Callers must set a font before Draw. BoundingRect also reads the font.
		/// </summary>
		private IRenderer ren;
		private FontRenderer font;
		private string text;
		private RectF position;
		private float depth;
		private Color color;
		private Color backColor;
		private float xScale;
		private float yScale;
		private HAlignment hAlignment;
		private VAlignment vAlignment;
		private bool clip;
		private bool wrap;
		private bool italics;
		private bool underlined;

		private bool autoScale;
		private float xYRatio;

		private bool useOrthogonalTransforms;

		private RectF boundingRect;

		/// <summary>
		/// Every setter that changes the layout or the look sets this flag. The triangles are then
		/// rebuilt lazily on the next Draw or BoundingRect.
		/// </summary>
		private bool needCalc = true;

		private TriangleBuffer tbBack;
		private TriangleBuffer tbFore;
		private TriangleBuffer tbUnder;
		#endregion

		#region Constructors.
		/// <summary>
		/// Makes a text renderer that draws empty text at scale 1 with the specified font.
		/// </summary>
		/// <param name="ren">The renderer to draw with.</param>
		/// <param name="font">The font to draw with; it can be set later.</param>
		public TextRenderer(IRenderer ren, FontRenderer font)
		{
			this.ren = ren;
			this.font = font;
			this.text = "";
			this.xScale = 1.0f;
			this.yScale = 1.0f;
			this.xYRatio = 1.0f;
		}

		/// <summary>
		/// Makes a text renderer with no font yet.
		/// </summary>
		/// <param name="ren">The renderer to draw with.</param>
		public TextRenderer(IRenderer ren) : this(ren, null)
		{
		}
		#endregion

		#region Interface implementations.
		/// <summary>
		/// Renders the string using the specified font. The position of the string is set by setting
		/// the Position property to the RectF bounding of the string that will be written to the screen.
		/// </summary>
		public void Draw()
		{
			if ( this.font == null )
				throw new HalflingException( this, "Cannot draw when no font is set." );
			// The rebuild happens before any state push, so a layout exception leaves the renderer
			// state untouched.
			if ( this.needCalc )
			{
				this.createTriangles();
			}
			if ( this.useOrthogonalTransforms )
			{
				this.ren.PushState();
				this.ren.State.View = Matrix.Identity;
				this.ren.State.Projection = Matrix.ProjectionOrthogonal(this.ren.Display);
				// The clip rect is truncated to ints and intersected with the current clipper, if
				// any, so it can only shrink clipping. It works only in the orthogonal path.
				if ( this.clip )
					this.ren.State.IntersectClippers( new Rect( (int)this.position.X, (int)this.position.Y, (int)this.position.Width, (int)this.position.Height ) );
			}
			// The draw order is highlight, then glyphs, then underline, so the underline and text
			// sit above the background.
			if ( this.tbBack != null )
				this.ren.DrawTriangleBuffer( this.tbBack, null, Matrix.Identity );
			this.ren.DrawTriangleBuffer( this.tbFore, this.font.Image, Matrix.Identity );
			if ( this.tbUnder != null )
				this.ren.DrawTriangleBuffer( this.tbUnder, this.font.Image, Matrix.Identity );
			if ( this.useOrthogonalTransforms )
			{
				this.ren.PopState();
			}
		}
		/// <summary>
		/// Causes the string to be recalculated the next time it is drawn or its
		/// bounding rectangle is requested. Typically this function will only be
		/// called if the position of the string or scale of the monitor has changed.
		/// </summary>
		/// <param name="dis">The display.</param>
		public void Recalculate(Display dis)
		{
			// dis is not used. Only the dirty flag is set.
			this.needCalc = true;
		}
		#endregion

		#region Properties and Setters with change notification.
		/// <summary>
		/// The FontRenderer instance that this TextRenderer uses to generate the
		/// characters of the string.
		/// </summary>
		public FontRenderer Font
		{
			get { return this.font; }
			set
			{
				if ( value != this.font )
				{
					this.font = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The string this TextRenderer is to draw.
		/// </summary>
		public string Text
		{
			get { return this.text; }
			set
			{
				if ( value != this.text )
				{
					this.text = value;
					needCalc = true;
				}
			}
		}
		/// <summary>
		/// The bounding rectangle in which to draw the string.
		/// </summary>
		/// <remarks>	
		/// <para>Note that if <see cref="AutoScale"/> is true, the scale of the
		/// characters will be recalculated so that the entire string 
		/// fits into the rectangle described by the Position property.</para>
		/// <para>To force the string to be recalculated you may need
		/// to use the <see cref="Recalculate"/> function.</para>
		/// </remarks>
		/// <seealso cref="BoundingRect"/>
		public RectF Position
		{
			get { return this.position; }
			set
			{
				if ( value != this.position )
				{
					this.position = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The depth to draw the string at.
		/// </summary>
		public float Depth
		{
			get { return this.depth; }
			set
			{
				if ( value != this.depth )
				{
					this.depth = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The color to draw the string in (alpha included).
		/// </summary>
		public Color Color
		{
			get { return this.color; }
			set
			{
				if ( value != this.color )
				{
					this.color = value;
					needCalc = true;
				}
			}
		}
		/// <summary>
		/// The background color, similar to that of a highlighter.
		/// </summary>
		/// <remarks>Probably the alpha should be less than 255. This
		/// way the "highlighter" will show through. Set to Color.FromArgb(0)
		/// to draw no highlighter.</remarks>
		public Color BackColor
		{
			get { return this.backColor; }
			set
			{
				if ( value != this.backColor )
				{
					this.backColor = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The amount to stetch the width of the characters in pixels.
		/// </summary>
		/// <remarks>2.0F would give double width characters, for instance.</remarks>
		public float XScale
		{
			get { return this.xScale; }
			set
			{
				if ( value != this.xScale )
				{
					this.xScale = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The amount to stetch the height of the characters in pixels.
		/// </summary>
		/// <remarks>2.0F would give double height characters, for instance.</remarks>
		public float YScale
		{
			get { return this.yScale; }
			set
			{
				if ( value != this.yScale )
				{
					this.yScale = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The horizontal alignment to draw the string in.
		/// </summary>
		public HAlignment HAlignment
		{
			get { return this.hAlignment; }
			set
			{
				if ( value != this.hAlignment )
				{
					this.hAlignment = value;
					needCalc = true;
				}
			}
		}
		/// <summary>
		/// The vertical alignment to draw the string in.
		/// </summary>
		public VAlignment VAlignment
		{
			get { return this.vAlignment; }
			set
			{
				if ( value != this.vAlignment )
				{
					this.vAlignment = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// Whether to clip the string if it goes outside of the <see cref="Position"/>.
		/// </summary>
		/// <remarks>
		/// This will be ignored unless <see cref="UseOrthogonalTransforms"/> is also true.
		/// </remarks>
		public bool Clip
		{
			get { return this.clip; }
			set
			{
				if ( value != this.clip )
				{
					this.clip = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// Whether or not to wrap the string to fit it in the bounding area, <see cref="Position"/>.
		/// </summary>
		public bool Wrap
		{
			get { return this.wrap; }
			set
			{
				if ( value != this.wrap )
				{
					this.wrap = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// Whether to draw the string in italics.
		/// </summary>
		public bool Italics
		{
			get { return this.italics; }
			set
			{
				if ( value != this.italics )
				{
					this.italics = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// Whether to underline the string. The underline will be the same color as 
		/// the <see cref="Color"/> property.
		/// </summary>
		public bool Underlined
		{
			get { return this.underlined; }
			set
			{
				if ( value != this.underlined )
				{
					this.underlined = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// Whether to auto scale the string to fit in the <see cref="Position"/>.
		/// </summary>
		/// <remarks>
		/// <para>With this enabled, the string will always fit in the bounding rectangle. 
		/// Ratio of width and height can be specified with XYRatio.</para>
		/// </remarks>
		/// <seealso cref="XYRatio"/>
		public bool AutoScale
		{
			get { return this.autoScale; }
			set
			{
				if ( value != this.autoScale )
				{
					this.autoScale = value;
					needCalc = true;
				}
			}
		}

		/// <summary>
		/// The ratio of the width and height to use when Auto scaling the string.
		/// </summary>
		/// <remarks>
		/// <para>The XYRatio can also be used to make double width strings, and make
		/// them smaller to fit in the bounding rectangle.</para>
		/// </remarks>
		public float XYRatio
		{
			get { return this.xYRatio; }
			set
			{
				if ( value != this.xYRatio )
				{
					this.xYRatio = value;
					needCalc = true;
				}
			}

		}

		/// <summary>
		/// Whether to draw the string with orthogonal transforms.
		/// </summary>
		/// <remarks>This enables the Clip property to work as well.</remarks>
		public bool UseOrthogonalTransforms
		{
			get { return this.useOrthogonalTransforms; }
			// This is the only setter that does not set needCalc, because the triangles do not
			// depend on the transform.
			set { this.useOrthogonalTransforms = value; }
		}
		/// <summary>
		/// The bounding rectangle to draw the text in. Changes when
		/// drawn because of <see cref="Wrap"/> and <see cref="AutoScale"/>
		/// properties.
		/// </summary>
		/// <seealso cref="Position"/>
		public RectF BoundingRect
		{
			get
			{
				if ( this.needCalc == true )
				{
					this.createTriangles();
				}
				return this.boundingRect;
			}
		}
		
		#endregion

		#region Internal functions
		/// <summary>
		/// Creates the triangles to be drawn.
		/// </summary>
		private void createTriangles()
		{
			// Position is saved here and restored at the end. Auto-scaling then does not lasting
			// change the caller's rectangle.
			RectF origPosition = this.position;
			if ( this.autoScale )
			{
				// Autoscale starts from scale (xYRatio, 1). Lines are wrapped at that scale to
				// measure their natural size.
				this.xScale = this.xYRatio;
				this.yScale = 1.0f;
			}
			
			// Word wrap
			ArrayList lines = this.calcLines();

			if ( this.autoScale )
			{
				// Scale to size of bounding rectangle.
				float maxWidth = this.getMaxWidth(lines);
				// Uses the smaller of the width and height fit factors, so both dimensions fit.
				// For example, width 200 over maxWidth 400 gives 0.5, and height 100 over 2 lines
				// of 20 gives 2.5, so 0.5 is chosen. Zero lines or zero width make a divisor zero.
				if ( this.position.Width / maxWidth < this.position.Height / (lines.Count*this.font.FontHeight) )
				{
					this.xScale *= this.position.Width / maxWidth;
					this.yScale *= this.position.Width / maxWidth;
				}
				else
				{
					// Here yScale becomes the height factor. Multiplying xScale by it keeps the
					// xYRatio proportion.
					this.yScale *= this.position.Height / (lines.Count*this.font.FontHeight);
					this.xScale *= this.yScale;
				}
				// Word wrap (again)
				lines = this.calcLines();
			}

			//Allocate triangle buffers.
			int chars = this.countChars(lines);
			if ( backColor.A > 0 )
			{
				// A buffer is reallocated only when the character count changes. Otherwise it is
				// overwritten in place.
				if ( this.tbBack == null || tbBack.Size != chars*2 )
				{
					this.tbBack = this.ren.Display.CreateTriangleBuffer(chars*2);
				}
			}
			else
			{
				// The buffer is nulled so Draw skips the highlight pass.
				this.tbBack = null;
			}
			if ( this.tbFore == null || tbFore.Size != chars*2 )
			{
				this.tbFore = this.ren.Display.CreateTriangleBuffer(chars*2);
			}
			if ( this.underlined )
			{
				if ( this.tbUnder == null || tbUnder.Size != chars*2 )
				{
					this.tbUnder = this.ren.Display.CreateTriangleBuffer(chars*2);
				}
			}
			else
			{
				this.tbUnder = null;
			}

			RectF root = new RectF();
			
			// Vertical alignment.
			if (this.vAlignment == VAlignment.Top )
			{
				root.Y = position.Y;
			}
			else if (this.vAlignment == VAlignment.Center )
			{
				// Centers the block of lines at the final yScale. This is why alignment runs after
				// scaling.
				root.Y = position.Y + position.Height/2.0f - this.font.FontHeight*lines.Count*this.yScale/2.0f;
			}
			else
			{
				root.Y = position.Bottom - this.font.FontHeight*lines.Count*this.yScale;
			}
			root.Height = this.font.FontHeight*yScale;

			// Calculate triangles.
			int offset = 0;
			// The extremes are seeded so the first placed character sets every edge. With no
			// characters the rectangle becomes an empty one at the position after the loop.
			this.boundingRect = new RectF();
			this.boundingRect.Left = float.MaxValue;
			this.boundingRect.Right = float.MinValue;
			this.boundingRect.Top = float.MaxValue;
			this.boundingRect.Bottom = float.MinValue;
			foreach ( Line line in lines )
			{
				// Horizontal alignment.
				if ( this.hAlignment == HAlignment.Left )
				{
					root.X = position.X;
				}
				else if ( this.hAlignment == HAlignment.Center )
				{
					// Each line is aligned on its own using its measured width.
					root.X = position.X + position.Width/2.0f - line.Width/2.0f;
				}
				else
				{
					root.X = position.Right - line.Width;
				}
				root.Width = 0;

				foreach ( Word word in line.Words )
				{
					foreach ( char c in word.Text )
					{
						// Each character advances from the previous cell. Width is reset to 0 for
						// each line, so the first character starts at root.X.
						root.X += root.Width;
						root.Width = this.font.GetCharWidth(c) * this.xScale;
						
						if ( this.tbBack != null )
						{
							this.tbBack.WriteTriangle( offset, Triangle.FromQuadTL( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.backColor, this.font.GetCharRect(c) ) );
							this.tbBack.WriteTriangle( offset+1,Triangle.FromQuadBR( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.backColor, this.font.GetCharRect(c ) ) );
						}
						this.tbFore.WriteTriangle( offset, Triangle.FromQuadTL( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.color, this.font.GetCharRect(c) ) );
						this.tbFore.WriteTriangle( offset+1,Triangle.FromQuadBR( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.color, this.font.GetCharRect(c ) ) );
						if ( this.tbUnder != null )
						{
							this.tbUnder.WriteTriangle( offset, Triangle.FromQuadTL( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.color, this.font.GetCharRect('_') ) );
							this.tbUnder.WriteTriangle( offset+1,Triangle.FromQuadBR( root, this.depth, this.italics ? this.font.ItalicsXBend*this.xScale : 0, 0, 0.0f, new PointF(0.5f,0.5f), this.color, this.font.GetCharRect('_') ) );
						}
						// The triangle index grows by two per character, which matches the chars*2
						// buffer size.
						offset += 2;
						
						// Bounding rectangle.
						if (root.Left < this.boundingRect.Left)
							this.boundingRect.Left = root.Left;
						if (root.Right > this.boundingRect.Right)
							this.boundingRect.Right = root.Right;
						if (root.Top < this.boundingRect.Top)
							this.boundingRect.Top = root.Top;
						if (root.Bottom > this.boundingRect.Bottom)
							this.boundingRect.Bottom = root.Bottom;
					}
				}
				
				// The line advance is truncated to whole pixels, while the alignment above used
				// the unrounded height.
				root.Y += (int)(this.font.FontHeight*this.yScale);
			}
			if ( offset == 0 )
				this.boundingRect = new RectF( this.position.X, this.position.Y, 0, 0 );
            this.position = origPosition;
    		this.needCalc = false;
		}

		/// <summary>
		/// A structure to represent a word in a string.
		/// </summary>
		private struct Word
		{
			public string Text;
			public float Width;
		}

		/// <summary>
		/// A structure to represent a line in a string.
		/// </summary>
		private struct Line
		{
			public ArrayList Words;
			public float Width;
		}

		/// <summary>
		/// Divides the string representing the text into lines and words, and calculates
		/// the pixel width of each, thus performing the word wrapping. 
		/// </summary>
		/// <returns>An ArrayList of Line structures, each of which contains an 
		/// ArrayList of Word structures and a float width.</returns>
		private ArrayList calcLines()
		{
			ArrayList lines = new ArrayList();
			Word tword;
			tword.Text = "";
			tword.Width = 0;
			Line tline;
			tline.Words = new ArrayList();
			tline.Width = this.italics ? this.font.ItalicsXBend*this.xScale : 0.0f;
			foreach ( char c in this.text )
			{
				// A newline becomes a trailing space on the current word and ends the line. An
				// empty line still gets a word, so it has height.
				if ( c == '\n' )
				{
					tword.Text = tword.Text + " ";
					tword.Width += this.font.GetCharWidth(' ')*this.xScale;
					tline.Words.Add( tword );
					tline.Width += tword.Width;
					lines.Add(tline);
					tline = new Line();
					tline.Words = new ArrayList();
					tline.Width = this.italics ? this.font.ItalicsXBend*this.xScale : 0.0f;
					tword.Text = "";
					tword.Width = 0;
				}
				else if ( char.IsWhiteSpace(c) )
				{
					tword.Text += c;
					tword.Width += this.font.GetCharWidth(c)*this.xScale;
					tline.Words.Add(tword);
					tline.Width += tword.Width;
					tword.Text = "";
					tword.Width = 0;
				}
				else
				{
					// If there are no words, the lone word is too big for the line, 
					//and we are wrapping put the first word in the first line.
					if ( tline.Words.Count == 0 && tword.Text.Length > 0  && this.wrap && tline.Width + tword.Width + this.font.GetCharWidth(c)*this.xScale > this.position.Width )
					{
						tline.Words.Add(tword);
						tline.Width += tword.Width;
						lines.Add(tline);
						tline = new Line();
						tline.Words = new ArrayList();
						tline.Width = this.italics ? this.font.ItalicsXBend*this.xScale : 0.0f;
						tword.Text = "";
						tword.Width = 0;
					}

					tword.Text += c;
					tword.Width += this.font.GetCharWidth(c) * this.xScale;
					// Once the line is over the width, it is closed without the current word, and
					// the word carries over to start the next line.
					if ( this.wrap && tline.Words.Count > 0 && tline.Width + tword.Width > this.position.Width )
					{
						// Removes the width of the last character of the previous word, normally
						// its trailing space, so that space does not count toward alignment.
						tline.Width -= this.font.GetCharWidth(((Word)tline.Words[tline.Words.Count-1]).Text[((Word)tline.Words[tline.Words.Count-1]).Text.Length-1])*this.xScale;
						lines.Add(tline);
						tline = new Line();
						tline.Words = new ArrayList();
						tline.Width = this.italics ? this.font.ItalicsXBend*this.xScale : 0.0f;
					}
				}
			}
			// The final word is always added, so empty text still yields one line holding one
			// empty word.
			tline.Words.Add( tword );
			tline.Width += tword.Width;
			lines.Add(tline);
			return lines;
		}

		/// <summary>
		/// Counts the number of characters in ArrayList of Lines.
		/// </summary>
		/// <param name="lines">The ArrayList of Lines to count the number of characters in.</param>
		/// <returns>The number of characters in ArrayList of Lines.</returns>
		private int countChars(ArrayList lines)
		{
			int chars = 0;
			foreach ( Line line in lines )
			{
				foreach ( Word word in line.Words )
				{
					chars += word.Text.Length;
				}
			}
			return chars;
		}

		/// <summary>
		/// Counts the number of words in an ArrayList of Lines.
		/// </summary>
		/// <param name="lines">The ArrayList of Lines to count the number of words in.</param>
		/// <returns>The number of words in the ArrayList of Lines.</returns>
		private int countWords(ArrayList lines)
		{
			int words = 0;
			foreach ( Line line in lines )
			{
				words += line.Words.Count;
			}
			return words;
		}
		
		/// <summary>
		/// This function gets the maximum width in pixels of a certain line in an
		/// ArrayList of Lines.
		/// </summary>
		/// <param name="lines">The ArrayList of Lines to find the widest line in.</param>
		/// <returns>The maximum width of a Line in lines.</returns>
		private float getMaxWidth( ArrayList lines )
		{
			float maxWidth = 0;
			foreach ( Line line in lines )
			{
				if ( line.Width > maxWidth )
					maxWidth = line.Width;
			}
			return maxWidth;
		}
		#endregion
	}
}
