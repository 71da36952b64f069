namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Cell of the page structure (as read by the table reader): X is the column, Y the row.
    /// </summary>
    public class StructureCoordinates
    {
        public int X { get; set; }
        public int Y { get; set; }

        public override string ToString()
        {
            return string.Format("X={0}, Y={1}", X, Y);
        }
    }
}
