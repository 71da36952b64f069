/*
 * Holds one OCR result: text, confidence, bounding box and colour. ToString formats all seven
 * values in the order X, Y, Width, Height, Color, Confidence, Text through a decoded format
 * string.
 */
using System.Drawing;

internal class RecognizedWord
{
  private string text;
  private float confidence;
  /// <summary>
  /// Stays Rectangle.Empty, all zeros, when the engine reports no box.
  /// </summary>
  private System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
  private System.Drawing.Color color;

  public string Text
  {
    get { return text; }
    set { text = value; }
  }

  public float Confidence
  {
    get { return confidence; }
    set { confidence = value; }
  }

  public System.Drawing.Rectangle Bounds
  {
    get { return bounds; }
    set { bounds = value; }
  }

  public System.Drawing.Color Color
  {
    get { return color; }
    set { color = value; }
  }

  public override string ToString()
  {
    return string.Format(ResourceStrings.DecodeString("", 60329), new object[] { Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height, Color, Confidence, Text });
  }
}
