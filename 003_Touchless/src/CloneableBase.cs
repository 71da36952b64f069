/*
 * Abstract root whose subclasses, such as TextElement, implement ICloneable.Clone.
 */
using System;
using System.Runtime.CompilerServices;

internal abstract class CloneableBase : ICloneable {
	public abstract object Clone();
}
