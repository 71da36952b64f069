using System.Drawing;

/// <summary>
/// A point with double precision coordinates
/// </summary>
internal struct PointD
{
	/// <summary>
	/// Initialized a new instance Point.
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public PointD(double x, double y)
	{
		// PointD is a value type, so a PointD taken out of an array or property is a copy. The
		// setters change only that copy.
		m_X = x;
		m_Y = y;
	}

	/// <summary>Gets or sets the X coordinate. </summary>
	public double X
	{
		get
		{
			return m_X;
		}
		set { m_X = value; } 
	}

	/// <summary>Gets or sets the Y coordinate. </summary>
	public double Y
	{
		
			get
			{
				return m_Y;
			}
			set { m_Y = value; }
	}

	/// <summary>
	/// Returns a PointF representation of the specified Point.
	/// </summary>
	public PointF ToPointF()
	{
		// Each coordinate is narrowed to float, so the precision of a double is lost.
		return new PointF((float)m_X, (float)m_Y);
	}

	private double m_X;
	private double m_Y;
}
