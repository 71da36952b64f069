/// <summary>
/// Describes an 11-module pattern with a horizontal scale of 0.75 and a vertical scale of 1/11. It
/// reports itself disabled and builds a ModulePattern from four corners without checking them.
/// </summary>
internal class ElevenModuleSpec : IFactory
{
    public float GetScaleX() {
        return 0.75f;
    }

    public float GetScaleY() {
        return 1.0f / GetQuality();
    }

    public int GetQuality() {
        return 11;
    }

    public bool IsEnabled() {
        return false;
    }

    public GridCell CreateRenderer(BitmapAnalyzer analyzer, FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth) {
        return new ModulePattern(first, second, third, fourth, 11);
    }

    public ElevenModuleSpec() {
    }
}
