/// <summary>
/// Base of the renderer's option sets (see <see cref="RenderSettings"/>). The first commit holds no
/// code that uses members of the base, so it declares none.
/// </summary>
internal abstract class RenderOptionsBase
{
}
