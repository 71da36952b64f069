/// <summary>
/// Unpacks bits 0x4, 0x8, 0x10 and 0x20 into four booleans; Value repacks only those bits, so 0x3F
/// comes back as 0x3C.
/// </summary>
struct ResourceFlags
{
    public bool isFlag4, isFlag8, isFlag16, isFlag32;

    public ResourceFlags(uint flags) { isFlag4 = (flags & 0x4) == 0x4; isFlag8 = (flags & 0x8) == 0x8; isFlag16 = (flags & 0x10) == 0x10; isFlag32 = (flags & 0x20) == 0x20; }

    public uint Value
    {
        get
        {
            uint flags = 0;
            if (isFlag4) flags |= 0x4;
            if (isFlag8) flags |= 0x8;
            if (isFlag16) flags |= 0x10;
            if (isFlag32) flags |= 0x20;
            return flags;
        }
    }
}
