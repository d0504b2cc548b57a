/*
 * Keeps a list of units and a BspTree index of their positions, rebuilds the index on every
 * update, and draws the units found near the screen. UnitManager.Update clears and refills the
 * tree from the current units, then updates each unit, and finally removes the units queued by
 * KillUnit. Draw and FindInRect query that tree. Each Unit draws through its UnitType, which picks
 * an animation frame from the timer plus the unit's own offset. UnitType also reads and writes its
 * animation through XML object reader and writer hooks.
 */
using System;

using TalteLin.Halfling.Animation;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Game {
	public class Unit : IUnit {
		protected IUnitSettingsProvider usp;
		
		protected UnitType type;
		
		protected int timeOffset;
		
		/// <summary>
		/// Position reports the interpolated rectangle's Value, while Draw uses Interpolate().
		/// </summary>
		protected TerpRectF pos;
		
		public Unit(IUnitSettingsProvider usp, RectF pos, UnitType type) {
			this.usp = usp;
			this.pos = new TerpRectF(this.usp.Interpolator, pos);
			this.type = type;
			// Shifts this unit's animation time, so units of one type can show different frames at
			// the same moment.
			this.timeOffset = type.GetRandomTimeOffset();
		}
		
		public virtual void Update() {}
		
		public virtual void Draw() {
			this.type.DrawDynamic(this.pos.Interpolate(), this.usp.Timer.Time + this.timeOffset, 0.0f);
		}
		
		public virtual RectF Position {
			get {
				return this.pos.Value;
			}
		}
		
		public virtual UnitType Type {
			get {
				return this.type;
			}
		}
	}
	
	public class UnitManager : IRenderable {
		protected IUnitSettingsProvider usp;
		
		protected BspTree bsp;
		
		protected System.Collections.ArrayList units = new System.Collections.ArrayList();
		/// <summary>
		/// Units queued by KillUnit. They are removed only after the foreach over units has
		/// finished, because removing from an ArrayList during its enumeration makes the enumerator
		/// throw.
		/// </summary>
		protected System.Collections.ArrayList killList = new System.Collections.ArrayList();
		
		public UnitManager(IUnitSettingsProvider usp, RectF gameRegion, System.Drawing.SizeF cellSize) {
			this.usp = usp;
			this.bsp = new BspTree(gameRegion, cellSize);
		}
		
		public virtual void AddUnit(IUnit u) {
			// The unit enters the tree only at the next Update, so FindInRect and Draw miss it
			// until then.
			units.Add(u);
		}
		
		public virtual void RemoveUnit(IUnit u) {
			units.Remove(u);
			bsp.RemoveObject(u);
		}
		
		public virtual void KillUnit(IUnit u) {
			killList.Add(u);
		}
		
		public virtual bool Contains(IUnit u) {
			return units.Contains(u);
		}
		
		public virtual void Update() {
			// The tree is refilled before updateUnits runs, so until the next Update it holds the
			// positions units had before their own Update calls.
			bsp.Clear();
			
			foreach (IUnit u in units)
				bsp.AddObject(u);
			
			updateUnits();
			killUnits();
		}
		
		public virtual void Draw() {
			drawUnits(findOnScreen(usp.LargestUnitSize));
		}
		
		public IUnit[] FindInRect(RectF r) {
			// Matches any unit whose Position overlaps r, using the tree as it was filled at the
			// last Update.
			IBspObject[] bspUnits = bsp.FindIntersectsWith(r);
			IUnit[] theUnits = new IUnit[bspUnits.Length];
			
			for (int i = 0; i < bspUnits.Length; i++)
				theUnits[i] = (IUnit)bspUnits[i];
			
			return theUnits;
		}
		
		public IUnit[] Units {
			get {
				return (IUnit[])units.ToArray(typeof(IUnit));
			}
		}
		
		protected virtual IBspObject[] findOnScreen(System.Drawing.SizeF largestUnitSize) {
			Vector2D upperLeft = (Vector2D)usp.Renderer.UntransformVector(new Vector2D(0, 0), Matrix.Identity);
			
			Vector2D lowerRight = (Vector2D)usp.Renderer.UntransformVector(new Vector2D(usp.Renderer.Display.ScreenSize.Width, usp.Renderer.Display.ScreenSize.Height), Matrix.Identity);
				
			RectF testRegion = new RectF();
				
			testRegion.Left = upperLeft.X;
			testRegion.Right = lowerRight.X;
			testRegion.Top = upperLeft.Y;
			testRegion.Bottom = lowerRight.Y;
			
			// The visible rectangle is built the same way as TileMap's getDisplayRect and then
			// inflated by LargestUnitSize, so units just past the screen edges are also returned.
			testRegion = RectF.Inflate(testRegion, largestUnitSize.Width, largestUnitSize.Height);
			
			return bsp.FindIntersectsWith(testRegion);
		}
		
		protected virtual void updateUnits() {
			foreach (IUnit u in units)
				u.Update();
		}
		
		protected virtual void killUnits() {
			foreach (IUnit u in killList)
				RemoveUnit(u);
			killList.Clear();
		}
		
		protected virtual void drawUnits(IBspObject[] drawnUnits) {
			foreach (IBspObject o in drawnUnits) {
				IUnit u = (IUnit)o;
				u.Draw();
			}
		}
	}
	
	public class UnitType {
		protected IUnitSettingsProvider usp;
		
		protected AnimatedPicture anim;
		
		public UnitType(IUnitSettingsProvider usp, AnimatedPicture anim) {
			this.usp = usp;
			this.anim = anim;
		}
		
		public void ToXml(XmlDataWriter writer, System.Xml.XmlNode node) {
			xmlWrite(writer, node, this);
		}
		
		public virtual void DrawDynamic(RectF pos, int animTime, Angle rot) {
			Picture pic = this.anim.GetPictureFromTime(animTime);
			
			this.usp.Renderer.DrawQuad(pos, 0f, 0f, 0f, rot, new System.Drawing.PointF(0.5f, 0.5f), pic, Matrix.Identity);
		}
		
		public virtual int GetRandomTimeOffset() {
			// Rolls within one full animation cycle: an Interval of 100 with 4 pictures gives
			// Roll(0, 399).
			return Rand.Default.Roll(0, this.anim.Interval * this.anim.Pictures.Length - 1);
		}
		
		public static UnitType FromXml(IUnitSettingsProvider usp, XmlDataReader reader, System.Xml.XmlNode node) {
			AnimatedPicture anim = (AnimatedPicture)reader.ReadObject(node, "Animation", typeof(AnimatedPicture));
			
			return new UnitType(usp, anim);
		}
		
		public static XmlObjectReader GetXmlObjectReader(IUnitSettingsProvider usp) {
			return (new XmlUnitTypeReader(usp)).XmlObjectReader;
		}
		
		public static XmlObjectWriter XmlObjectWriter {
			get {
				XmlObjectWriter writer = new XmlObjectWriter();
				
				writer.CheckTypeMatch += new TalteLin.Utilities.Xml.TypeWriterRetBoolDelegate(xmlCheck);
				writer.WriteToXml += new TalteLin.Utilities.Xml.WriterNodeObjectDelegate(xmlWrite);
				
				return writer;
			}
		}
		
		protected static bool xmlCheck(Type t, XmlDataWriter writer) {
			return (t == typeof(UnitType));
		}
		
		protected static void xmlWrite(XmlDataWriter w, System.Xml.XmlNode n, object o) {
			UnitType ut = (UnitType)o;
			
			// Clears the node and then writes the Animation child, the same child name FromXml
			// reads back.
			n.RemoveAll();
			w.WriteObject(n, "Animation", ut.anim);
		}
	}
}
