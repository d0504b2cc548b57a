/*
 * Builds and batches textured triangles. Triangle holds three vertices with XML support.
 * FromQuadTL and FromQuadBR each emit one half of a rectangle, which may be skewed by bend offsets
 * and rotated about a point given as a fraction of the rectangle's size. TriangleBatch collects
 * triangles into a buffer created by the renderer's display, grows it as needed, and passes a
 * range of triangles to the renderer with an image and transform. Clear resets the count, so the
 * buffer is refilled from the start.
 */
using System;
using System.Drawing;
using System.Xml;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Utilities;
using TalteLin.Utilities.Xml;

using ManagedMath = System.Math;
using Math = TalteLin.Halfling.Utilities.Math;

namespace TalteLin.Halfling.Graphics {
	// A basic triangle structure used in the TriangleBatch below.
	public struct Triangle {
		public Vertex V1;
		public Vertex V2;
		public Vertex V3;

		public void ToXml(XmlDataWriter writer, XmlNode node) {
			xmlWrite(writer, node, this);
		}
		/// <summary>
		/// Emits the top-left, top-right and bottom-left corners. xBend shifts top-left and
		/// top-right along X, and yBend shifts top-left and bottom-left along Y. Depth becomes
		/// every vertex's Z, and texture coordinates take the matching sourceRect corners,
		/// untouched by bend or rotation.
		/// </summary>
		public static Triangle FromQuadTL(RectF rect, float depth, float xBend, float yBend, Angle rot, PointF rotCenter, Color col, RectF sourceRect) {
			Triangle tri = new Triangle();
			PointF p = new PointF();
			// rotCenter is relative: (0.5, 0.5) on a rect at (10, 20) sized 100x50 gives a pivot
			// of (60, 45).
			PointF absRotCenter = new PointF(rect.Left + rect.Width * rotCenter.X, rect.Top + rect.Height * rotCenter.Y);

			p.X = rect.Left + xBend;
			p.Y = rect.Top + yBend;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V1.Pos.X = p.X;
			tri.V1.Pos.Y = p.Y;
			tri.V1.Pos.Z = depth;
			tri.V1.Col = col;
			tri.V1.Tex.X = sourceRect.Left;
			tri.V1.Tex.Y = sourceRect.Top;

			p.X = rect.Right + xBend;
			p.Y = rect.Top;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V2.Pos.X = p.X;
			tri.V2.Pos.Y = p.Y;
			tri.V2.Pos.Z = depth;
			tri.V2.Col = col;
			tri.V2.Tex.X = sourceRect.Right;
			tri.V2.Tex.Y = sourceRect.Top;

			p.X = rect.Left;
			p.Y = rect.Bottom + yBend;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V3.Pos.X = p.X;
			tri.V3.Pos.Y = p.Y;
			tri.V3.Pos.Z = depth;
			tri.V3.Col = col;
			tri.V3.Tex.X = sourceRect.Left;
			tri.V3.Tex.Y = sourceRect.Bottom;

			return tri;
		}
		/// <summary>
		/// Emits top-right, bottom-right and bottom-left. The shared top-right and bottom-left
		/// corners get the same bend as in FromQuadTL, so both halves meet along the diagonal,
		/// while bottom-right is never bent.
		/// </summary>
		public static Triangle FromQuadBR(RectF rect, float depth, float xBend, float yBend, Angle rot, PointF rotCenter, Color col, RectF sourceRect) {
			Triangle tri = new Triangle();
			PointF p = new PointF();
			PointF absRotCenter = new PointF(rect.Left + rect.Width * rotCenter.X, rect.Top + rect.Height * rotCenter.Y);

			p.X = rect.Right + xBend;
			p.Y = rect.Top;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V1.Pos.X = p.X;
			tri.V1.Pos.Y = p.Y;
			tri.V1.Pos.Z = depth;
			tri.V1.Col = col;
			tri.V1.Tex.X = sourceRect.Right;
			tri.V1.Tex.Y = sourceRect.Top;

			p.X = rect.Right;
			p.Y = rect.Bottom;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V2.Pos.X = p.X;
			tri.V2.Pos.Y = p.Y;
			tri.V2.Pos.Z = depth;
			tri.V2.Col = col;
			tri.V2.Tex.X = sourceRect.Right;
			tri.V2.Tex.Y = sourceRect.Bottom;

			p.X = rect.Left;
			p.Y = rect.Bottom + yBend;
			rotatePoint(ref p, absRotCenter, rot);
			tri.V3.Pos.X = p.X;
			tri.V3.Pos.Y = p.Y;
			tri.V3.Pos.Z = depth;
			tri.V3.Col = col;
			tri.V3.Tex.X = sourceRect.Left;
			tri.V3.Tex.Y = sourceRect.Bottom;

			return tri;
		}
		public static Triangle FromXml(XmlDataReader reader, XmlNode node) {
			return (Triangle)xmlRead(reader, node, typeof(Triangle));
		}
		public static XmlObjectReader XmlObjectReader {
			get {
				XmlObjectReader xor = new XmlObjectReader();
				xor.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				xor.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return xor;
			}
		}
		public static XmlObjectWriter XmlObjectWriter {
			get {
				XmlObjectWriter xow = new XmlObjectWriter();
				xow.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheck);
				xow.WriteToXml += new WriterNodeObjectDelegate(xmlWrite);
				return xow;
			}
		}
		/// <summary>
		/// Converts p to a distance and angle about center, subtracts rot and converts back, taking
		/// X from the sine and Y from the cosine; a zero angle leaves p as it is.
		/// </summary>
		private static void rotatePoint(ref PointF p, PointF center, Angle rot) {
			if((float)rot == 0) {
				return;
			}
			float len = (float)Math.PointsToLength(p, center);
			double ang = (double)Math.PointsToAngle(center, p);

			p.X = center.X + (float)(len * ManagedMath.Sin(ang - (double)rot));
			p.Y = center.Y + (float)(len * ManagedMath.Cos(ang - (double)rot));
		}
		private static bool xmlCheck(Type t, XmlDataReader reader) {
			return t == typeof(Triangle);
		}
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) {
			return new Triangle {
				V1 = (Vertex)r.ReadObject(n, "V1", typeof(Vertex)),
				V2 = (Vertex)r.ReadObject(n, "V2", typeof(Vertex)),
				V3 = (Vertex)r.ReadObject(n, "V3", typeof(Vertex))
			};
		}
		private static bool xmlCheck(Type t, XmlDataWriter writer) {
			return t == typeof(Triangle);
		}
		private static void xmlWrite(XmlDataWriter w, XmlNode n, object o) {
			Triangle tri = (Triangle)o;
			n.RemoveAll();

			w.WriteObject(n, "V1", tri.V1);
			w.WriteObject(n, "V2", tri.V2);
			w.WriteObject(n, "V3", tri.V3);
		}
	}

	// A structure for holding a list of triangles that
	// will be drawn later
	public class TriangleBatch {
		// Private constants & members.
		private const int initBatchSize = 25;
		private const float bufferResizeRatio = 1.5f;	// If the buffer overflows, resize it

		private IRenderer ren;
		private TriangleBuffer buf;
		private int numTriangles = 0;

		// Public members.
		public TriangleBatch(IRenderer ren) {
			this.ren = ren;
			buf = ren.Display.CreateTriangleBuffer(initBatchSize);
		}
		public TriangleBatch(IRenderer ren, int initialCapacity) {
			this.ren = ren;
			buf = ren.Display.CreateTriangleBuffer(initialCapacity);
		}

		// Adds the given triangle to this batch.
		public void AddTriangle(Triangle triangle) {
			// Growth is 1.5 times one past the count: a full buffer of 25 grows to (25 + 1) * 1.5
			// = 39.
			if(numTriangles >= buf.Size) {
				buf.Size = (int)((numTriangles + 1) * bufferResizeRatio);
			}
			buf.WriteTriangle(numTriangles, triangle);
			numTriangles++;
		}

		public void Draw(Image image, Matrix transform) {
			// Indices are inclusive, so the whole batch runs from 0 to numTriangles - 1.
			Draw(0, numTriangles - 1, image, transform);
		}

		public void Draw(int firstIndex, int lastIndex, Image image, Matrix transform) {
			// An empty batch returns before the renderer is called, which also covers the -1 last
			// index passed by the full-batch overload.
			if(numTriangles == 0) return;
			ren.DrawTriangleBuffer(buf, firstIndex, lastIndex, image, transform);
		}
		public void Clear() {
			// The buffer keeps its size, and later AddTriangle calls write from index 0 again.
			numTriangles = 0;
		}

		// Accessors.
		public int NumTriangles {
			get { return numTriangles; }
		}
	}
}
