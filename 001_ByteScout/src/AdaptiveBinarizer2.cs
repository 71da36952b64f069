/*
 * Binarizes the source with the inherited block thresholding, then clears set pixels whose
 * surrounding window sums too low, removing isolated specks. Because the base constructor calls
 * Initialize, the cleanup uses the Radius and Sensitivity held at construction.
 */
using System;

internal class AdaptiveBinarizer2 : BinaryBlockProcessor {
    public int Radius {
        get {
            return radius;
        }
        set {
            radius = value;
        }
    }

    public float Sensitivity {
        get {
            return sensitivity;
        }
        set {
            sensitivity = value;
        }
    }

    private int radius = 6;
    private float sensitivity = 0.3f;

    public AdaptiveBinarizer2(IBitmapSource source, int threshold) : base(source, threshold) {
    }

    protected override void Initialize() {
        base.Initialize();
        RemoveSparsePixels();
    }

    private void RemoveSparsePixels() {
        WindowContext context = new WindowContext();
        context.owner = this;
        context.width = source.Width;
        int height = source.Height;
        context.integral = PrefixSums.BuildPrefixSums(this, context.width, height);
        context.radius = Radius;
        context.windowSize = 2 * context.radius + 1;
        // With the default radius 6 the window is 13 by 13, so the limit is 0.3 × 169 = 50.7, and
        // a set pixel whose window sum is 50 or less is cleared.
        context.limit = Sensitivity * context.windowSize * context.windowSize;
        context.step = 1;
        // The prefix sums are built before any pixel is cleared, so every row's decisions use the
        // same counts.
        ParallelRunner.For(context.radius, height - context.radius, new Action<int>(context.ProcessRow));
    }

    private sealed class WindowContext {
        public AdaptiveBinarizer2 owner;
        public int radius;
        public int[][] integral;
        public int windowSize;
        public float limit;
        public int step;
        public int width;

        internal void ProcessRow(int y) {
            BitRow row = owner.GetItem(y);
            // Pixels closer than radius to the left or right edge are never checked.
            for (int x = radius; x < width - radius; x += step) {
                if (row[x] && PrefixSums.RectangleSum(integral, x - radius, y - radius, windowSize, windowSize) <= limit) {
                    row[x] = false;
                }
            }
        }
    }
}
