namespace TalteLin.Halfling.Graphics
{
    using System.Drawing;

    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// Draws triangles, quads, lines and objects to a display, possibly through a chain of
    /// renderers.
    /// </summary>
    public interface IRenderer
    {
        /// <summary>
        /// Draws the specified triangle to the back buffer.
        /// </summary>
        void DrawTriangle(Triangle triangle, Image image, ITransform transform);

        /// <summary>
        /// Draws the triangles from firstIndex to lastIndex (inclusive) of the buffer.
        /// </summary>
        void DrawTriangleBuffer(TriangleBuffer buffer, int firstIndex, int lastIndex,
            Image image, ITransform transform);

        /// <summary>
        /// Draws the whole triangle buffer.
        /// </summary>
        void DrawTriangleBuffer(TriangleBuffer buffer, Image image, ITransform transform);

        /// <summary>
        /// Draws a 1 pixel-wide line with the specified vertices.
        /// </summary>
        void DrawLine(Vertex start, Vertex end, Image image, ITransform transform);

        /// <summary>
        /// Draws the specified object to the back buffer.
        /// </summary>
        void DrawObject(IRenderable obj);

        /// <summary>
        /// Clears the back buffer and z-buffer with the specified colors.
        /// </summary>
        void Clear(Color backBufferColor, float zBufferDepth);

        /// <summary>
        /// Clears the back buffer with the specified color.
        /// </summary>
        void ClearBackBuffer(Color backBufferColor);

        /// <summary>
        /// Clears the z-buffer with the specified distance.
        /// </summary>
        void ClearZBuffer(float zBufferDepth);

        /// <summary>
        /// Gets the Display at the end of the renderer chain.
        /// </summary>
        Display Display { get; }

        /// <summary>
        /// Gets/sets the state of the renderer.
        /// </summary>
        RenderState State { get; set; }

        /// <summary>
        /// Pushes the state onto the stack and keeps a copy of it as the current state.
        /// </summary>
        void PushState();

        /// <summary>
        /// Pushes the state onto the stack and sets the current state to rs.
        /// </summary>
        void PushState(RenderState rs);

        /// <summary>
        /// Pops the previous state from the stack.
        /// </summary>
        RenderState PopState();

        /// <summary>
        /// Draws whatever is pending.
        /// </summary>
        void Flush();

        /// <summary>
        /// Untransforms a screen vector into world space using the specified transform.
        /// </summary>
        Vector3D UntransformVector(Vector3D v, ITransform transform);

        /// <summary>
        /// Draws a quad with bend and rotation.
        /// </summary>
        void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, Color col, Image image, RectF sourceRect);

        /// <summary>
        /// Draws a quad with bend and rotation through a transform.
        /// </summary>
        void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, Color col, Image image, RectF sourceRect,
            ITransform transform);

        /// <summary>
        /// Draws a picture on a quad with bend and rotation through a transform.
        /// </summary>
        void DrawQuad(RectF rect, float depth, float xBend, float yBend,
            Angle rot, PointF rotCenter, IPicture pic, ITransform transform);

        /// <summary>
        /// Draws the whole image on a quad, colored col.
        /// </summary>
        void DrawQuad(RectF rect, Image image, Color col);

        /// <summary>
        /// Draws the whole image on a quad, colored col, through a transform.
        /// </summary>
        void DrawQuad(RectF rect, Image image, Color col, ITransform transform);

        /// <summary>
        /// Draws the whole image of the picture on a quad.
        /// </summary>
        void DrawQuad(RectF rect, IPicture pic);

        /// <summary>
        /// Draws the whole image of the picture on a quad through a transform.
        /// </summary>
        void DrawQuad(RectF rect, IPicture pic, ITransform transform);
    }
}
