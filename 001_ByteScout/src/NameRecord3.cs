/// <summary>
/// Returns the name stored at the record start. When IsModifiable is set, it is read as a flagged
/// string with a 16-bit count; otherwise it is read as a byte-length string in the default
/// encoding.
/// </summary>
internal class NameRecord3 : ModifiableRecord
{
	internal NameRecord3( byte[] data, uint offset ) : base( data, offset ) {
	}

	internal NameRecord3( byte[] data ) : this( data, 0u ) {
	}

	public string Name {
		get {
			if ( base.IsModifiable ) {
				return StringCodec.ReadDisplayString( data, offset );
			}
			return StringCodec.ReadShortString( data, offset );
		}
	}
}
