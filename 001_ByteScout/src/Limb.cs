/*
 * Keeps a rotated rectangle as an origin, two side lengths and an angle in degrees, and mirrors it
 * as eight corner coordinates in a PdfArray. Every setter calls Recalc to rebuild those points.
 * The annotation-based constructor goes the other way: load reads eight numbers back into origin,
 * lengths and angle, and a malformed array falls back to all zeros. When an annotation is
 * attached, its bounds shift x and flip y in both directions.
 */
using System;

internal class Limb
{
    public Limb(float originX, float originY, float firstLength, float secondLength, float angle)
    {
        _rotation = angle;
        _scalex = originX;
        _scaley = originY;
        _shiftx = firstLength;
        _shifty = secondLength;
        _matrix = new PdfArray();
        Recalc();
    }

    public Limb(float originX, float originY, float firstLength, float secondLength)
    {
        _rotation = 0;
        _scalex = originX;
        _scaley = originY;
        _shiftx = firstLength;
        _shifty = secondLength;
        _matrix = new PdfArray();
        Recalc();
    }

    /// <summary>
    /// Any count other than eight, or any entry that isn't a PdfNumber, resets all five values to
    /// zero and rebuilds the array held in _matrix from them.
    /// </summary>
    internal Limb(PdfArray arr, Annotation rect)
    {
        _matrix = arr;
        _rect = rect;
        if (arr.Count == 8)
        {
            float[] ar = new float[8];
            for (int i = 0; i < 8; i++)
            {
                PdfNumber number = arr[i] as PdfNumber;
                if (number == null)
                {
                    Init();
                    Recalc();
                    return;
                }

                ar[i] = (float)number.GetValue();
            }

            load(ar);
        }
        else
        {
            Init();
            Recalc();
        }
    }

    public float OriginX
    {
        get { return _scalex; }
        set
        {
            _scalex = value;
            Recalc();
        }
    }

    public float OriginY
    {
        get { return _scaley; }
        set
        {
            _scaley = value;
            Recalc();
        }
    }

    public float FirstLength
    {
        get { return _shiftx; }
        set
        {
            _shiftx = value;
            Recalc();
        }
    }

    public float SecondLength
    {
        get { return _shifty; }
        set
        {
            _shifty = value;
            Recalc();
        }
    }

    public float Angle
    {
        get { return _rotation; }
        set
        {
            _rotation = value;
            Recalc();
        }
    }

    internal PdfArray Points
    {
        get { return _matrix; }
    }

    /// <summary>
    /// Writes the corners in this order: the origin, the end of the first side along the angle, the
    /// end of the second side at the angle plus 90 degrees, then the corner opposite the origin.
    /// For origin (10,20), lengths 4 and 3 and angle 90, this gives (10,20), (10,24), (7,20),
    /// (7,24).
    /// </summary>
    private void Recalc()
    {
        _matrix.Clear();
        double radians = _rotation*System.Math.PI/180;
        double[] ar = new double[8];

        ar[6] = _scalex + _shiftx*System.Math.Cos(radians) - _shifty*System.Math.Sin(radians);
        ar[7] = _scaley + _shiftx*System.Math.Sin(radians) + _shifty*System.Math.Cos(radians);
        ar[4] = _scalex - _shifty*System.Math.Sin(radians);
        ar[5] = _scaley + _shifty*System.Math.Cos(radians);
        ar[2] = _scalex + _shiftx*System.Math.Cos(radians);
        ar[3] = _scaley + _shiftx*System.Math.Sin(radians);
        ar[0] = _scalex;
        ar[1] = _scaley;

        if (_rect != null)
        {
            // Offsets x by the bounds' left edge and measures y down from the bottom edge; load
            // undoes both, since taking bottom minus y twice gives y back.
            for (int k = 0; k < 4; k++)
            {
                ar[k*2] += _rect.Bounds.Left;
                ar[k*2 + 1] = _rect.Bounds.Bottom - ar[k*2 + 1];
            }
        }

        for (int i = 0; i < 8; i++)
        {
            _matrix.Add(new PdfNumber((float)ar[i]));
        }
    }

    private void Init()
    {
        _rotation = _scalex = _scaley = _shiftx = _shifty = 0;
    }

    private void load(float[] arr)
    {
        if (_rect != null)
        {
            for (int i = 0; i < 4; i++)
            {
                arr[i*2] -= _rect.Bounds.Left;
                arr[i*2 + 1] = _rect.Bounds.Bottom - arr[i*2 + 1];
            }
        }

        _scalex = arr[0];
        _scaley = arr[1];

        // Both lengths are distances from the origin to the second and third corners; the fourth
        // corner is not read.
        _shiftx =
            (float)
            System.Math.Sqrt((arr[0] - arr[2])*(arr[0] - arr[2]) + (arr[1] - arr[3])*(arr[1] - arr[3]));
        _shifty =
            (float)
            System.Math.Sqrt((arr[0] - arr[4])*(arr[0] - arr[4]) + (arr[1] - arr[5])*(arr[1] - arr[5]));
        // The angle comes only from the x difference along the first side, and Acos gives a value
        // from 0 to 180 degrees.
        _rotation =
            (float)(System.Math.Acos((arr[2] - arr[0])/_shiftx)*180/System.Math.PI);
    }

    private float _scalex;
    private float _scaley;
    private float _shiftx;
    private float _shifty;
    private float _rotation;
    private readonly PdfArray _matrix;
    private readonly Annotation _rect;
}
