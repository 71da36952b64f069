/// <summary>
/// Returns increasing ids, and the first call yields the start value plus one.
/// </summary>
internal class IdGenerator {
    public uint NextId() {
        lastId++;
        return lastId;
    }
    private uint lastId = 139671424;
}
