/*
 * Represents a 2D affine transform with the six-element layout of the GDI+ matrix, using row
 * vectors: (x, y) maps to (x*M11 + y*M21 + OffsetX, x*M12 + y*M22 + OffsetY). Each translate,
 * rotate, scale, shear and skew call builds a small matrix and folds it into this one through
 * Multiply. The class's behaviour therefore reduces to that method and its Prepend or Append
 * order. Overloads without an order argument pass Prepend.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;

namespace Obmevel.Graphics
{
	public class Matrix
	{
		private float _m11;
		private float _m12;
		
		private float _m21;
		private float _m22;
		
		private float _offsetX;
		private float _offsetY;
		
		public Matrix() : this(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f)
		{}
		
		/// <summary>
		/// Arguments follow the native Elements order: m11, m12, m21, m22, offsetX, offsetY; the
		/// parameterless constructor passes the identity.
		/// </summary>
		public Matrix(float m11, float m12, float m21, float m22, float offsetX, float offsetY)
		{
			_m11 = m11;
			_m12 = m12;
			_m21 = m21;
			_m22 = m22;
			_offsetX = offsetX;
			_offsetY = offsetY;
		}
		
		/// <summary>
		/// Copies the six values from Elements in that same order.
		/// </summary>
		public Matrix(System.Drawing.Drawing2D.Matrix matrix)
		{
			_m11 = matrix.Elements[0];
			_m12 = matrix.Elements[1];
			_m21 = matrix.Elements[2];
			_m22 = matrix.Elements[3];
			_offsetX = matrix.Elements[4];
			_offsetY = matrix.Elements[5];
		}
		
		public void Reset()
		{
			_m11 = 1.0f;
			_m12 = 0.0f;
			_m21 = 0.0f;
			_m22 = 1.0f;
			_offsetX = 0.0f;
			_offsetY = 0.0f;
		}
		
		public float M11
		{
			get
			{
				return _m11;
			}
			set
			{
				_m11 = value;
			}
		}
		
		public float M12
		{
			get
			{
				return _m12;
			}
			set
			{
				_m12 = value;
			}
		}

		public float M21
		{
			get
			{
				return _m21;
			}
			set
			{
				_m21 = value;
			}
		}
				
		public float M22
		{
			get
			{
				return _m22;
			}
			set
			{
				_m22 = value;
			}
		}
		
		public float OffsetX
		{
			get
			{
				return _offsetX;
			}
			set
			{
				_offsetX = value;
			}
		}

		public float OffsetY
		{
			get
			{
				return _offsetY;
			}
			set
			{
				_offsetY = value;
			}
		}
		
		public static Matrix Identity
		{
			get
			{
				return new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f);
			}
		}
		
		public bool IsIdentity
		{
			get
			{
				// Uses exact float comparison, so a product of rotations that leaves 0.9999999 on
				// the diagonal reports false.
				if(_m11 == 1.0f && _m12 == 0.0f && _m21 == 0.0f && _m22 == 1.0f && _offsetX == 0.0f && _offsetY == 0.0f) {
					return true;
				}
				return false;
			}
		}
		
		public void Multiply(Matrix matrix)
		{
			Multiply(matrix, MatrixOrder.Prepend);
		}
		
		/// <summary>
		/// Computes left × right with the translation row carried along. Append puts this matrix on
		/// the left, so this transform applies first and the argument after. Prepend puts the
		/// argument on the left, so the argument applies first. Example: this is a scale by 2 and
		/// the argument a translation by (3,0); Prepend gives OffsetX = 3*2 = 6, moving (0,0) to
		/// (6,0), while Append gives OffsetX = 0 + 3 = 3.
		/// </summary>
		public void Multiply(Matrix matrix, MatrixOrder order)
		{
			float m11, m12;
			float m21, m22, COFFSETX, COFFSETY;
			float M11, M12;
			float M21, M22, OFFSETX, OFFSETY;
			
			if(matrix == null) {
				throw new ArgumentNullException("matrix");
			}
			
			// All operands are copied into locals before any field is written, so the formulas
			// below never read a half-updated field, even when the argument is this same matrix.
			if(order == MatrixOrder.Append) {
				m11 = _m11;
				m12 = _m12;
				m21 = _m21;
				m22 = _m22;
				COFFSETX = _offsetX;
				COFFSETY = _offsetY;
				M11 = matrix._m11;
				M12 = matrix._m12;
				M21 = matrix._m21;
				M22 = matrix._m22;
				OFFSETX = matrix._offsetX;
				OFFSETY = matrix._offsetY;
			}
			else {
				m11 = matrix._m11;
				m12 = matrix._m12;
				m21 = matrix._m21;
				m22 = matrix._m22;
				COFFSETX = matrix._offsetX;
				COFFSETY = matrix._offsetY;
				M11 = _m11;
				M12 = _m12;
				M21 = _m21;
				M22 = _m22;
				OFFSETX = _offsetX;
				OFFSETY = _offsetY;
			}

			_m11 = m11 * M11 + m12 * M21;
			_m12 = m11 * M12 + m12 * M22;

			_m21 = m21 * M11 + m22 * M21;
			_m22 = m21 * M12 + m22 * M22;

			_offsetX = COFFSETX * M11 + COFFSETY * M21 + OFFSETX;
			_offsetY = COFFSETX * M12 + COFFSETY * M22 + OFFSETY;
		}
		
		public void Translate(float offsetX, float offsetY)
		{
			Translate(offsetX, offsetY, MatrixOrder.Prepend);
		}
		
		public void Translate(float offsetX, float offsetY, MatrixOrder order)
		{
			Matrix matrix;
			
			matrix = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, offsetX, offsetY);
			
			Multiply(matrix, order);
		}
		
		public void Rotate(float angle)
		{
			Rotate(angle, MatrixOrder.Prepend);
		}
		
		public void Rotate(float angle, MatrixOrder order)
		{
			double rad;
			float cos;
			float sin;
			Matrix matrix;
			
			// The angle is converted with Defs.RadianFactor. For a rotation of π/2 radians the
			// matrix is about (0, 1, -1, 0), which maps (1,0) to (0,1).
			rad = angle * Obmevel.Utils.Defs.RadianFactor;
			
			cos = (float) Math.Cos(rad);
			sin = (float) Math.Sin(rad);
			
			matrix = new Matrix(cos, sin, -sin, cos, 0.0f, 0.0f);
			Multiply(matrix, order);
		}
		
		public void RotateAt(float angle, Point center)
		{
			RotateAt(angle, center, MatrixOrder.Prepend);
		}
		
		public void RotateAt(float angle, Point center, MatrixOrder order)
		{
			double rad;
			float cos;
			float sin;
			Matrix mta;
			Matrix mtr;
			Matrix mtb;

			if(center == null) {
				throw new ArgumentNullException("center");
			}
			
			rad = angle * Obmevel.Utils.Defs.RadianFactor;
			
			cos = (float) Math.Cos(rad);
			sin = (float) Math.Sin(rad);
			
			// Moves the center to the origin, rotates, then moves back, each step appended so they
			// apply in that order and the center maps to itself. The combined matrix is then
			// folded into this one with the requested order.
			mta = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, -center.X, -center.Y);
			mtr = new Matrix(cos, sin, -sin, cos, 0.0f, 0.0f);
			mtb = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, center.X, center.Y);

			mta.Multiply(mtr, MatrixOrder.Append);
			mta.Multiply(mtb, MatrixOrder.Append);
			
			Multiply(mta, order);
		}
		
		public void Scale(float scaleX, float scaleY)
		{
			Scale(scaleX, scaleY, MatrixOrder.Prepend);
		}
		
		public void Scale(float scaleX, float scaleY, MatrixOrder order)
		{
			Matrix matrix;
			
			matrix = new Matrix(scaleX, 0.0f, 0.0f, scaleY, 0.0f, 0.0f);
			
			Multiply(matrix, order);
		}
		
		public void ScaleAt(float scaleX, float scaleY, Point center)
		{
			ScaleAt(scaleX, scaleY, center, MatrixOrder.Prepend);
		}
		
		public void ScaleAt(float scaleX, float scaleY, Point center, MatrixOrder order)
		{
			Matrix mta;
			Matrix mts;
			Matrix mtb;
			
			if(center == null) {
				throw new ArgumentNullException("center");
			}
			
			// Uses the same translate, scale, translate chain as RotateAt: with center (10,10) and
			// scale 2, (10,10) stays put and (11,10) goes to (1,0), then (2,0), then (12,10).
			mta = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, -center.X, -center.Y);
			mts = new Matrix(scaleX, 0.0f, 0.0f, scaleY, 0.0f, 0.0f);
			mtb = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, center.X, center.Y);

			mta.Multiply(mts, MatrixOrder.Append);
			mta.Multiply(mtb, MatrixOrder.Append);
			
			Multiply(mta, order);
		}
		
		public void Shear(float shearX, float shearY)
		{
			Shear(shearX, shearY, MatrixOrder.Prepend);
		}
		
		public void Shear(float shearX, float shearY, MatrixOrder order)
		{
			Matrix matrix;
			
			// Shear factors sit off the diagonal: x' = x + y*shearX and y' = x*shearY + y, so
			// (0,1) with shearX 2 becomes (2,1).
			matrix = new Matrix(1.0f, shearY, shearX, 1.0f, 0, 0);
			
			Multiply(matrix, order);
		}
		
		public void ShearAt(float shearX, float shearY, Point center)
		{
			ShearAt(shearX, shearY, center, MatrixOrder.Prepend);
		}
		
		public void ShearAt(float shearX, float shearY, Point center, MatrixOrder order)
		{
			Matrix mta;
			Matrix mts;
			Matrix mtb;
			
			if(center == null) {
				throw new ArgumentNullException("center");
			}
			
			mta = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, -center.X, -center.Y);
			mts = new Matrix(1.0f, shearY, shearX, 1.0f, 0.0f, 0.0f);
			mtb = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, center.X, center.Y);

			mta.Multiply(mts, MatrixOrder.Append);
			mta.Multiply(mtb, MatrixOrder.Append);
			
			Multiply(mta, order);
		}
		
		public void Skew(float skewX, float skewY)
		{
			Skew(skewX, skewY, MatrixOrder.Prepend);
		}
		
		/// <summary>
		/// Works like Shear, but the factors are the tangents of the converted angles, so an angle
		/// whose tangent is 1 shifts x by the full y.
		/// </summary>
		public void Skew(float skewX, float skewY, MatrixOrder order)
		{
			double radX;
			double radY;
			float tanX;
			float tanY;
			Matrix matrix;
			
			radX = skewX * Obmevel.Utils.Defs.RadianFactor;
			radY = skewY * Obmevel.Utils.Defs.RadianFactor;
			
			tanX = (float) Math.Tan(radX);
			tanY = (float) Math.Tan(radY);
			
			matrix = new Matrix(1.0f, tanY, tanX, 1.0f, 0.0f, 0.0f);
			
			Multiply(matrix, order);
		}
		
		public void SkewAt(float skewX, float skewY, Point center)
		{
			SkewAt(skewX, skewY, center, MatrixOrder.Prepend);
		}
		
		public void SkewAt(float skewX, float skewY, Point center, MatrixOrder order)
		{
			double radX;
			double radY;
			float tanX;
			float tanY;
			Matrix mta;
			Matrix mts;
			Matrix mtb;
			
			if(center == null) {
				throw new ArgumentNullException("center");
			}
			
			radX = skewX * Obmevel.Utils.Defs.RadianFactor;
			radY = skewY * Obmevel.Utils.Defs.RadianFactor;
			
			tanX = (float) Math.Tan(radX);
			tanY = (float) Math.Tan(radY);
			
			// Skews about a fixed center, built with the same translate, skew, translate chain as
			// ShearAt.
			mta = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, -center.X, -center.Y);
			mts = new Matrix(1.0f, tanY, tanX, 1.0f, 0.0f, 0.0f);
			mtb = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, center.X, center.Y);

			mta.Multiply(mts, MatrixOrder.Append);
			mta.Multiply(mtb, MatrixOrder.Append);
			
			Multiply(mta, order);
		}
		
		/// <summary>
		/// Applies the row-vector mapping and returns a new Point; the matrix is not changed.
		/// </summary>
		public Point TransformPoint(float x, float y)
		{
			float nx;
			float ny;
			
			nx = x * _m11 + y * _m21 + _offsetX;
			ny = x * _m12 + y * _m22 + _offsetY;
			
			return new Point(nx, ny);
		}
		
		public Point TransformPoint(Point point)
		{
			if(point == null) {
				throw new ArgumentNullException("point");
			}

			return TransformPoint(point.X, point.Y);
		}
		
		/// <summary>
		/// Writes the transformed coordinates back through each element's X and Y setters instead
		/// of creating new points.
		/// </summary>
		public void TransformPoints(Point[] points)
		{
			int count;
			int i;
			
			if(points == null) {
				throw new ArgumentNullException("points");
			}
			count = points.Length;
			
			for(i = 0; i < count; ++i) {
				Point point;
				float nx;
				float ny;
				
				point = points[i];
				nx = point.X * _m11 + point.Y * _m21 + _offsetX;
				ny = point.X * _m12 + point.Y * _m22 + _offsetY;
				
				point.X = nx;
				point.Y = ny;
			}
		}
		
		/// <summary>
		/// Performs the same per-element update over the collection's enumerator, casting each
		/// element to Point.
		/// </summary>
		public void TransformPoints(PointCollection points)
		{
			IEnumerator e;
			
			if(points == null) {
				throw new ArgumentNullException("points");
			}
			
			e = points.GetEnumerator();
			
			while(e.MoveNext())
			{
				Point point;
				float nx;
				float ny;
				
				point = (Point) e.Current;
				
				nx = point.X * _m11 + point.Y * _m21 + _offsetX;
				ny = point.X * _m12 + point.Y * _m22 + _offsetY;
				
				point.X = nx;
				point.Y = ny;
			}
		}
		
		/// <summary>
		/// Passes the six values in the order the native constructor takes, so new
		/// Matrix(m.ToNative()) gives back equal values.
		/// </summary>
		public System.Drawing.Drawing2D.Matrix ToNative()
		{
			return new System.Drawing.Drawing2D.Matrix(_m11, _m12, _m21, _m22, _offsetX, _offsetY);
		}
		
		/// <summary>
		/// Returns an independent copy; later changes to either matrix do not affect the other.
		/// </summary>
		public Matrix Clone()
		{
			return new Matrix(_m11, _m12, _m21, _m22, _offsetX, _offsetY);
		}
	}
}
