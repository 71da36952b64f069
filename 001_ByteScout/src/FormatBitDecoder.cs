/// <summary>
/// Works out which corner of a mark each reading belongs to by reading a 3-bit code from each one.
/// TryStore files the read point into one of four corner slots. IsAligned and GetDirection then
/// check that the stored corners form a quarter-turn sequence. ResetFlags turns a ModulePattern to
/// match the stored corners. The bit order found during the first ambiguous read is kept in a
/// field, so later reads reuse it.
/// </summary>
internal class FormatBitDecoder
{
    /// <summary>
    /// Codes 7, 6, 1 and 0 map to corner slots 0 to 3; every other 3-bit code is unknown.
    /// </summary>
    static FormatBitDecoder() {
        cornerIndexByCode = new System.Collections.Hashtable();
        cornerIndexByCode.Add(7, 0);
        cornerIndexByCode.Add(6, 1);
        cornerIndexByCode.Add(1, 2);
        cornerIndexByCode.Add(0, 3);
    }

    /// <summary>
    /// Needs at least three corners. The step from corner 0 to corner 1 must be a unit axis step,
    /// so |X+Y| is 1, as for (0,-1). The next step must equal that step turned by ApplyRotation.
    /// </summary>
    public bool IsAligned {
        get {
            if (CountFilled() < 3) {
                return false;
            }

            Offset direction = GetDirection();
            if (System.Math.Abs(direction.X + direction.Y) != 1) {
                return false;
            }

            Offset first = corners[1] - corners[0];
            first = (Offset)(first / first.Length);
            Offset second = corners[2] - corners[1];
            second = (Offset)(second / second.Length);
            if (ApplyRotation(first) != second) {
                return false;
            }

            return true;
        }
    }

    public GridPoint Origin {
        get {
            return corners[0];
        }
    }

    /// <summary>
    /// Unfilled slots hold GridPoint.Invalid, which CountFilled skips.
    /// </summary>
    private readonly GridPoint[] corners = new GridPoint[4];

    public FormatBitDecoder() {
        int i = 0;
        while (i < 4) {
            this.corners[i] = GridPoint.Invalid;
            i++;
        }
    }

    /// <summary>
    /// Calls Rotate once for each leading slot whose point is not (0,0) and stops at the first slot
    /// that is.
    /// </summary>
    public void ResetFlags(ModulePattern pattern) {
        for (int i = 0; i < 4; i++) {
            if (this.corners[i].X == 0 && this.corners[i].Y == 0) {
                break;
            }

            pattern.Rotate();
        }
    }

    /// <summary>
    /// A known code overwrites its slot. An unknown code is accepted only when exactly three slots
    /// are filled, and then it fills the single empty slot.
    /// </summary>
    public bool TryStore(bool[] bits, GridPoint point) {
        int code = ReadCode(bits, ref this.order);
        if (!IsKnownCode(code)) {
            if (this.CountFilled() != 3) {
                return false;
            }

            for (int i = 0; i < 4; i++) {
                if (this.corners[i].IsInvalid) {
                    this.corners[i] = point;
                    return true;
                }
            }
        }

        this.corners[(int)cornerIndexByCode[code]] = point;
        return true;
    }

    public Offset GetDirection() {
        Offset direction = this.corners[1] - this.corners[0];
        return (Offset)(direction / direction.Length);
    }

    /// <summary>
    /// The stored order decides the direction: MostSignificantFirst turns back, while Unknown and
    /// LeastSignificantFirst turn forward.
    /// </summary>
    public Offset ApplyRotation(Offset offset) {
        return this.order != BitOrder.MostSignificantFirst ? BitMath.RotateStep(offset) : BitMath.RotateStepBack(offset);
    }

    private int CountFilled() {
        int count = 0;
        GridPoint[] points = this.corners;
        for (int i = 0; i < points.Length; i++) {
            GridPoint point = points[i];
            if (!point.IsInvalid) {
                count++;
            }
        }

        return count;
    }

    private static bool IsKnownCode(int code) {
        return cornerIndexByCode.ContainsKey(code);
    }

    /// <summary>
    /// Accepts exactly three bits and throws on any other length. With MostSignificantFirst, bits
    /// {1,1,0} give 6; with LeastSignificantFirst they give 3.
    /// </summary>
    private static int ReadCode(bool[] bits, ref BitOrder order) {
        switch (bits.Length) {
        case 3: {
            switch (order) {
            case BitOrder.MostSignificantFirst: {
                int code = 0;
                for (int i = 0; i < 3; i++) {
                    if (bits[i]) {
                        code |= 1 << (2 - i);
                    }
                }

                return code;
            }

            case BitOrder.LeastSignificantFirst: {
                int code = 0;
                for (int i = 0; i < 3; i++) {
                    if (bits[i]) {
                        code |= 1 << i;
                    }
                }

                return code;
            }

            // If the order is not yet known, the code tries both orders. Symmetric bit patterns
            // give the same value and leave the order Unknown. Otherwise the code keeps the
            // most-significant reading if it is known, else falls back to least-significant. For
            // example, {0,1,1} reads as 3 (unknown) or 6, so it returns 6 and fixes
            // LeastSignificantFirst.
            default: {
                order = BitOrder.LeastSignificantFirst;
                int lsbCode = ReadCode(bits, ref order);
                order = BitOrder.MostSignificantFirst;
                int msbCode = ReadCode(bits, ref order);
                if (lsbCode == msbCode) {
                    order = BitOrder.Unknown;
                    return lsbCode;
                }

                if (IsKnownCode(msbCode)) {
                    return msbCode;
                }

                order = BitOrder.LeastSignificantFirst;
                return lsbCode;
            }
            }
        }
        default:
            throw new System.Exception(ResourceStrings.DecodeString("", 60364));
        }
    }

    private static readonly System.Collections.Hashtable cornerIndexByCode;

    /// <summary>
    /// Written through the ref argument of ReadCode, so the order chosen on one call carries over
    /// to later calls.
    /// </summary>
    private BitOrder order;

    public enum SymbolRotation : int {
        None = 0,
        Single = 1,
        Triple = 3,
        Double = 2,
    }

    private enum BitOrder : int {
        Unknown = 0,
        MostSignificantFirst = 1,
        LeastSignificantFirst = 2,
    }
}
