namespace TalteLin.Halfling.Graphics
{
    using System;
    using System.Collections;
    using System.Drawing;

    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// Gives a default implementation of some of the IRenderer interface.
    /// </summary>
    public abstract class BaseRenderer : IRenderer
    {
        /// <summary>
        /// Holds the StateChanged subscribers; it is only read by invokeStateChanged, and the add
        /// and remove accessors below are the only writers.
        /// </summary>
        private RendererDelegate state_changed;
        /// <summary>
        /// Holds the states saved by PushState, most recent on top; PopState restores from here and
        /// throws once it is empty.
        /// </summary>
        private Stack stateStack = new Stack();
        /// <summary>
        /// Starts as a default RenderState so State is never null before the first push or Flush.
        /// </summary>
        private RenderState curState = new RenderState();
        #region IRenderer Members
        /// <summary>
        /// Draws the specified triangle to the back buffer.
        /// </summary>
        /// <param name="triangle">The triangle to draw.</param>
        /// <param name="image">The image to texture map to the triangle.</param>
        /// <param name="transform">The transformation to apply.</param>
        /// <remarks>
        /// Any ITransform is valid, as long as its operation yields a valid
        /// world-space rotation about the coordinate center.
        /// </remarks>
        public abstract void DrawTriangle(Triangle triangle, Image image, 
            ITransform transform);

        /// <summary>
        /// Draws the specified triangle buffer to the back buffer.
        /// </summary>
        /// <param name="buffer">The triangle buffer to draw.</param>
        /// <param name="firstIndex">The first index of the buffer to draw from.</param>
        /// <param name="lastIndex">The last index of the buffer to draw from.</param>
        /// <param name="image">The image to texture map to the triangle buffer.</param>
        /// <param name="transform">The transformation to apply.</param>
        /// <remarks>
        /// Any ITransform is valid, as long as its operation yields a valid
        /// world-space rotation about the coordinate center.
        /// </remarks>
        public abstract void DrawTriangleBuffer(TriangleBuffer buffer, int firstIndex,
            int lastIndex, Image image, ITransform transform);

        /// <summary>
        /// Draws a 1 pixel-wide line with the specified vertices.
        /// </summary>
        /// <param name="start">The start of the line.</param>
        /// <param name="end">The end of the line.</param>
        /// <param name="image">The image to draw as the line.</param>
        /// <param name="transform">The transformation to apply.</param>
        public abstract void DrawLine(Vertex start, Vertex end, Image image, ITransform transform);

        /// <summary>
        /// Draws the specified object to the back buffer.
        /// </summary>
        /// <param name="obj">The object to draw.</param>
        public abstract void DrawObject(IRenderable obj);
        
        /// <summary>
        /// Clears the back buffer and z-buffer with the specified colors.
        /// </summary>
        /// <param name="backBufferColor">The color to clear the back buffer with.</param>
        /// <param name="zBufferDepth">The z-distance to clear the z-buffer with.</param>
        public abstract void Clear(System.Drawing.Color backBufferColor, float zBufferDepth);

        /// <summary>
        /// Clears the back buffer with the specified color.
        /// </summary>
        /// <param name="backBufferColor">The color to clear the back buffer with.</param>
        public abstract void ClearBackBuffer(System.Drawing.Color backBufferColor);

        /// <summary>
        /// Clears the z-buffer with the specified distance.
        /// </summary>
        /// <param name="zBufferDepth">The z-distance to clear the z-buffer with.</param>
        public abstract void ClearZBuffer(float zBufferDepth);

        /// <summary>
        /// Gets the next renderer in the renderer chain being used.
        /// </summary>
        /// <value>The next renderer in the renderer chain being used.</value>
        public abstract IRenderer NextRenderer { get; }

        /// <summary>
        /// Gets the Display interface from which the renderer is being drawn to.
        /// </summary>
        /// <value>the Display interface from which the renderer is being drawn to.</value>
        /// <remarks>
        /// The display is the main renderer (the end and not an intermediate renderer) 
        /// from which this renderer is being drawn to.
        /// </remarks>
        public abstract Display Display { get; }

        /// <summary>
        /// The delegate that is used for the StateChanged event.
        /// </summary>
        public event RendererDelegate StateChanged
        {
            // Synchronized locks on the renderer instance, so adding and removing subscribers from
            // different threads cannot lose an update to the multicast delegate.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                state_changed += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                state_changed -= value;
            }
        }

        #endregion

        /// <summary>
        /// Draws the specified triangle to the back buffer.
        /// </summary>
        /// <param name="triangle">The triangle to draw.</param>
        /// <param name="image">The image to texture map to the triangle.</param>
        public void DrawTriangle(Triangle triangle, Image image)
        {
            // Matrix.Identity leaves the triangle where it is, so this overload draws in the
            // coordinates it is given.
            DrawTriangle(triangle, image, Matrix.Identity);
        }

        /// <summary>
        /// Draws the specified triangle buffer to the back buffer.
        /// </summary>
        /// <param name="buffer">The triangle buffer to draw.</param>
        /// <param name="image">The image to texture map to the triangle buffer.</param>
        /// <param name="transform">The transformation to apply.</param>
        public void DrawTriangleBuffer(TriangleBuffer buffer, Image image, ITransform transform)
        {
            // Draws the whole buffer; lastIndex is inclusive, so a buffer of Size 10 draws indices
            // 0 through 9.
            DrawTriangleBuffer(buffer, 0, buffer.Size - 1, image, transform);
        }

        /// <summary>
        /// Draws a rectangle with rectangle depth correction to fix texture warping on quads 
        /// (textured rectangles). If a rectangle has two triangles (because it's two- 
        /// dimensional) textures will warp unless you use depth correction.
        /// </summary>
        /// <param name="rect">
        /// The location to draw the rectangle at.  X and Y are the upper left coordinates of
        /// the rectangle.  Width and height are the sizes of the rectangle but they do not 
        /// account for bending.
        /// </param>
        /// <param name="depth">The depth (Z) to draw the rectangle at.</param>
        /// <param name="xBend">
        /// The X amount to bend the rectangle.  This is useful if you want a pointy quad.
        /// The rectangle returned by the function (for example Bounds) will be bigger,
        /// because the returned rectangle considers bending.
        /// This sets the amount that the lower-right xCoord and upper-right Xcoord differ.
        /// In other words it keeps the lattar two points the same, sets the other two
        /// points rect.Left and rect.Right so that the rect.Right-xBend=rect.xLeft.
        /// </param>
        /// <param name="yBend">
        /// The Y amount to bend.  See above for description of how it works.
        /// </param>
        /// <param name="rot">The rotation of the rectangle.</param>
        /// <param name="rotCenter">
        /// The offset to use as the center for rotation.  This is in local axis, so
        /// PointF(0.5f, 0.5f) is the center of the rectangle.  PointF(0f, 0f) is the
        /// upper left of the rectangle.  PointF(1f, 1f) is the lower right of the rectangle.
        /// </param>
        /// <param name="col">
        /// The color to modulate the triangles by. No modulation is done if this is null.
        /// </param>
        /// <param name="image">The image to texture map to the rectangle.</param>
        /// <param name="sourceRect">The source rectangle on the image to use.</param>
        /// <remarks>
        /// This function can be significantly slower than non-quads, because it is two triangles.
        /// Use depth correction only if you need to.
        /// </remarks>
        public void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, Color col, Image image, RectF sourceRect)
        {
            // Forwards with Matrix.Identity, so the quad is placed only by rect, bend and
            // rotation.
            DrawQuad(rect, depth, xBend, yBend, rot, rotCenter, col, image, 
                sourceRect, Matrix.Identity);
        }

        /// <summary>
        /// Draws a rectangle with rectangle depth correction to fix texture warping on quads 
        /// (textured rectangles). If a rectangle has two triangles (because it's two- 
        /// dimensional) textures will warp unless you use depth correction.
        /// </summary>
        /// <param name="rect">
        /// The location to draw the rectangle at.  X and Y are the upper left coordinates of
        /// the rectangle.  Width and height are the sizes of the rectangle but they do not 
        /// account for bending.
        /// </param>
        /// <param name="depth">The depth (Z) to draw the rectangle at.</param>
        /// <param name="xBend">
        /// The X amount to bend the rectangle.  This is useful if you want a pointy quad.
        /// The rectangle returned by the function (for example Bounds) will be bigger,
        /// because the returned rectangle considers bending.
        /// This sets the amount that the lower-right xCoord and upper-right Xcoord differ.
        /// In other words it keeps the latter two points the same, sets the other two
        /// points rect.Left and rect.Right so that the rect.Right-xBend=rect.xLeft.
        /// </param>
        /// <param name="yBend">
        /// The Y amount to bend.  See above for description of how it works.
        /// </param>
        /// <param name="rot">The rotation of the rectangle.</param>
        /// <param name="rotCenter">
        /// The offset to use as the center for rotation.  This is in local axis, so
        /// PointF(0.5f, 0.5f) is the center of the rectangle.  PointF(0f, 0f) is the
        /// upper left of the rectangle.  PointF(1f, 1f) is the lower right of the rectangle.
        /// </param>
        /// <param name="col">
        /// The color to modulate the triangles by. No modulation is done if this is null.
        /// </param>
        /// <param name="image">The image to texture map to the rectangle.</param>
        /// <param name="sourceRect">The source rectangle on the image to use.</param>
        /// <param name="transform">The transformation to apply.</param>
        /// <remarks>
        /// This function can be significantly slower than non-quads, because it is two triangles.
        /// Use depth correction only if you need to.
        /// </remarks>
        public void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, Color col, Image image, RectF sourceRect,
            ITransform transform)
        {
            // Reused scratch point for each corner before it is rotated and copied into a vertex.
            PointF point = new PointF(0f, 0f);
            // An empty source rectangle with an image means "use the whole image", so sourceRect
            // becomes 0,0 to the image's width and height.
            if (image != null && sourceRect == Rect.Empty)
                sourceRect = image.SourceRect;

            // Rotation center in absolute coordinates: with rect at (10, 20) of size 100 by 50 and
            // rotCenter (0.5, 0.5), c is (60, 45).
            PointF c = new PointF(rect.Left + rect.Width * rotCenter.X, 
                rect.Top + rect.Height * rotCenter.Y);
            // The quad is split into two triangles that share the upper-right and lower-left
            // vertices, so the diagonal runs from upper-right to lower-left.
            Triangle tri = new Triangle();

            // Upper-left
            point.X = rect.Left + xBend;
            // Only the upper-left corner takes both bends: xBend shifts the top edge and yBend
            // shifts the left edge, so the other corners keep their places.
            point.Y = rect.Top + yBend;
            // Each corner is rotated before its coordinates are copied; with rot equal to 0 the
            // point is left unchanged.
            rotatePoint(ref point, c, rot);
            tri.V1.Pos.X = point.X;
            tri.V1.Pos.Y = point.Y;
            tri.V1.Pos.Z = depth;
            tri.V1.Col = col;
            tri.V1.Tex.X = sourceRect.Left;
            tri.V1.Tex.Y = sourceRect.Top;

            // Upper-right
            point.X = rect.Right + xBend;
            // The upper-right corner takes xBend but not yBend, so the top edge slants whenever
            // yBend is nonzero.
            point.Y = rect.Top;
            rotatePoint(ref point, c, rot);
            tri.V2.Pos.X = point.X;
            tri.V2.Pos.Y = point.Y;
            tri.V2.Pos.Z = depth;
            tri.V2.Col = col;
            tri.V2.Tex.X = sourceRect.Right;
            // Shares V1's texture row so the top edge maps straight across the source rectangle.
            tri.V2.Tex.Y = tri.V1.Tex.Y;

            // Lower-left
            point.X = rect.Left;
            // The lower-left corner takes yBend but not xBend, which mirrors the upper-right
            // corner.
            point.Y = rect.Bottom + yBend;
            rotatePoint(ref point, c, rot);
            tri.V3.Pos.X = point.X;
            tri.V3.Pos.Y = point.Y;
            tri.V3.Pos.Z = depth;
            tri.V3.Col = col;
            // Shares V1's texture column so the left edge maps straight down the source rectangle.
            tri.V3.Tex.X = tri.V1.Tex.X;
            tri.V3.Tex.Y = sourceRect.Bottom;

            // The first triangle is drawn before the second one is built; both use the same image
            // and transform, so a batching renderer can put them in one batch.
            DrawTriangle(tri, image, transform);

            // Lower-right and upper-left again
            Triangle tri2 = new Triangle();

            // Upper-left
            tri2.V1 = tri.V2;

            // Lower-right
            point.X = rect.Right;
            // The lower-right corner takes no bend, so it always stays at rect.Right and
            // rect.Bottom before rotation.
            point.Y = rect.Bottom;
            rotatePoint(ref point, c, rot);
            tri2.V2.Pos.X = point.X;
            tri2.V2.Pos.Y = point.Y;
            tri2.V2.Pos.Z = depth;
            tri2.V2.Col = col;
            // Texture coordinates are taken from tri's corners so both triangles sample the same
            // source rectangle without seams.
            tri2.V2.Tex.X = tri.V2.Tex.X;
            tri2.V2.Tex.Y = tri.V3.Tex.Y;

            // Lower-left
            tri2.V3 = tri.V3;

            // The second triangle reuses tri.V2 and tri.V3 unchanged, so the shared edge has
            // identical positions, colors and texture coordinates on both sides.
            DrawTriangle(tri2, image, transform);
        }

        /// <summary>
        /// Draws a rectangle with rectangle depth correction to fix texture warping on quads 
        /// (textured rectangles). If a rectangle has two triangles (because it's two- 
        /// dimensional) textures will warp unless you use depth correction.
        /// </summary>
        /// <param name="rect">
        /// The location to draw the rectangle at.  X and Y are the upper left coordinates of
        /// the rectangle.  Width and height are the sizes of the rectangle but they do not 
        /// account for bending.
        /// </param>
        /// <param name="depth">The depth (Z) to draw the rectangle at.</param>
        /// <param name="xBend">
        /// The X amount to bend the rectangle.  This is useful if you want a pointy quad.
        /// The rectangle returned by the function (for example Bounds) will be bigger,
        /// because the returned rectangle considers bending.
        /// This sets the amount that the lower-right xCoord and upper-right Xcoord differ.
        /// In other words it keeps the lattar two points the same, sets the other two
        /// points rect.Left and rect.Right so that the rect.Right-xBend=rect.xLeft.
        /// </param>
        /// <param name="yBend">
        /// The Y amount to bend.  See above for description of how it works.
        /// </param>
        /// <param name="rot">The rotation of the rectangle.</param>
        /// <param name="rotCenter">
        /// The offset to use as the center for rotation.  This is in local axis, so
        /// PointF(0.5f, 0.5f) is the center of the rectangle.  PointF(0f, 0f) is the
        /// upper left of the rectangle.  PointF(1f, 1f) is the lower right of the rectangle.
        /// </param>
        /// <param name="pic">The picture to draw.</param>
        /// <remarks>
        /// This function can be significantly slower than non-quads, because it is two triangles.
        /// Use depth correction only if you need to.
        /// </remarks>
        public void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, IPicture pic)
        {
            // Color, image and source rectangle come from the picture; a null pic throws here
            // before anything is drawn.
            DrawQuad(rect, depth, xBend, yBend, rot, rotCenter, 
                pic.Color, pic.Image, pic.Source);
        }

        /// <summary>
        /// Draws a rectangle with rectangle depth correction to fix texture warping on quads 
        /// (textured rectangles). If a rectangle has two triangles (because it's two- 
        /// dimensional) textures will warp unless you use depth correction.
        /// </summary>
        /// <param name="rect">
        /// The location to draw the rectangle at.  X and Y are the upper left coordinates of
        /// the rectangle.  Width and height are the sizes of the rectangle but they do not 
        /// account for bending.
        /// </param>
        /// <param name="depth">The depth (Z) to draw the rectangle at.</param>
        /// <param name="xBend">
        /// The X amount to bend the rectangle.  This is useful if you want a pointy quad.
        /// The rectangle returned by the function (for example Bounds) will be bigger,
        /// because the returned rectangle considers bending.
        /// This sets the amount that the lower-right xCoord and upper-right Xcoord differ.
        /// In other words it keeps the latter two points the same, sets the other two
        /// points rect.Left and rect.Right so that the rect.Right-xBend=rect.xLeft.
        /// </param>
        /// <param name="yBend">
        /// The Y amount to bend.  See above for description of how it works.
        /// </param>
        /// <param name="rot">The rotation of the rectangle.</param>
        /// <param name="rotCenter">
        /// The offset to use as the center for rotation.  This is in local axis, so
        /// PointF(0.5f, 0.5f) is the center of the rectangle.  PointF(0f, 0f) is the
        /// upper left of the rectangle.  PointF(1f, 1f) is the lower right of the rectangle.
        /// </param>
        /// <param name="pic">The picture to draw.</param>
        /// <param name="transform">The transformation to apply.</param>
        /// <remarks>
        /// This function can be significantly slower than non-quads, because it is two triangles.
        /// Use depth correction only if you need to.
        /// </remarks>
        public void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, IPicture pic, ITransform transform)
        {
            // Same as the overload above, with the caller's transform passed through.
            DrawQuad(rect, depth, xBend, yBend, rot, rotCenter, 
                pic.Color, pic.Image, pic.Source, transform);
        }

        /// <summary>
        /// Draws a rectangle that takes up the entire image and is colored col.
        /// If image is null then a white rectangle will be drawn.
        /// </summary>
        public void DrawQuad(RectF rect, Image image, Color col)
        {
            // Zero depth, zero bend and zero rotation; the center pivot has no effect because rot
            // is 0. A null image passes Rect.Empty as the source rectangle.
            DrawQuad(rect, 0f, 0f, 0f, 0f, new PointF(0.5f, 0.5f), col, image, 
                image != null ? image.SourceRect : Rect.Empty);
        }

        /// <summary>
        /// Draws a rectangle that takes up the entire image and is colored col.
        /// If image is null then a white rectangle will be drawn.
        /// </summary>
        public void DrawQuad(RectF rect, Image image, Color col, ITransform transform)
        {
            // Same defaults as the overload above, with the caller's transform passed through.
            DrawQuad(rect, 0f, 0f, 0f, 0f, new PointF(0.5f, 0.5f), col, image,
                image != null ? image.SourceRect : Rect.Empty, transform);
        }

        /// <summary>
        /// Draws a rectangle that takes up the entire image with the picture.
        /// </summary>
        /// <param name="rect">The position to place the picture.</param>
        /// <param name="pic">The picture to draw.</param>
        public void DrawQuad(RectF rect, IPicture pic)
        {
            // Uses the picture's image and color only; pic.Source and pic.Size are ignored, so the
            // full image is drawn.
            DrawQuad(rect, pic.Image, pic.Color);
        }

        /// <summary>
        /// Draws a rectangle that takes up the entire image with the picture.
        /// </summary>
        /// <param name="rect">The position to place the picture.</param>
        /// <param name="pic">The picture to draw.</param>
        /// <param name="transform">The transformation to apply.</param>
        public void DrawQuad(RectF rect, IPicture pic, ITransform transform)
        {
            // As above, pic.Source is ignored and the full image is drawn.
            DrawQuad(rect, pic.Image, pic.Color, transform);
        }

        /// <summary>
        /// Draws a line with no transformation.
        /// </summary>
        public void DrawLine(Vertex start, Vertex end, Image image)
        {
            // Matrix.Identity leaves the line's vertices untransformed.
            DrawLine(start, end, image, Matrix.Identity);
        }

        /// <summary>
        /// Clears the back buffer and z-buffer with black and a z distance of 1.
        /// </summary>
        public void Clear()
        {
            // Black back buffer and a depth of 1.
            Clear(Color.Black, 1f);
        }

        /// <summary>
        /// Clears the back buffer with black.
        /// </summary>
        public void ClearBackBuffer()
        {
            ClearBackBuffer(Color.Black);
        }

        /// <summary>
        /// Clears the z-buffer with a z distance of 1.
        /// </summary>
        public void ClearZBuffer()
        {
            ClearZBuffer(1f);
        }

        /// <summary>
        /// Pushes the state of the renderer onto the stack and resets the renderer's
        /// state with its current state.
        /// </summary>
        public void PushState()
        {
            // Pushes a clone of the current state, so later changes to State do not alter the
            // saved copy.
            PushState(State.Clone());
        }

        /// <summary>
        /// Pushes the state of the renderer onto the stack and sets the renderer's
        /// state to the specified state.
        /// </summary>
        /// <param name="rs">The render state to set the renderer to.</param>
        public void PushState(RenderState rs)
        {
            // The current state object itself is pushed, not a copy; PopState later restores that
            // same object.
            stateStack.Push(curState);
            // The State setter itself raises nothing, so the push raises StateChanged.
            State = rs;
            invokeStateChanged();
        }

        /// <summary>
        /// Gets/sets the state of the renderer.
        /// </summary>
        /// <value>The state of the renderer.</value>
        /// <remarks>
        /// This does not invoke the StateChanged event if set, which allows speed and flexibility,
        /// but if you're wanting derived classes to smartly change their render states,
        /// make sure you change to renderer's state through this EVIL and UGLY method.
        /// </remarks>
        public RenderState State
        {
            // Returns the live state object; changes made to it change the renderer's state
            // without a set.
            get { return curState; }
            set
            {
                // Only stores the value; StateChanged is not raised here.
                curState = value;
            }
        }

        /// <summary>
        /// Pops the state of the renderer from the stack and returns it.
        /// </summary>
        /// <returns>The previous state popped from the stack.</returns>
        /// <exception cref="HalflingException">If there are too many calls to this method,
        /// an empty stack would be popped.</exception>
        public RenderState PopState()
        {
            // Throws instead of letting Stack.Pop raise InvalidOperationException, so an
            // unbalanced pop is reported with a HalflingException naming this renderer.
            if (stateStack.Count == 0)
                throw new HalflingException(this, "Too many calls to PopClipper().");

            // Returns the state being replaced, not the one restored.
            RenderState ret = State;

            State = (RenderState)stateStack.Pop();
            invokeStateChanged();

            return ret;
        }

        /// <summary>
        /// Flushes the renderer.
        /// </summary>
        public void Flush()
        {
         	// The derived flush runs before the state reset, so pending drawing still uses the
         	// state it was queued with.
         	flush();

            // After every flush the state becomes the display default, so states set during a
            // frame do not carry over; the push stack is left as it is.
            resetState();
            invokeStateChanged();
        }

        /// <summary>
        /// Transforms a vector into the window using the specified transform.
        /// </summary>
        public virtual Vector3D TransformVector(Vector3D v, ITransform transform)
        {
            // The transforms are appended in the order object transform, then view, then
            // projection, so the object transform is applied first.
            Matrix worldMatrix = Matrix.Identity;
            worldMatrix.AppendTransform(transform);
            worldMatrix.AppendTransform(State.View);
            worldMatrix.AppendTransform(State.Projection);

            // The result is in normalized device coordinates, roughly -1 to 1 on each axis.
            Vector3D r = worldMatrix.TransformVector(v);

            // Maps -1..1 to 0..width; the halving is integer division on the width, so with width
            // 800, x = 0 gives 400. An odd width drops half a pixel.
            r.X = (r.X + 1f) * (Display.ScreenSize.Width / 2);
            // Y is flipped because screen Y grows downward: with height 600, y = 1 gives 0 and y =
            // -1 gives 600.
            r.Y = (-r.Y + 1f) * (Display.ScreenSize.Height / 2);

            return r;
        }

        /// <summary>
        /// Untransforms a screen vector into world space using the specified transform.
        /// </summary>
        public virtual Vector3D UntransformVector(Vector3D v, ITransform transform)
        {
            // Inverse of the mapping in TransformVector: with width 800, x = 400 gives 0.
            v.X = (v.X / (Display.ScreenSize.Width / 2) - 1f);
            // Undoes the Y flip: with height 600, y = 0 gives 1.
            v.Y = -(v.Y / (Display.ScreenSize.Height / 2) - 1f);

            // The same matrix as in TransformVector, built in the same order, so untransforming
            // reverses that mapping.
            Matrix worldMatrix = Matrix.Identity;
            worldMatrix.AppendTransform(transform);
            worldMatrix.AppendTransform(State.View);
            worldMatrix.AppendTransform(State.Projection);

            return worldMatrix.UntransformVector(v);
        }

        /// <summary>
        /// This method is used by Flush() to flush the renderer.
        /// </summary>
        /// <remarks>It is implemented such that it does nothing.</remarks>
        protected virtual void flush()
        {
        }

        /// <summary>
        /// Resets the renderer's state with its current state.
        /// </summary>
        private void resetState()
        {
            // Display supplies the default state; for a Display itself this is the renderer's own
            // display.
            State = RenderState.FromDefault(Display);
        }

        /// <summary>
        /// Invokes the StateChanged event (if it has subscribers).
        /// </summary>
        private void invokeStateChanged()
        {
            // The delegate is null when nothing has subscribed, so it is checked before the call.
            if (state_changed != null)
                state_changed(this);
        }

        /// <summary>
        /// Rotates p about center by rot, keeping its distance from center; the result is written
        /// back through ref.
        /// </summary>
        private static void rotatePoint(ref PointF p, PointF center, Angle rot)
        {
            // A zero angle returns early, so unrotated points skip the trigonometry and keep their
            // exact values.
            if (rot == 0f)
                return;

            // The distance from the center is kept, so rotation only changes the angle.
            float dist = (float)Utilities.Math.PointsToLength(p, center);
            double theta = (double)Utilities.Math.PointsToAngle(center, p);
            // Sin goes with X and Cos with Y here, which follows the angle convention of
            // PointsToAngle; swapping them would mirror the rotation.
            p.X = center.X + (float)(dist * System.Math.Sin(theta - rot));
            p.Y = center.Y + (float)(dist * System.Math.Cos(theta - rot));
        }
    }
}
