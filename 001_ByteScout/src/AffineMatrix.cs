using System;
using System.Drawing.Drawing2D;
using System.Drawing;

/// <summary>
/// Is used to represent a transformation matrix. A transformation matrix specifies how to map coordinates from one coordinate system to another;
/// it is expressed as a 6-element array of numbers
/// </summary>
internal sealed class AffineMatrix
{
	/// <summary>
	/// Initialized the values of the matrix with the default values
	/// </summary>
	public AffineMatrix()
	{
		m_Elements = new double[] { 1, 0, 0, 1, 0, 0 }; 
	}

	/// <summary>
	/// Initialized the Matrix
	/// </summary>
	/// <param name="a">a</param>
	/// <param name="b">b</param>
	/// <param name="c">c</param>
	/// <param name="d">d</param>
	/// <param name="e">e</param>
	/// <param name="f">f</param>
	public AffineMatrix(double a, double b, double c, double d, double e, double f)
	{
		//Set the matrix's members
		m_Elements = new double[]{
			a, b, c, d, e, f
		};
	}

	static double[] Mul(double[] m1, double[] m2)
	{
		// The product uses row-vector order, so Mul(m1, m2) applies m1 first and then m2 to a
		// point. Example: Mul(scale 2, translate 5,0) maps x = 1 to 7.
		double[] result=new double[6];
		for (int i=0;i<6;i++)
		{
			//The number of the column
			int m=i%2; 
			// Elements are stored as [a b c d e f] of the matrix [[a b 0][c d 0][e f 1]], so row r
			// holds elements 2r and 2r+1 and m picks the column. Only the last row (i = 4, 5) adds
			// m2's translation, because the implied third column of m1 is 0 in the first two rows
			// and 1 in the last.
			result[i]=m1[i-m]*m2[m]+m1[i-m+1]*m2[m+2]+(i>3 ? m2[m+4] : 0);
		}
		return result;
	}

	/// <summary>
	/// Sets this matrix to the identity matrix.
	/// </summary>
	public void Reset()
	{
		// This writes the same values as the default constructor, 1 0 0 1 0 0.
		m_Elements[0]=1;
		for (int i=1;i<4;i++)
			m_Elements[i]=0;
		m_Elements[2]=0;
		m_Elements[3]=1;
		m_Elements[4]=0;
		m_Elements[5]=0;
	}

	/// <summary>
	///  Rotates this matrix by the specified angle in degrees, prepending the rotation.
	/// </summary>
	/// <param name="degre">The angle of rotation in degrees.</param>
	public void Rotate(double degre)
	{
		RotateOrdered(degre,System.Drawing.Drawing2D.MatrixOrder.Prepend);
	}

	/// <summary>
	///  Rotates this matrix by the specified angle in degrees in the specified order.
	/// </summary>
	/// <param name="degre">The angle of rotation in degrees.</param>
	/// <param name="order">The MatrixOrder that specifies whether to append or prepend the rotation.</param>
	public void RotateOrdered(double degre , System.Drawing.Drawing2D.MatrixOrder order)
	{
		double rad=PdfUtil.ToRadians(degre);
		double cos=Math.Cos(rad);
		double sin=Math.Sin(rad);

		// Positive angles turn +X toward +Y. For 90 degrees the elements are 0, 1, -1, 0, so the
		// point (1,0) maps to (0,1).
		double[] matrix=new double[]{
										cos, sin,-sin, cos,0,0
									};

		// Append multiplies the new transform on the right, so it runs after the existing one;
		// Prepend puts it on the left, so it runs first.
		if (order==System.Drawing.Drawing2D.MatrixOrder.Append) 
			m_Elements=Mul(m_Elements,matrix);
		else
			m_Elements=Mul(matrix, m_Elements);
	}

	/// <summary>
	/// Rotates this matrix by the specified angle around the specified point, prepending the rotation.
	/// </summary>
	/// <param name="degre">The angle of rotation in degrees.</param>
	/// <param name="p">The center of the rotation</param>
	public void RotateAt(double degre , PointD p)
	{
		RotateAtOrdered(degre, p, System.Drawing.Drawing2D.MatrixOrder.Prepend);
	}

	/// <summary>
	/// Rotates this matrix by the specified angle around the specified point in the specified order.
	/// </summary>
	/// <param name="degre">The angle of rotation in degrees.</param>
	///  <param name="p">The center of the rotation</param>
	/// <param name="order">The MatrixOrder that specifies whether to append or prepend the rotation.</param>
	public void RotateAtOrdered(double degre, PointD p , MatrixOrder order)
	{
		MatrixOrder n = order;
		
		switch (n)
		{
			// With prepend, each later call runs before the earlier ones, so the steps are issued
			// in reverse: the last translation here is applied first and moves the point p to the
			// origin.
			case (MatrixOrder.Prepend):
			{
				double pX = p.X;
				double pY = p.Y;

				TranslateOrdered(pX, pY, order);

				RotateOrdered(degre, order);

				TranslateOrdered(-p.X, -p.Y, order);
			}
				// Returning here skips the shared translate-back below, which the prepend branch
				// has already issued first.
				return;
			default:
				// Append runs the steps in the order they are called: move p to the origin,
				// rotate, then move back below.
				TranslateOrdered(-p.X, -p.Y, order);
				RotateOrdered(degre, order);
				break;
		}

		TranslateOrdered(p.X, p.Y, order); //the last one
	}

	/// <summary>
	/// Updates this Matrix by prepending a translation vector.
	/// </summary>
	/// <param name="tx">X Point</param>
	/// <param name="ty">Y Point</param>
	public void Translate(double tx, double ty)
	{
		TranslateOrdered(tx,ty,System.Drawing.Drawing2D.MatrixOrder.Prepend);
	}

	/// <summary>
	///  Updates this Matrix by applying the specified translation vector in the specified order.
	/// </summary>
	/// <param name="tx">X Point</param>
	/// <param name="ty">Y Point</param>
	/// <param name="order">The MatrixOrder that specifies whether to append or prepend the transformation.</param>
	public void TranslateOrdered(double tx, double ty, System.Drawing.Drawing2D.MatrixOrder order)
	{
		double[] matrix = new double[]{
											1, 0, 0, 1, tx, ty
										  };

		if (order==System.Drawing.Drawing2D.MatrixOrder.Append) 
			m_Elements=Mul(m_Elements,matrix);
		else
			m_Elements=Mul(matrix, m_Elements);
	}

	
	/// <summary>
	/// Applies this matrix to each of the points in the array.
	/// </summary>
	/// <param name="ptsf"></param>
	public void TransformPoints(PointD[] points)
	{
		if (points==null) throw new ArgumentNullException("pts");
		for (int i=0 ; i < points.Length ; i++)
		{
			double x = points[i].X;
			double y = points[i].Y;
			// A point is treated as the row vector [x y 1], so e and f are added as the
			// translation. The array is rewritten in place, and an empty array leaves it
			// unchanged.
			points[i].X = x * m_Elements[0] + y * m_Elements[2] + m_Elements[4];
			points[i].Y = x * m_Elements[1] + y * m_Elements[3] + m_Elements[5];
		}
	}

	/// <summary>
	/// Updates this Matrix by prepending the specified scale vector.
	/// </summary>
	/// <param name="sx"></param>
	/// <param name="sy"></param>
	public void Scale(double sx, double sy)
	{
		ScaleOrdered(sx,sy,System.Drawing.Drawing2D.MatrixOrder.Prepend);
	}

	
	/// <summary>
	///  Updates this Matrix by applying the specified scale vector in the specified order.
	/// </summary>
	/// <param name="sx">X Scail size</param>
	/// <param name="sy">Y Scail Size</param>
	/// <param name="order">The MatrixOrder that specifies whether to append or prepend the scale vector.</param>
	public void ScaleOrdered(double sx, double sy, System.Drawing.Drawing2D.MatrixOrder order)
	{
		double[] matrix=new double[6];
		
		matrix[0]=sx; 
		matrix[1]=0;
		matrix[2]=0;
		matrix[3]=sy;
		matrix[4]=0;
		matrix[5]=0;

		if (order==System.Drawing.Drawing2D.MatrixOrder.Append) 
			m_Elements=Mul(m_Elements,matrix);
		else
			m_Elements=Mul(matrix, m_Elements);
	}

	/// <summary>
	/// Converts this matrix to a System.Drawing matrix
	/// </summary>
	/// <returns></returns>
	public System.Drawing.Drawing2D.Matrix ToMatrix()
	{
		// The float conversion can lose precision or overflow for very large values.
		return new Matrix((float)m_Elements[0],
			(float)m_Elements[1],
			(float)m_Elements[2],
			(float)m_Elements[3],
			(float)m_Elements[4],
			(float)m_Elements[5]);
	}

	/// <summary>
	/// This always holds six elements. Every transform replaces the array with a new product
	/// instead of changing it in place.
	/// </summary>
	double[] m_Elements;

}
