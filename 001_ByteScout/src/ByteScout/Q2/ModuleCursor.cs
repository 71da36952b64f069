/*
 * Yields grid cells in data-reading order: from the bottom-right corner it zigzags up a two-column
 * strip, then down the next, skipping cells set in the function mask.
 */
namespace ByteScout.Q2
{
	internal class ModuleCursor
	{
		private int direction;

		private int phase;

		private readonly int size;

		private readonly bool[][] functionMask;

		private GridPoint position;

		private readonly bool isExtended;

		/// <summary>
		/// Phase 0 moves one column left; phase 1 moves back right and one row up (direction 0) or
		/// down (direction 1).
		/// </summary>
		private readonly Offset[][] steps = new Offset[][]
		{
			new Offset[]
			{
				new Offset(-1, 0),
				new Offset(1, -1)
			},
			new Offset[]
			{
				new Offset(-1, 0),
				new Offset(1, 1)
			}
		};

		public ModuleCursor(int size, bool[][] functionMask, bool isExtended)
		{
			this.size = size;
			this.functionMask = functionMask;
			this.position = new GridPoint(this.size - 1, this.size - 1);
			this.isExtended = isExtended;
		}

		public GridPoint NextModule()
		{
			GridPoint result = this.position;
			do
			{
				this.Advance();
			}
			while (this.position.X >= 0 && this.position.Y >= 0 && this.functionMask[this.position.Y][this.position.X]);
			return result;
		}

		private void Advance()
		{
			GridPoint next = this.position + this.steps[this.direction][this.phase];
			this.phase = 1 - this.phase;
			// An edge is crossed only from the strip's left column, so one step left starts the
			// next strip; standard grids step once more to skip column 6.
			if (next.Y < 0 || next.Y == this.size)
			{
				this.position.X--;
				if (this.position.X == 6 && !this.isExtended)
				{
					this.position.X--;
				}
				this.direction = 1 - this.direction;
				return;
			}
			this.position = next;
		}
	}
}
