namespace TalteLin.Halfling.Graphics
{
    using System;
    using System.Collections;

    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// Converts TriangleBuffers to triangles and batches up triangles.
    /// </summary>
    public class AutoBatcher : BaseRenderer
    {
        /// <summary>
        /// The renderer that batches are drawn to and that all non-triangle calls are forwarded to.
        /// </summary>
        private IRenderer ren;
        /// <summary>
        /// Batches are kept and reused across flushes; curBatch indexes the one being filled.
        /// </summary>
        private ArrayList batches = new ArrayList();
        private int curBatch = 0;
        private Image curImage = null;
        private ITransform curTransform = Matrix.Identity;
        /// <summary>
        /// Number of triangles each new batch is created with.
        /// </summary>
        private const int initBatchSize = 100;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AutoBatcher class.
        /// </summary>
        /// <param name="ren">The renderer to use the AutoBatcher on.</param>
        public AutoBatcher(IRenderer ren)
        {
            // Only a reference is kept; the AutoBatcher draws through ren but does not own it.
            this.ren = ren;

            // One batch is created up front so getCurBatch has a batch at index 0 before the first
            // draw.
            batches.Add(new TriangleBatch(ren, initBatchSize));
        }
        #endregion

        #region IRenderer Members
        /// <summary>
        /// Draws the specified triangle to the back buffer.
        /// </summary>
        /// <param name="triangle">The triangle to draw.</param>
        /// <param name="image">The image to texture map to the triangle.</param>
        /// <param name="transform">The transformation to apply.</param>
        public override void DrawTriangle(Triangle triangle, Image image, ITransform transform)
        {
            // This must come first: a change of image, transform or state flushes the old batch
            // before the triangle is added.
            handleBatchIncompatibility(image, transform);

            // After a flush curBatch can point one past the end, so a new batch is added here when
            // needed.
            if (batches.Count <= curBatch)
                batches.Add(new TriangleBatch(ren, initBatchSize));

            getCurBatch().AddTriangle(triangle);
        }

        /// <summary>
        /// Draws the specified triangle buffer to the back buffer.
        /// </summary>
        /// <param name="buffer">The triangle buffer to draw.</param>
        /// <param name="firstIndex">The first index of the buffer to draw from.</param>
        /// <param name="lastIndex">The last index of the buffer to draw from.</param>
        /// <param name="image">The image to texture map to the triangle buffer.</param>
        /// <param name="transform">The transformation to apply.</param>
        public override void DrawTriangleBuffer(TriangleBuffer buffer, int firstIndex, 
            int lastIndex, Image image, ITransform transform)
        {
            // Pending triangles are drawn first so they keep their order relative to this buffer.
            flushCurBatch();
            // A copy of the batcher's state is handed on so the forwarded draw uses the same state
            // as batched triangles would, and a later change made to State in place still ends the
            // next batch.
            ren.State = State.Clone();
            ren.DrawTriangleBuffer(buffer, firstIndex, lastIndex, image, transform);
        }

        /// <summary>
        /// Draws a 1 pixel-wide line with the specified vertices.
        /// </summary>
        /// <param name="start">The start of the line.</param>
        /// <param name="end">The end of the line.</param>
        /// <param name="image">The image to draw as the line.</param>
        /// <param name="transform">The transformation to apply.</param>
        public override void DrawLine(Vertex start, Vertex end, Image image, ITransform transform)
        {
            // Flush, then pass the state on, as for triangle buffers, so draw order and state stay
            // in step.
            flushCurBatch();
            ren.State = State.Clone();
            ren.DrawLine(start, end, image, transform);
        }

        /// <summary>
        /// Draws the specified object to the back buffer.
        /// </summary>
        /// <param name="obj">The object to draw.</param>
        public override void DrawObject(IRenderable obj)
        {
            // Objects are drawn directly, after the pending triangles.
            flushCurBatch();
            ren.State = State.Clone();
            ren.DrawObject(obj);
        }

        /// <summary>
        /// Clears the back buffer and z-buffer with the specified colors.
        /// </summary>
        /// <param name="backBufferColor">The color to clear the back buffer with.</param>
        /// <param name="zBufferDepth">The z-distance to clear the z-buffer with.</param>
        public override void Clear(System.Drawing.Color backBufferColor, float zBufferDepth)
        {
            // Pending triangles are drawn before the clear; otherwise they would land after it.
            flushCurBatch();
            ren.State = State.Clone();
            ren.Clear(backBufferColor, zBufferDepth);
        }

        /// <summary>
        /// Clears the back buffer with the specified color.
        /// </summary>
        /// <param name="backBufferColor">The color to clear the back buffer with.</param>
        public override void ClearBackBuffer(System.Drawing.Color backBufferColor)
        {
            flushCurBatch();
            ren.State = State.Clone();
            ren.ClearBackBuffer(backBufferColor);
        }

        /// <summary>
        /// Clears the z-buffer with the specified distance.
        /// </summary>
        /// <param name="zBufferDepth">The z-distance to clear the z-buffer with.</param>
        public override void ClearZBuffer(float zBufferDepth)
        {
            flushCurBatch();
            ren.State = State.Clone();
            ren.ClearZBuffer(zBufferDepth);
        }

        /// <summary>
        /// Gets the next renderer in the renderer chain being used.
        /// </summary>
        /// <value>The next renderer in the renderer chain being used.</value>
        public override IRenderer NextRenderer
        {
            // The renderer this batcher forwards to.
            get { return ren; }
        }

        /// <summary>
        /// Gets the Renderer interface from which the renderer is being drawn to.
        /// </summary>
        /// <value>the Renderer interface from which the renderer is being drawn to.</value>
        public override Display Display
        {
            // The batcher has no display of its own and reports the one at the end of the chain.
            get { return ren.Display; }
        }
        #endregion

        /// <summary>
        /// This method is used by Flush() to flush the renderer.
        /// </summary>
        /// <remarks>It is implemented such that it only flushes the cached batches.</remarks>
        protected override void flush()
        {
        	// Draws what remains, then starts refilling from the first batch, so earlier batches
        	// are reused on the next frame.
        	flushCurBatch();

            // Reset even when nothing was drawn; the batches already emptied by flushCurBatch are
            // reused from the start.
            curBatch = 0;
        }

        /// <summary>
        /// Gets the current batch from the batch collection.
        /// </summary>
        private TriangleBatch getCurBatch()
        {
            // The cast relies on batches holding only TriangleBatch objects; curBatch must be less
            // than batches.Count.
            return (TriangleBatch)batches[curBatch];
        }

        /// <summary>
        /// Flushes the batch we are on if it's incompatible so that we can build
        /// up another batch.
        /// </summary>
        private void handleBatchIncompatibility(Image image, ITransform transform)
        {
            // Images are compared by reference, so two Image objects for the same file still start
            // a new batch.
            bool incompatible_image = curImage != image;
            // The transform is compared with Equals; a triangle batch is drawn with a single
            // matrix, so a changed transform ends the batch.
            bool incompatible_matrix = !transform.Equals(curTransform);
            // The state is compared with the state last handed to ren, so a change made with
            // PushState or State also ends the batch.
            bool incompatible_state = !State.Equals(ren.State);

            if (incompatible_image || incompatible_matrix || incompatible_state)
            {
                // The old batch is drawn with the old image and transform before they are
                // replaced.
                flushCurBatch();

                // Set the image
                curImage = image;
                // Set the matrix
                curTransform = transform;

                // A clone is stored so later changes to the batcher's live State still differ from
                // ren.State and are detected.
                ren.State = State.Clone();
            }
        }

        /// <summary>
        /// Flushes the current batch if it has triangles, and clears it, and continues
        /// to the next available batch.
        /// </summary>
        private void flushCurBatch()
        {
            // An empty batch is neither drawn nor skipped, so repeated flushes do not advance
            // curBatch past unused batches.
            if (curBatch < batches.Count && getCurBatch().NumTriangles > 0)
            {
                // Draw the batch
                getCurBatch().Draw(curImage, curTransform.GetMatrix());

                // Clear the batch
                getCurBatch().Clear();

                // Move to the next batch in the array, whether there is one or not
                curBatch++;
            }
        }
    }
}
