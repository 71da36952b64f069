/*
 * Sorts Symbol2 objects by Name with a case-sensitive, culture-aware comparison.
 */
using System.Collections;

internal class NameComparer : IComparer
{
	public int Compare( object x, object y ) {
		return string.Compare( ( (Symbol2)x ).Name, ( (Symbol2)y ).Name, false );
	}
}
