/// <summary>
/// Empty internal class with only a public parameterless constructor.
/// </summary>
internal class Placeholder2
{
    public Placeholder2()
    { 
    }
}
