/*
 * Indexes rectangle-shaped objects in a binary tree that halves a region again and again, so that
 * queries visit only the nodes near the query. BspTree sizes the tree from the region and a cell
 * size, and the whole node structure is built once in its constructor; after that only the nodes'
 * object lists change. Each query hands one ArrayList down through BspNode's recursion, which
 * appends matches, and the list is then copied into an IBspObject array. Objects are placed by
 * their Position at the time they are added, and Clear empties every list but keeps the nodes.
 */
using System;
using System.Collections;
using System.Drawing;

using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;

namespace TalteLin.Halfling.Game {
	internal class BspNode {
		private RectF region;
		private BspNode child1;
		private BspNode child2;
		private int level;
				
		/// <summary>
		/// Objects that no child region fully contains, plus every object at a leaf.
		/// </summary>
		private ArrayList objects = new ArrayList();
		
		public BspNode(RectF region, int numLevels) {
			this.region = region;
			this.level = numLevels;
			
			// Halves the longer side, with height winning ties: a 100 by 60 region splits at x 50
			// into two 50 by 60 halves, and each of those then splits at y 30.
			if (numLevels > 0) {
				if (region.Height >= region.Width) {
					float divLine = (region.Top + region.Bottom) / 2;
				
					this.child1 = new BspNode(RectF.FromLTRB(region.Left, region.Top, region.Right, divLine), numLevels - 1);
					this.child2 = new BspNode(RectF.FromLTRB(region.Left, divLine, region.Right, region.Bottom), numLevels - 1);
				}
				else {
					float divLine = (region.Left + region.Right) / 2;
					
					this.child1 = new BspNode(RectF.FromLTRB(region.Left, region.Top, divLine, region.Bottom), numLevels - 1);
					this.child2 = new BspNode(RectF.FromLTRB(divLine, region.Top, region.Right, region.Bottom), numLevels - 1);
				}
			}
		}
		
		public void AddObject(IBspObject obj) {
			// Descends into the first child that holds the whole Position; an object lying across
			// the dividing line stays in this node's own list.
			if (this.level > 0) {
				if (this.child1.region.Contains(obj.Position))
					this.child1.AddObject(obj);
				else if (this.child2.region.Contains(obj.Position))
					this.child2.AddObject(obj);
				else
					this.objects.Add(obj);
			}
			else
				this.objects.Add(obj);
		}
		
		public void RemoveObject(IBspObject obj) {
			// Takes the same path AddObject took, which depends only on Position, so an object
			// whose Position has changed since it was added may be looked for in a node that does
			// not hold it.
			if (this.level > 0) {
				if (this.child1.region.Contains(obj.Position))
					this.child1.RemoveObject(obj);
				else if (this.child2.region.Contains(obj.Position))
					this.child2.RemoveObject(obj);
				else
					this.objects.Remove(obj);
			}
			else
				this.objects.Remove(obj);
		}
		
		public bool Contains(IBspObject obj) {
			if (this.level > 0) {
				if (this.child1.region.Contains(obj.Position))
					return this.child1.Contains(obj);
				else if (this.child2.region.Contains(obj.Position))
					return this.child2.Contains(obj);
				else
					return this.objects.Contains(obj);
			}
			else
				return this.objects.Contains(obj);
		}
		
		public void FindAt(RectF pos, ArrayList found) {
			// An object whose Position equals pos was placed by this same descent, so only the
			// list of the node where the descent stops is scanned, with an exact equality test.
			if (this.level > 0) {
				if (this.child1.region.Contains(pos))
					this.child1.FindAt(pos, found);
				else if (this.child2.region.Contains(pos))
					this.child2.FindAt(pos, found);
				else {
					foreach (IBspObject obj in this.objects) {
						if (obj.Position == pos)
							found.Add(obj);
					}
				}
			}
			else {
				foreach (IBspObject obj in this.objects) {
					if (obj.Position == pos)
						found.Add(obj);
				}
			}
		}
		
		public void FindWithin(RectF area, ArrayList found) {
			// Both children may be visited, and this node's own list is scanned at every level,
			// because objects that cross a dividing line are stored above the leaves.
			if (this.level > 0) {
				if (this.child1.region.IntersectsWith(area))
					this.child1.FindWithin(area, found);
				if (this.child2.region.IntersectsWith(area))
					this.child2.FindWithin(area, found);
			}
			foreach (IBspObject obj in this.objects) {
				if (area.Contains(obj.Position))
					found.Add(obj);
			}
		}
		
		public void FindContains(RectF area, ArrayList found) {
			// At most one child can hold all of area, so the search follows a single path and
			// checks each node's own list on the way.
			if (this.level > 0) {
				if (this.child1.region.Contains(area))
					this.child1.FindContains(area, found);
				else if (this.child2.region.Contains(area))
					this.child2.FindContains(area, found);
			}
			foreach (IBspObject obj in this.objects) {
				if (obj.Position.Contains(area))
					found.Add(obj);
			}
		}
		
		public void FindIntersectsWith(RectF area, ArrayList found) {
			if (this.level > 0) {
				if (this.child1.region.IntersectsWith(area))
					this.child1.FindIntersectsWith(area, found);
				if (this.child2.region.IntersectsWith(area))
					this.child2.FindIntersectsWith(area, found);
			}
			foreach (IBspObject obj in this.objects) {
				if (area.IntersectsWith(obj.Position))
					found.Add(obj);
			}
		}
		
		public void FindInRange(Vector2D loc, float range, ArrayList found) {
			if (this.level > 0) {
				// Prunes a child only by its distance from loc along the split axis: for a region
				// from y 0 to 100 split at 50, loc.Y 80 with range 20 gives 80 - 50 = 30 for the
				// first child, which is skipped, and 50 - 80 = -30 for the second, which is
				// visited.
				if (this.region.Height >= this.region.Width) {
					if (loc.Y - this.child1.region.Bottom <= range)
						this.child1.FindInRange(loc, range, found);
					
					if (this.child2.region.Top - loc.Y <= range)
						this.child2.FindInRange(loc, range, found);
				}
				else {
					if (loc.X - this.child1.region.Right <= range)
						this.child1.FindInRange(loc, range, found);
					
					if (this.child2.region.Left - loc.X <= range)
						this.child2.FindInRange(loc, range, found);
				}
			}
			
			foreach (IBspObject obj in this.objects) {
				// Distance is measured to the centre of each Position, not to its nearest edge.
				if ((loc - (Vector2D)obj.Position.Center).Magnitude <= range)
					found.Add(obj);
			}
		}
		
		public void Clear() {
			this.objects.Clear();
			
			if (this.level > 0) {
				this.child1.Clear();
				this.child2.Clear();
			}
		}
	}
	
	public class BspTree {
		private BspNode root;
		private RectF region;
		private int numLevels;
		
		public BspTree(RectF region, SizeF cellSize) {
			this.region = region;
			this.numLevels = BspTree.calcNumBspLevels(region.Size, cellSize);
			
			// The root gets one level fewer than calcNumBspLevels returns.
			this.root = new BspNode(region, this.numLevels - 1);
		}
		
		public void AddObject(IBspObject obj) {
			this.root.AddObject(obj);
		}
		
		public void RemoveObject(IBspObject obj) {
			this.root.RemoveObject(obj);
		}
		
		public bool Contains(IBspObject obj) {
			return this.root.Contains(obj);
		}
		
		public IBspObject[] FindAt(RectF pos) {
			ArrayList found = new ArrayList();
			
			this.root.FindAt(pos, found);
			
			return (IBspObject[])found.ToArray(typeof(IBspObject));
		}
		
		public IBspObject[] FindWithin(RectF area) {
			ArrayList found = new ArrayList();
			
			this.root.FindWithin(area, found);
			
			return (IBspObject[])found.ToArray(typeof(IBspObject));
		}
		
		public IBspObject[] FindContains(RectF area) {
			ArrayList found = new ArrayList();
			
			this.root.FindContains(area, found);
			
			return (IBspObject[])found.ToArray(typeof(IBspObject));
		}
		
		public IBspObject[] FindIntersectsWith(RectF area) {
			ArrayList found = new ArrayList();
			
			this.root.FindIntersectsWith(area, found);
			
			return (IBspObject[])found.ToArray(typeof(IBspObject));
		}
		
		public IBspObject[] FindInRange(Vector2D loc, float range) {
			ArrayList found = new ArrayList();
			
			this.root.FindInRange(loc, range, found);
			
			return (IBspObject[])found.ToArray(typeof(IBspObject));
		}
		
		public void Clear() {
			this.root.Clear();
		}
		
		/// <summary>
		/// Adds the rounded base-2 logarithms of how many cells fit across each side: 1024 by 512
		/// with 64 by 64 cells gives 4 + 3 = 7, and with the root at level 6 the leaves are 128 by
		/// 64, two cells each.
		/// </summary>
		private static int calcNumBspLevels(SizeF playingFieldSize, SizeF cellSize) {
			return (int)(Math.Log(playingFieldSize.Width / cellSize.Width, 2) + 0.5) + (int)(Math.Log(playingFieldSize.Height / cellSize.Height, 2) + 0.5);
		}
	}
}
