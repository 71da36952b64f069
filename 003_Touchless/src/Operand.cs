/*
 * Base for stack items; each subclass constructor sets the tag that Type exposes.
 */
using System;

abstract class Operand
{
    protected ItemType itemType;
    public ItemType Type
    {
        get { return this.itemType; }
    }

    public abstract Operand Clone();
}
