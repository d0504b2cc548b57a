using System;
using TalteLin.Halfling.Graphics;

namespace TalteLin.Halfling.Geometry
{
	/// <summary>
	/// Represents a 4x4 (XxY) transform matrix.
	/// </summary>
	public struct Matrix : ITransform
	{
		#region ITransform Interface Methods
		
		Matrix ITransform.GetMatrix()
		{
			return this;
		}
		
		/// <summary>
		/// Transforms a vector by this matrix.
		/// </summary>
		/// <param name="v">
		/// A <see cref="Vector3D"/> to transform.
		/// </param>
		/// <returns>
		/// A <see cref="Vector3D"/> that has been transformed by this matrix.
		/// </returns>
		public Vector3D TransformVector(Vector3D v)
		{
			Vector3D ret = new Vector3D();
			// The vector is treated as a column vector with an implicit w of 1, so the fourth
			// column supplies translation.
			ret.X = XX * v.X + XY * v.Y + XZ * v.Z + XW * 1;
			ret.Y = YX * v.X + YY * v.Y + YZ * v.Z + YW * 1;
			ret.Z = ZX * v.X + ZY * v.Y + ZZ * v.Z + ZW * 1;
			float w = WX * v.X + WY * v.Y + WZ * v.Z + WW * 1;
			// Only x and y are divided by w; z is left undivided. A w of zero yields infinities or
			// NaN rather than an exception.
			ret.X = ret.X / w;
			ret.Y = ret.Y / w;
			return ret;
		}
		
		/// <summary>
		/// Untransforms a vector by this matrix.
		/// </summary>
		/// <param name="v">
		/// A transformed <see cref="Vector3D"/> to untransform.
		/// </param>
		/// <returns>
		/// The original (untransformed) <see cref="Vector3D"/> that,
		/// when transformed by this <see cref="Matrix"/>, equals
		/// <paramref name="v"/>.
		/// </returns>
		public Vector3D UntransformVector(Vector3D v)
		{
			// The full inverse is computed on every call, so callers that untransform many points
			// with the same matrix pay a cofactor expansion each time. A singular matrix throws.
			return Invert().TransformVector(v);
		}
		
		/// <summary>
		/// Appends a specified <see cref="ITransform">transform</see> to this matrix.
		/// </summary>
		/// <param name="t">
		/// An <see cref="ITransform"/> to append to this <see cref="Matrix"/>.
		/// </param>
		/// <returns>
		/// The value of this matrix post-transformation by <paramref cref="t">t</paramref>.
		/// </returns>
		public Matrix AppendTransform(ITransform t)
		{
			// Premultiplies, so t is applied after the existing transform when vectors are
			// multiplied as columns; appending translate then scale scales the translated point.
			this = t.GetMatrix() * this;
			return this;
		}
		
		/// <summary>
		/// Pushes the specified <see cref="ITransform">transform</see> to this matrix.
		/// </summary>
		/// <param name="t">
		/// An <see cref="ITransform"/> to push onto this <see cref="Matrix"/>.
		/// </param>
		/// <returns>
		/// The value of this <see cref="Matrix"/> pre-transformation by <paramref>t</paramref>.
		/// </returns>
		public Matrix PushTransform(ITransform t)
		{
			// Postmultiplies, so t is applied before the existing transform, the reverse of
			// AppendTransform.
			this = this * t.GetMatrix();
			return this;
		}
		
		#endregion ITransform Interface Methods
		
		#region Data Conversion Methods
		
		/// <summary>
		/// Gets the transposition of this <see cref="Matrix"/>.
		/// </summary>
		/// <returns>
		/// A transposition of this <see cref="Matrix"/>.
		/// </returns>
		public Matrix Transpose()
		{
			return new Matrix(getTranspose(ToArray()));
		}
		
		/// <summary>
		/// Gets the inverse of this <see cref="Matrix"/>.
		/// </summary>
		/// <returns>
		/// An inverse of this <see cref="Matrix"/>.
		/// </returns>
		public Matrix Invert()
		{
			float[,] m = ToArray();
			float[,] inv = new float[4,4];
			float det = Determinant;
			
			// An exact zero test only; near-singular matrices pass and give very large entries.
			if(det == 0)
			{
				throw new HalflingException(this, "Cannot invert this Matrix because its derterminant is 0.");
			}
			
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					float[,] minor = new float[3,3];
					for(int k = 0; k < 3; k++)
					{
						for(int l = 0; l < 3; l++)
						{
							// Builds the minor by skipping row i and column j; index k or l at or
							// beyond the removed index shifts by one.
							minor[k, l] = m[k >= i ? k + 1 : k, l >= j ? l + 1 : l];
						}
					}
					// The cofactor divided by the determinant gives the adjugate entry; the
					// transpose below completes the adjugate, so inverse = adjugate / det.
					inv[i, j] = (getDeterminant(minor) / det * (float)Math.Pow(-1, (i + j)));
				}
			}
			return new Matrix(getTranspose(inv));
		}
		
		/// <summary>
		/// Converts this <see cref="Matrix"/> to a 4x4 dimension-two array of floats.
		/// </summary>
		/// <returns>
		/// A dimension-two 4x4 <see cref="float"/> array of floats.
		/// </returns>
		public float[,] ToArray()
		{
			float[,] array = new float[4, 4];
			array[0, 0] = XX;
			array[0, 1] = XY;
			array[0, 2] = XZ;
			array[0, 3] = XW;
			array[1, 0] = YX;
			array[1, 1] = YY;
			array[1, 2] = YZ;
			array[1, 3] = YW;
			array[2, 0] = ZX;
			array[2, 1] = ZY;
			array[2, 2] = ZZ;
			array[2, 3] = ZW;
			array[3, 0] = WX;
			array[3, 1] = WY;
			array[3, 2] = WZ;
			array[3, 3] = WW;
			return array;
		}
		
		#endregion Data Conversion Methods
		
		#region Indexing Operators
		
		/// <summary>
		/// Gets or sets the value at the specified index.
		/// </summary>
		/// <param name="i">
		/// The first dimension.
		/// </param>
		/// <param name="j">
		/// The second dimension.
		/// </param>
		/// <returns>
		/// If <paramref name="i"/> is not between 0 and 3 inclusive, a <see cref="HalflingException"/> is thrown.
		/// If <paramref name="j"/> is not between 0 and 3 inclusive, a <see cref="HalflingException"/> is thrown.
		/// Otherwise, a <see cref="float"/> containing the value at the the specified index.
		/// </returns>
		public float this[int i, int j]
		{
			get
			{
				switch(i)
				{
					case 0:
						switch(j)
						{
							case 0:
							return XX;
							case 1:
							return XY;
							case 2:
							return XZ;
							case 3:
							return XW;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
					case 1:
						switch(j)
						{
							case 0:
							return YX;
							case 1:
							return YY;
							case 2:
							return YZ;
							case 3:
							return YW;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
					case 2:
						switch(j)
						{
							case 0:
							return ZX;
							case 1:
							return ZY;
							case 2:
							return ZZ;
							case 3:
							return ZW;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
					case 3:
						switch(j)
						{
							case 0:
							return WX;
							case 1:
							return WY;
							case 2:
							return WZ;
							case 3:
							return WW;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
					default:
						throw new HalflingException(this, "Invalid dimension-one array index: " + i);
				}
			}
			set
			{
				switch(i)
				{
					case 0:
						switch(j)
						{
							case 0:
							XX = value;
							break;
							case 1:
							XY = value;
							break;
							case 2:
							XZ = value;
							break;
							case 3:
							XW = value;
							break;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
						break;
					case 1:
						switch(j)
						{
							case 0:
							YX = value;
							break;
							case 1:
							YY = value;
							break;
							case 2:
							YZ = value;
							break;
							case 3:
							YW = value;
							break;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
						break;
					case 2:
						switch(j)
						{
							case 0:
							ZX = value;
							break;
							case 1:
							ZY = value;
							break;
							case 2:
							ZZ = value;
							break;
							case 3:
							ZW = value;
							break;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
						break;
					case 3:
						switch(j)
						{
							case 0:
							WX = value;
							break;
							case 1:
							WY = value;
							break;
							case 2:
							WZ = value;
							break;
							case 3:
							WW = value;
							break;
							default:
							throw new HalflingException(this, "Invalid dimension-two array index: " + j);
						}
						break;
					default:
						throw new HalflingException(this, "Invalid dimension-one array index: " + i);
				}
			}
		}
		
		#endregion Indexing Operators
		
		#region Properties
		
		/// <summary>
		/// Gets the determinant of this <see cref="Matrix"/>.
		/// </summary>
		public float Determinant
		{
			get
			{
				return getDeterminant(ToArray());
			}
		}
		
		#endregion Properties
		
		#region Static Operators
		
		/// <summary>
		/// Sums the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The sum of the specified <see cref="Matrix">Matrices</see>,
		/// <paramref name="m1"/> + <paramref name="m2"/>.
		/// </returns>
		public static Matrix Sum(Matrix m1, Matrix m2)
		{
			float[,] res = new float[4, 4];
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					res[i, j] = m1[i, j] + m2[i, j];
				}
			}
			return new Matrix(res);
		}
		
		
		/// <summary>
		/// Finds the difference between the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The difference between the specified <see cref="Matrix">Matrices</see>,
		/// <paramref name="m1"/> - <paramref name="m2"/>.
		/// </returns>
		public static Matrix Difference(Matrix m1, Matrix m2)
		{
			float[,] res = new float[4, 4];
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					res[i, j] = m1[i, j] - m2[i, j];
				}
			}
			return new Matrix(res);
		}
		
		/// <summary>
		/// Multiplies the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The product of the specified <see cref="Matrix">Matrices</see>,
		/// <paramref name="m1"/> * <paramref name="m2"/>.
		/// </returns>
		public static Matrix Product(Matrix m1, Matrix m2)
		{
			float[,] m1A = m1.ToArray();
			float[,] m2A = m2.ToArray();
			float[,] res = new float[4, 4];
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					// Standard row-by-column product: the entry at row j, column i is row j of m1
					// dotted with column i of m2. It is not commutative, so the order of operands
					// matters.
					res[j, i] = (m1A[j, 0] * m2A[0, i]) + (m1A[j, 1] * m2A[1, i]) + (m1A[j, 2] * m2A[2, i]) + (m1A[j, 3] * m2A[3, i]);
				}
			}
			return new Matrix(res);
		}
		
		/// <summary>
		/// Multiplies each entry of the specified <see cref="Matrix"/> by the specified scalar.
		/// </summary>
		/// <param name="m1">
		/// An Matrix.
		/// </param>
		/// <param name="scalar">
		/// A scalar.
		/// </param>
		/// <returns>
		/// The scalar product of the specified <see cref="Matrix"/>,
		/// <paramref name="m1"/> * <paramref name="scalar"/>.
		/// </returns>
		public static Matrix ScalarProduct(Matrix m1, float scalar)
		{
			float[,] m1A = new float[4, 4];
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					m1A[i, j] = m1[i, j] * scalar;
				}
			}
			return new Matrix(m1A);
		}
		
		/// <summary>
		/// Creates a translation matrix.
		/// </summary>
		/// <param name="x">
		/// The amount to translate on the x-axis.
		/// </param>
		/// <param name="y">
		/// The amount to translate on the y-axis.
		/// </param>
		/// <param name="z">
		/// The amount to translate on the z-axis.
		/// </param>
		/// <returns>
		/// The translation matrix.
		/// </returns>
		public static Matrix Translation(float x, float y, float z)
		{
			return new Matrix(1, 0, 0, x,
			                  0, 1, 0, y,
			                  0, 0, 1, z,
			                  0, 0, 0, 1);
		}
		
		/// <summary>
		/// Creates a translation matrix.
		/// </summary>
		/// <param name="v">
		/// The <see cref="Vector3D"/> containing the translation amounts.
		/// </param>
		/// <returns>
		/// The translation matrix.
		/// </returns>
		public static Matrix Translation(Vector3D v)
		{
			return Translation(v.X, v.Y, v.Z);
		}
		
		/// <summary>
		/// Creates a scaling matrix.
		/// </summary>
		/// <param name="w">
		/// The scale factor on the x-axis.
		/// </param>
		/// <param name="h">
		/// The scale factor on the y-axis.
		/// </param>
		/// <param name="d">
		/// The scale factor on the z-axis.
		/// </param>
		/// <returns>
		/// The scaling matrix.
		/// </returns>
		public static Matrix Scaling(float w, float h, float d)
		{
			return new Matrix(w, 0, 0, 0,
			                  0, h, 0, 0,
			                  0, 0, d, 0,
			                  0, 0, 0, 1);
		}
		
		/// <summary>
		/// Creates a scaling matrix.
		/// </summary>
		/// <param name="v">
		/// The <see cref="Vector3D"/> containing the scaling amounts.
		/// </param>
		/// <returns>
		/// The scaling matrix.
		/// </returns>
		public static Matrix Scaling(Vector3D v)
		{
			return Scaling(v.X, v.Y, v.Z);
		}
		
		/// <summary>
		/// Creates a rotation matrix on the zxy plane.
		/// </summary>
		/// <param name="a">
		/// The angle in radians to rotate.
		/// </param>
		/// <returns>
		/// The rotation matrix.
		/// </returns>
		public static Matrix RotationXY(Angle a)
		{
			return new Matrix((float)Math.Cos(a), -(float)Math.Sin(a), 0, 0,
			                  (float)Math.Sin(a), (float)Math.Cos(a), 0, 0,
			                  0, 0, 1, 0,
			                  0, 0, 0, 1);
		}
		
		/// <summary>
		/// Creates a rotation matrix on the xzy plane.
		/// </summary>
		/// <param name="a">
		/// The angle in radians to rotate.
		/// </param>
		/// <returns>
		/// The rotation matrix.
		/// </returns>
		public static Matrix RotationXZ(Angle a)
		{
			return new Matrix((float)Math.Cos(a), 0, (float)Math.Sin(a), 0,
			                  0, 1, 0, 0,
			                  -(float)Math.Sin(a), 0, (float)Math.Cos(a), 0,
			                  0, 0, 0, 1);
		}
		
		/// <summary>
		/// Creates a rotation matrix on the zyx plane.
		/// </summary>
		/// <param name="a">
		/// The angle in radians to rotate.
		/// </param>
		/// <returns>
		/// The rotation matrix.
		/// </returns>
		public static Matrix RotationYZ(Angle a)
		{
			return new Matrix(1, 0, 0, 0,
			                  0, (float)Math.Cos(a), -(float)Math.Sin(a), 0,
			                  0, (float)Math.Sin(a), (float)Math.Cos(a), 0,
			                  0, 0, 0, 1);
		}
		
		/// <summary>
		/// Creates a rotation matrix.
		/// </summary>
		/// <param name="v">
		/// The <see cref="Vector3D"/> containing the rotation amounts.
		/// </param>
		/// <returns>
		/// The rotation matrix.
		/// </returns>
		public static Matrix Rotation(Vector3D v)
		{
			// With premultiplication, the rotation about x applies first, then y, then z.
			Matrix res = Matrix.Identity;
			res.AppendTransform(RotationYZ((Angle)v.X));
			res.AppendTransform(RotationXZ((Angle)v.Y));
			res.AppendTransform(RotationXY((Angle)v.Z));
			return res;
		}
		
		/// <summary>
		/// Creates a perspective transformation matrix.
		/// </summary>
		/// <param name="d">
		/// The distance to the view plane from the projection point.
		/// For an orthographic projection, specify infinity (positive or negative) for <paramref name="d"/>.
		/// </param>
		/// <returns>
		/// The perspective transformation matrix.
		/// </returns>
		public static Matrix Perspective(float d)
		{
			return new Matrix(1, 0, 0, 0,
			                  0, 1, 0, 0,
			                  0, 0, 1, 0,
			                  0, 0, d == float.PositiveInfinity || d == float.NegativeInfinity ? 0 : 1 / d, 1);
		}
		
		/// <summary>
		/// Creates a transformation matrix.
		/// </summary>
		/// <param name="scaling">
		/// The scaling amounts.
		/// </param>
		/// <param name="rotationCenter">
		/// The rotation center.
		/// </param>
		/// <param name="rotation">
		/// The rotation amounts.
		/// </param>
		/// <param name="translation">
		/// The translations amounts.
		/// </param>
		/// <returns>
		/// The transformation matrix.
		/// </returns>
		public static Matrix Transformation(Vector3D scaling, Vector3D rotationCenter, Vector3D rotation, Vector3D translation)
		{
			Matrix res = Matrix.Identity;
			res.AppendTransform(Scaling(scaling));
			// The rotation is applied about rotationCenter by moving that point to the origin,
			// rotating, then moving it back; the scaling applies before any of this and is not
			// centred.
			res.AppendTransform(Translation(-rotationCenter));
			res.AppendTransform(Rotation(rotation));
			res.AppendTransform(Translation(rotationCenter));
			res.AppendTransform(Translation(translation));
			return res;
		}
		
		/// <summary>
		/// Creates a view transformation matrix.
		/// </summary>
		/// <param name="rotation">
		/// The rotation amounts.
		/// </param>
		/// <param name="translation">
		/// The translation amounts.
		/// </param>
		/// <returns>
		/// The view transformation matrix.
		/// </returns>
		public static Matrix View(Vector3D rotation, Vector3D translation)
		{
			Matrix res = Matrix.Identity;
			// The inverse of a camera placement: translation is undone first, then rotation. The
			// axis order is not reversed, so this is an exact inverse only for a rotation about a
			// single axis.
			res.AppendTransform(Translation(-translation));
			res.AppendTransform(Rotation(-rotation));
			return res;
		}
		
		/// <summary>
		/// Creates a perspective projection matrix.
		/// </summary>
		/// <param name="width">
		/// The view-space projection plane width.
		/// </param>
		/// <param name="height">
		/// The view-space projection plane height.
		/// </param>
		/// <param name="scale">
		/// The scale to apply to the projection surface.
		/// </param>
		/// <param name="depth">
		/// The amount to scale on the z-axis.
		/// </param>
		/// <param name="perspective">
		/// The perspective transform to apply.
		/// </param>
		/// <returns>
		/// The perspective projection matrix.
		/// </returns>
		public static Matrix ProjectionPerspective(float width, float height, float scale, float depth, float perspective)
		{
			Matrix res = Matrix.Identity;
			// The smaller dimension receives the base scale and the larger one is multiplied by
			// the aspect ratio; for example, width 800 and height 600 with scale 1 give y scaled
			// by 1.333.
			if(width > height) res.AppendTransform(Scaling(scale, (width / height) * scale, depth));
			else res.AppendTransform(Scaling((height / width) * scale, scale, depth));
			res.AppendTransform(Perspective(perspective));
			return res;
		}
		
		/// <summary>
		/// Creates an orthogonal projection matrix.
		/// </summary>
		/// <param name="width">
		/// The view-space projection plane width.
		/// </param>
		/// <param name="height">
		/// The view-space projection plane height.
		/// </param>
		/// <param name="depth">
		/// The amound to scale on the z-axis.
		/// </param>
		/// <returns>
		/// The orthogonal projection matrix.
		/// </returns>
		public static Matrix ProjectionOrthogonal(float width, float height, float depth)
		{
			Matrix res = Matrix.Identity;
			// Maps pixel coordinates to [-1, 1] with y flipped. For a width of 800, x = 0 goes to
			// -1 and x = 800 goes to +1; y = 0 goes to +1. Zero width, height or depth gives
			// infinite scale.
			res.AppendTransform(Scaling(1 / (width / 2), -1 / (height / 2), 1 / depth));
			res.AppendTransform(Translation(-1, 1, 0));
			return res;
		}
		
		/// <summary>
		/// Creates an orthogonal projection matrix.
		/// </summary>
		/// <param name="dis">
		/// The <see cref="Display"/> to project.
		/// </param>
		/// <returns>
		/// The orthogonal projection matrix.
		/// </returns>
		public static Matrix ProjectionOrthogonal(Display dis)
		{
			return ProjectionOrthogonal(dis.ScreenSize.Width, dis.ScreenSize.Height, 1);
		}
		
		/// <summary>
		/// Adds the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The value of <see cref="Matrix">Matrices</see>,
		/// <paramref name="m1"/> + <paramref name="m2"/>.
		/// </returns>
		public static Matrix operator +(Matrix m1, Matrix m2)
		{
			return Matrix.Sum(m1, m2);
		}
		
		/// <summary>
		/// Subtracts the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The value of <paramref name="m1"/> - <paramref name="m2"/>.
		/// </returns>
		public static Matrix operator -(Matrix m1, Matrix m2)
		{
			return Matrix.Difference(m1, m2);
		}
		
		/// <summary>
		/// Multiplies the specified <see cref="Matrix">Matrices</see>.
		/// </summary>
		/// <param name="m1">
		/// The first <see cref="Matrix"/> in the equation.
		/// </param>
		/// <param name="m2">
		/// The second <see cref="Matrix"/> in the equation.
		/// </param>
		/// <returns>
		/// The product of the specified <see cref="Matrix">Matrices</see>,
		/// <paramref name="m1"/> * <paramref name="m2"/>.
		/// </returns>
		public static Matrix operator *(Matrix m1, Matrix m2)
		{
			return Matrix.Product(m1, m2);
		}
		
		/// <summary>
		/// Multiplies the specified <see cref="Matrix"/> by a scalar value.
		/// </summary>
		/// <param name="m1">
		/// A <see cref="Matrix"/>.
		/// </param>
		/// <param name="scalar">
		/// A scalar.
		/// </param>
		/// <returns>
		/// The product of the specified <see cref="Matrix"/>,
		/// <paramref name="m1"/> * <paramref name="scalar"/>.
		/// </returns>
		public static Matrix operator *(Matrix m1, float scalar)
		{
			return Matrix.ScalarProduct(m1, scalar);
		}
		
		/// <summary>
		/// Multiplies the specified <see cref="Matrix"/> by a scalar value.
		/// </summary>
		/// <param name="scalar">
		/// A scalar.
		/// </param>
		/// <param name="m1">
		/// A <see cref="Matrix"/>.
		/// </param>
		/// <returns>
		/// The product of the specified <see cref="Matrix"/>,
		/// <paramref name="scalar"/> * <paramref name="m1"/>.
		/// </returns>
		public static Matrix operator *(float scalar, Matrix m1)
		{
			return Matrix.ScalarProduct(m1, scalar);
		}
		
		/// <summary>
		/// Divides the specified <see cref="Matrix"/> by a scalar value.
		/// </summary>
		/// <param name="m1">
		/// A <see cref="Matrix"/>.
		/// </param>
		/// <param name="scalar">
		/// A scalar.
		/// </param>
		/// <returns>
		/// The values of the specified <see cref="Matrix"/>,
		/// <paramref name="m1"/> / <paramref name="scalar"/>.
		/// </returns>
		public static Matrix operator /(Matrix m1, float scalar)
		{
			// Dividing by zero gives infinite or NaN entries and does not throw.
			return Matrix.ScalarProduct(m1, 1 / scalar);
		}
		
		#endregion Static Operators
		
		#region Public/Private Fields
		
		/// <summary>
		/// Gets a <see cref="Matrix"/> representing nothing.
		/// </summary>
		public static readonly Matrix Empty;
		
		/// <summary>
		/// Gets an identity <see cref="Matrix"/>.
		/// </summary>
		public static readonly Matrix Identity = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
		
		/// <summary>
		/// Gets or sets the value of the element in row 0, column 0 of this <see cref="Matrix"/>.
		/// </summary>
		public float XX;
		
		/// <summary>
		/// Gets or sets the value of the element in row 0, column 1 of this <see cref="Matrix"/>.
		/// </summary>
		public float XY;
		
		/// <summary>
		/// Gets or sets the value of the element in row 0, column 2 of this <see cref="Matrix"/>.
		/// </summary>
		public float XZ;
		
		/// <summary>
		/// Gets or sets the value of the element in row 0, column 3 of this <see cref="Matrix"/>.
		/// </summary>
		public float XW;
		
		/// <summary>
		/// Gets or sets the value of the element in row 1, column 0 of this <see cref="Matrix"/>.
		/// </summary>
		public float YX;
		
		/// <summary>
		/// Gets or sets the value of the element in row 1, column 1 of this <see cref="Matrix"/>.
		/// </summary>
		public float YY;
		
		/// <summary>
		/// Gets or sets the value of the element in row 1, column 2 of this <see cref="Matrix"/>.
		/// </summary>
		public float YZ;
		
		/// <summary>
		/// Gets or sets the value of the element in row 1, column 3 of this <see cref="Matrix"/>.
		/// </summary>
		public float YW;
		
		/// <summary>
		/// Gets or sets the value of the element in row 2, column 0 of this <see cref="Matrix"/>.
		/// </summary>
		public float ZX;
		
		/// <summary>
		/// Gets or sets the value of the element in row 2, column 1 of this <see cref="Matrix"/>.
		/// </summary>
		public float ZY;
		
		/// <summary>
		/// Gets or sets the value of the element in row 2, column 2 of this <see cref="Matrix"/>.
		/// </summary>
		public float ZZ;
		
		/// <summary>
		/// Gets or sets the value of the element in row 2, column 3 of this <see cref="Matrix"/>.
		/// </summary>
		public float ZW;
		
		/// <summary>
		/// Gets or sets the value of the element in row 3, column 0 of this <see cref="Matrix"/>.
		/// </summary>
		public float WX;
		
		/// <summary>
		/// Gets or sets the value of the element in row 3, column 1 of this <see cref="Matrix"/>.
		/// </summary>
		public float WY;
		
		/// <summary>
		/// Gets or sets the value of the element in row 3, column 2 of this <see cref="Matrix"/>.
		/// </summary>
		public float WZ;
		
		/// <summary>
		/// Gets or sets the value of the element in row 3, column 3 of this <see cref="Matrix"/>.
		/// </summary>
		public float WW;
		
		#endregion Public/Private Fields
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Matrix"/> class with the specifed
		/// 16 matrix elements.
		/// </summary>
		/// <param name="xx">
		/// The 1st element in the 1st row.
		/// </param>
		/// <param name="xy">
		/// The 2nd element in the 1st row.
		/// </param>
		/// <param name="xz">
		/// The 3rd element in the 1st row.
		/// </param>
		/// <param name="xw">
		/// The 4th element in the 1st row.
		/// </param>
		/// <param name="yx">
		/// The 1st element in the 2nd row.
		/// </param>
		/// <param name="yy">
		/// The 2nd element in the 2nd row.
		/// </param>
		/// <param name="yz">
		/// The 3rd element in the 2nd row.
		/// </param>
		/// <param name="yw">
		/// The 4th element in the 2nd row.
		/// </param>
		/// <param name="zx">
		/// The 1st element in the 3rd row.
		/// </param>
		/// <param name="zy">
		/// The 2nd element in the 3rd row.
		/// </param>
		/// <param name="zz">
		/// The 3rd element in the 3rd row.
		/// </param>
		/// <param name="zw">
		/// The 4th element in the 3rd row.
		/// </param>
		/// <param name="wx">
		/// The 1st element in the 4th row.
		/// </param>
		/// <param name="wy">
		/// The 2nd element in the 4th row.
		/// </param>
		/// <param name="wz">
		/// The 3rd element in the 4th row.
		/// </param>
		/// <param name="ww">
		/// The 4th element in the 4th row.
		/// </param>
		public Matrix(float xx, float xy, float xz, float xw,
		              float yx, float yy, float yz, float yw,
		              float zx, float zy, float zz, float zw,
		              float wx, float wy, float wz, float ww)
		{
			XX = xx;
			XY = xy;
			XZ = xz;
			XW = xw;
			YX = yx;
			YY = yy;
			YZ = yz;
			YW = yw;
			ZX = zx;
			ZY = zy;
			ZZ = zz;
			ZW = zw;
			WX = wx;
			WY = wy;
			WZ = wz;
			WW = ww;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Matrix"/> class using the
		/// specified <see cref="Array"/> of <see cref="float"/>s.
		/// </summary>
		/// <param name="array">
		/// A 4x4 dimension-two array of floats.
		/// </param>
		public Matrix(float[,] array)
		{
			XX = array[0, 0];
			XY = array[0, 1];
			XZ = array[0, 2];
			XW = array[0, 3];
			YX = array[1, 0];
			YY = array[1, 1];
			YZ = array[1, 2];
			YW = array[1, 3];
			ZX = array[2, 0];
			ZY = array[2, 1];
			ZZ = array[2, 2];
			ZW = array[2, 3];
			WX = array[3, 0];
			WY = array[3, 1];
			WZ = array[3, 2];
			WW = array[3, 3];
		}
		#endregion
		
		#region Private Methods
		
		private static float[,] getTranspose(float[,] m)
		{
			// Works for any rectangular array; the result's dimensions are swapped.
			float[,] ret = new float[m.GetLength(1), m.GetLength(0)];
			for(int i = 0; i < m.GetLength(0); i++)
			{
				for(int j = 0; j < m.GetLength(1); j++)
				{
					ret[j, i] = m[i, j];
				}
			}
			return ret;
		}
		
		private static float getDeterminant(float[,] m)
		{
			// Only the first dimension is compared with the second; the sub-minors built below are
			// always square.
			if(m.GetLength(0) != m.GetLength(1))
			{
				throw new HalflingException("Determinants can only be calculated for square matrices.");
			}
			// A 1x1 matrix is the base case of the recursion; an empty 0x0 array would reach the
			// subset allocation with size -1 and throw.
			if(m.GetLength(0) == 1)
			{
				return m[0, 0];
			}
			float[,] subset = new float[m.GetLength(0) - 1, m.GetLength(1) - 1];
			float ret = 0;
			for(int i = 0; i < m.GetLength(1); i++)
			{
				for(int j = 0; j < subset.GetLength(0); j++)
				{
					for(int k = 0; k < subset.GetLength(1); k++)
					{
						// Expands along column 0: the subset drops row i and column 0, and the
						// subset is filled as [row, column] by taking source column j + 1.
						subset[k, j] = m[k >= i ? k + 1 : k, j + 1];
					}
				}
				// The cofactor sign alternates by row: +, -, +, -. The cost grows factorially with
				// size; at 4x4 this means 24 of the 1x1 terms.
				ret += getDeterminant(subset) * m[i, 0] * (float)Math.Pow(-1, i);
			}
			return ret;
		}
		
		#endregion
	}
}
