/*
 * Tracks which parts of the display need redrawing, using a binary tree of screen regions built
 * from the display's ScreenSize. AddArea marks every leaf the area touches, and each parent
 * averages its two children. BuildRefreshList turns marked nodes into integer rects, and Reset
 * clears the marks. A new tree is built, with the whole screen marked, on construction and after
 * each display reset, so the first list after either covers the whole screen.
 */
using System.Collections;
using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Graphics {
	public class Refresher {
		private Display dis;
		private int numLevels;

		private RefresherNode root;

		public Refresher(Display dis, int numLevels) {
			this.dis = dis;
			this.numLevels = numLevels;
			createRegions();

			dis.AfterReset += new DisplayDelegate(onAfterReset);
		}

		public void AddArea(RectF area) {
			root.HandleArea(area);
		}
		public Rect[] BuildRefreshList() {
			ArrayList rects = new ArrayList();
			root.BuildRefreshList(rects);
			return (Rect[])rects.ToArray(typeof(Rect));
		}
		public void Reset() {
			root.Reset();
		}

		private void createRegions() {
			RectF totalRect = new RectF(new PointF(0, 0), dis.ScreenSize);
			// The root gets numLevels - 1, so numLevels counts the tree's depth including the
			// leaves at level 0.
			root = new RefresherNode(totalRect, numLevels - 1);

			AddArea(totalRect);
		}
		private void onAfterReset(Display dis) {
			createRegions();
		}
	}

	internal class RefresherNode {
		// 2/3 = 0.66. If a region is at least 2/3 full,
		// it is refreshed as a whole.
		private const float ratioThreshhold = 0.66f;	// 66% full
		private RectF region;
		private RefresherNode child1;
		private RefresherNode child2;

		private int level;
		private float ratio = 0;

		public RefresherNode(RectF region, int numLevels) {
			this.region = region;
			this.level = numLevels;
			// Each split halves the longer side, with height winning ties: an 800x600 region
			// splits into two 400x600 halves, and each of those splits into 400x300 quarters.
			if(numLevels > 0) {
				// More children needed
				if(region.Height >= region.Width) {
					// Create top and bottom
					float midHeight = (region.Top + region.Bottom) / 2;
					child1 = new RefresherNode(RectF.FromLTRB(region.Left, region.Top,    region.Right, midHeight),     numLevels - 1);
					child2 = new RefresherNode(RectF.FromLTRB(region.Left, midHeight,     region.Right, region.Bottom), numLevels - 1);
				} else {
					// Create left and right
					float midWidth = (region.Left + region.Right) / 2;
					child1 = new RefresherNode(RectF.FromLTRB(region.Left, region.Top, midWidth,       region.Bottom), numLevels - 1);
					child2 = new RefresherNode(RectF.FromLTRB(midWidth,    region.Top, region.Right,     region.Bottom), numLevels - 1);
				}
			}
		}

		public void HandleArea(RectF area) {
			if(area.IntersectsWith(this.region)) {
				if(this.level > 0) {
					child1.HandleArea(area);
					child2.HandleArea(area);

					// Children at 1 and 0.5 average 0.75, which passes the threshold, so the
					// parent becomes 1; children at 1 and 0 leave the parent at 0.5.
					ratio = (child1.ratio + child2.ratio) / 2;
					if(ratio >= ratioThreshhold) {
						ratio = 1;
					}
				} else {
					this.ratio = 1;
				}
			}
		}
		public void BuildRefreshList(ArrayList list) {
			if(ratio == 1) {
				list.Add(new Rect((int)region.X, (int)region.Y, (int)region.Width + 1, (int)region.Height + 1));
			} else if(ratio > 0) {
				child1.BuildRefreshList(list);
				child2.BuildRefreshList(list);
			}
		}
		public void Reset() {
			ratio = 0;
			if(level > 0) {
				child1.Reset();
				child2.Reset();
			}
		}

	}
}
