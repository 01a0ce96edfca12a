/*
 * Stores an axis-aligned box as two corner points and answers geometric queries on it:
 * containment, overlap with spheres and boxes, corners, and the shared part of two boxes. Every
 * query reads m_min and m_max directly, so each one assumes min <= max on every axis. CheckValid
 * tests that rule, and MakeValid restores it after Min or Max were set out of order. Boxes can be
 * built from a Rhino BoundingBox, from a centre and size, or from a point list, and the overlap
 * methods also accept a Rhino BoundingBox, reading its Min, Max, Center and Diagonal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using VectorExtension;
namespace OcT2{
    public class BBox{
		private Point3d m_min;
		private Point3d m_max;
		public Point3d Min {
			get {return m_min;}
			set {m_min = value;}
		}
		public Point3d Max {
			get { return m_max; }
			set { m_max = value; }
		}
		public Point3d Center {
			get { return 0.5 * (m_max + m_min); }
		}
		public Vector3d Extent {
			get { return m_max - m_min; }
		}
		/// <summary>
		/// Point3d is a struct, so both corners stay at the origin and the result is a zero-size
		/// box that still passes CheckValid.
		/// </summary>
		public BBox() {
		}
		public BBox(BoundingBox Box) {
			this.m_min = Box.Min;
			this.m_max = Box.Max;
		}
		/// <summary>
		/// Builds a cube centred on the origin; an extent of 4 gives min (-2,-2,-2) and max
		/// (2,2,2).
		/// </summary>
		public BBox(double extentLenght) {
			double halftLenght = extentLenght * 0.5;
			Vector3d tempVector = new Vector3d(halftLenght, halftLenght, halftLenght);
			this.m_min = new Point3d(-tempVector);
			this.m_max = new Point3d(tempVector);
		}
		public BBox(Point3d min, Point3d max) {
			this.m_min = min;
			this.m_max = max;
		}
		public BBox(Point3d center, double extentLenght) {
			double halftLenght = extentLenght*0.5;
			Vector3d tempVector = new Vector3d(halftLenght,halftLenght,halftLenght);
			this.m_min = center- tempVector ;
			this.m_max = center + tempVector;
		}
		/// <summary>
		/// Unlike the double overload, this takes a separate size on each axis, halved around the
		/// centre.
		/// </summary>
		public BBox(Point3d center, Vector3d extent) {
			Vector3d halfExtent = extent * 0.5;
			m_min = center - halfExtent;
			m_max = center + halfExtent;
		}
		public BBox(List<Point3d> Points) {
			SetBounds(Points);
		}
		// Methods
		public BBox AddPoint(Point3d p) {
			// A point already inside, on the boundary included, leaves the box unchanged, and the
			// same instance is returned either way.
			if (!Contain(p)) {
				m_min = VectorExtension.VectorExtension.Min(m_min, p, m_min);
				m_max = VectorExtension.VectorExtension.Max(m_max, p, m_max);
			}
			return this;
		}
		public bool Contain(Point3d p) {
			// Bounds are inclusive, so a point lying exactly on a face counts as contained.
			if (p.X < m_min.X || p.X > m_max.X) {
				return false;
			}
			else if (p.Y < m_min.Y || p.Y > m_max.Y) {
				return false;
			}
			else if (p.Z < m_min.Z || p.Z > m_max.Z) {
				return false;
			}
			return true;
		}
		public void Inflate(double amount) {
			Inflate(amount, amount, amount);
		}
		public void Inflate(double xAmount,double yAmount,double zAmount) {
			// An invalid box is left as it is; negative amounts shrink the box and can push min
			// past max.
			if (!CheckValid()) { return; }
			m_min.X -= xAmount;
			m_min.Y -= yAmount;
			m_min.Z -= zAmount;
			m_max.X += xAmount;
			m_max.Y += yAmount;
			m_max.Z += zAmount;
		}
		//Gets a corner of the box according to its sign-post.
		public Point3d Corner(bool minX, bool minY, bool minZ) {
			// A true flag takes the min coordinate on that axis, and false takes the max.
			double x = minX ? m_min.X : m_max.X;
			double y = minY ? m_min.Y : m_max.Y;
			double z = minZ ? m_min.Z : m_max.Z;
			return new Point3d(x,y,z);
		}
		public Point3d[] GetCorners() {
			// Indices 0 to 3 go around the min-Z face, and indices 4 to 7 repeat the same X/Y
			// order on the max-Z face.
			return  new Point3d[] { 
				new Point3d(m_min.X ,m_min.Y, m_min.Z),
				new Point3d(m_max.X,m_min.Y, m_min.Z),
				new Point3d(m_max.X, m_max.Y, m_min.Z),
				new Point3d(m_min.X, m_max.Y, m_min.Z), 
				new Point3d(m_min.X, m_min.Y, m_max.Z), 
				new Point3d(m_max.X, m_min.Y, m_max.Z), 
				new Point3d(m_max.X, m_max.Y, m_max.Z), 
				new Point3d(m_min.X, m_max.Y, m_max.Z) };
		}
		// Determines whether or not an box is valid.
		//BBoxes are usually valid after construction,
		//but can become invalid if any of the constituent points are modified directly.
		// True if BBox min<=max on every axis
		public bool CheckValid() {
			if (m_min.X > m_max.X || m_min.Y > m_max.Y || m_min.Z > m_max.Z) { return false; }
			return true;
		}
		// Makes an invalid BBox valid, by swapping minimum and maximum
		// values on each axis which needs it
		public void MakeValid()
		{
			if (!CheckValid())
			{
				Point3d temp = VectorExtension.VectorExtension.Min(m_min, m_min, m_max);
				m_max = VectorExtension.VectorExtension.Max(m_max, m_min, m_max);
				m_min = temp;
			} 
		}
		//Determines whether or not a sphere intersects a box.
		public bool SphereIntersection(Point3d c, double r) {
			double temp;
			double dist2 = 0;

			// Adds the squared gap from c to the box on each axis where c lies outside, which
			// gives the squared distance to the nearest point of the box; a centre inside yields
			// 0. For a box from 0 to 2 and c at (4,1,1), dist2 is 4, so r = 2 just touches and
			// returns true.
			if (c.X < m_min.X) {
				temp = c.X - m_min.X;
				dist2 = temp * temp;
			}
			else if (c.X > m_max.X) {
				temp = c.X - m_max.X;
				dist2 += temp * temp;
			}

			if (c.Y < m_min.Y) {
				temp = c.Y - m_min.Y;
				dist2 += temp * temp;
			}
			else if (c.Y > m_max.Y) {
				temp = c.Y - m_max.Y;
				dist2 += temp * temp;
			}

			if (c.Z < m_min.Z) {
				temp = c.Z - m_min.Z;
				dist2 += temp * temp;
			}
			else if (c.Z > m_max.Z) {
				temp = c.Z - m_max.Z;
				dist2 += temp * temp;
			}

			return dist2 <= r * r;
		}
		//Sets the bounds of the BBox to the minimum and maximum
		//X, Y, and Z values of the designated Points.
		public void SetBounds(List<Point3d> Points) {
			// An empty list throws at Points[0]; the loop starts at 0 and takes the first point
			// again, which changes nothing.
			Point3d min = new Point3d(Points[0]);
			Point3d max = new Point3d(Points[0]);

			for (int i = 0; i < Points.Count; i++) {
				min = VectorExtension.VectorExtension.Min(min, min, Points[i]);
				max = VectorExtension.VectorExtension.Max(max, max, Points[i]);
			}
			this.m_min = min;
			this.m_max = max;
		}
		//Tests if the BBox intersects another box.
		public bool BoxIntersection(BBox box) {
			// The boxes overlap when, on each axis, the gap between centres is at most the sum of
			// the half sizes, and touching faces count. For boxes from 0 to 2 and from 1 to 3, the
			// gap is 1 and the limit is 1 + 1.
			Vector3d dist = box.Center - Center;
			return
				Math.Abs(dist.X) <= Extent.X * 0.5 + box.Extent.X * 0.5 &&
				Math.Abs(dist.Y) <= Extent.Y * 0.5 + box.Extent.Y * 0.5 &&
				Math.Abs(dist.Z) <= Extent.Z * 0.5 + box.Extent.Z * 0.5;
		}
		public bool BoxIntersection(BoundingBox box) {
			Vector3d dist = box.Center - Center;
			return
				Math.Abs(dist.X) <= Extent.X * 0.5 + box.Diagonal.X * 0.5 &&
				Math.Abs(dist.Y) <= Extent.Y * 0.5 + box.Diagonal.Y * 0.5 &&
				Math.Abs(dist.Z) <= Extent.Z * 0.5 + box.Diagonal.Z * 0.5;
		}
		//Gets the common part of two boxes.
		public static BBox CommonBox(BBox box1, BBox box2) {
			// The shared box takes the larger of the two mins and the smaller of the two maxes on
			// each axis; boxes from 0 to 2 and from 1 to 3 give 1 to 2. Disjoint boxes return
			// null, and boxes that only touch give a box that is flat on that axis.
			if (box1.BoxIntersection(box2)) {
				Point3d newMin = new Point3d (
					Math.Max(box2.Min.X, box1.Min.X),
					Math.Max(box2.Min.Y, box1.Min.Y),
					Math.Max(box2.Min.Z, box1.Min.Z));
				Point3d newMax = new Point3d (
					Math.Min(box2.Max.X, box1.Max.X),
					Math.Min(box2.Max.Y, box1.Max.Y),
					Math.Min(box2.Max.Z, box1.Max.Z));
				return new BBox(newMin, newMax);
			}
			return null;
		}
		public static BBox CommonBox(BBox box1, BoundingBox box2) {
			// Follows the same rule as the BBox overload, reading the Rhino box's Min and Max.
			if (box1.BoxIntersection(box2)) {
				Point3d newMin = new Point3d(
					Math.Max(box2.Min.X, box1.Min.X),
					Math.Max(box2.Min.Y, box1.Min.Y),
					Math.Max(box2.Min.Z, box1.Min.Z));
				Point3d newMax = new Point3d(
					Math.Min(box2.Max.X, box1.Max.X),
					Math.Min(box2.Max.Y, box1.Max.Y),
					Math.Min(box2.Max.Z, box1.Max.Z));
				return new BBox(newMin, newMax);
			}
			return null;
		}
		public BBox CommonBox(BBox box) {
			// Matches the static form, with this box in the place of box1.
			if (BoxIntersection(box)) {
				Point3d newMin = new Point3d(
					Math.Max(box.Min.X, Min.X),
					Math.Max(box.Min.Y, Min.Y),
					Math.Max(box.Min.Z, Min.Z));
				Point3d newMax = new Point3d(
					Math.Min(box.Max.X, Max.X),
					Math.Min(box.Max.Y, Max.Y),
					Math.Min(box.Max.Z, Max.Z));
				return new BBox(newMin, newMax);
			}
			return null;
		}
	}
}
