/*
 * Loads a document's entry table from a stream into the builder's Segments list, indexed by entry
 * number, along with a merged trailer dictionary. Load finds a start offset near the end of the
 * source, then ReadSection parses a text-form or stream-form section, merges its dictionary into
 * the trailer and follows offsets stored there to further sections. If neither form parses, the
 * source is scanned for section markers instead. Decryption is then set up from the final trailer
 * before the builder loads its entries.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class RecordLoader
{
	private readonly ResourceBuilder builder;
	private PdfDictionary2 trailer;
	private readonly PdfLexer lexer;
	private readonly List<int> pendingOffsets=new List<int>();
	private readonly List<int> visitedOffsets = new List<int>();

	/// <summary>
	/// The builder and lexer refer to each other, so the builder is created first and only then
	/// given the lexer as its source.
	/// </summary>
	public RecordLoader( Stream stream )
	{
		this.builder = new ResourceBuilder();
		this.lexer = new PdfLexer(stream, this.builder, null, 4096 );
		this.builder.SetSource( this.lexer );
	}

	public void Load( string password )
	{
		long startPosition = this.FindStartOffset();
		this.ReadSection( startPosition );
		PdfDictionary2 encryptionDictionary = this.trailer[ ResourceStrings.DecodeString( "", 61320 ) ] as PdfDictionary2;
		if ( encryptionDictionary != null )
		{
			PdfEncryption encryption = new PdfEncryption( encryptionDictionary, this.trailer[ ResourceStrings.DecodeString( "", 57761 ) ] as PdfArray );
			if ( !encryption.TryAuthenticate( password ) )
			{
				throw new EncryptionException( new PasswordChecker( encryption ) );
			}
			// The file key is computed only after the password check succeeds, and the decryptor
			// is installed before LoadEntries so that entries read there are decrypted.
			encryption.ComputeFileKey();
			this.builder.Header = encryption;
			this.lexer.SetDecryptor( encryption );
		}
		this.builder.Segments.TrimExcess();
		this.builder.LoadEntries( this.trailer );
	}

	internal ResourceBuilder GetStore()
	{
		return this.builder;
	}

	private long FindStartOffset()
	{
		// The last match is used, so earlier copies of the marker are ignored; an unreadable or
		// negative number after it falls back to offset 0.
		long offset = this.lexer.LastIndexOf( ResourceStrings.DecodeString( "", 61569 ) );
		if ( offset < 0L )
		{
			throw new StreamException();
		}
		this.lexer.SourcePosition = offset + 9L;
		bool flag;
		offset = this.lexer.ReadInteger(out flag);
		if ( flag && offset >= 0L )
		{
			return offset;
		}
		return 0L;
	}

	private bool ScanForSections()
	{
		// Collects every positive match of the first marker, with 0 as the first boundary, then
		// searches each span between consecutive boundaries for the second marker. For matches at
		// 100 and 900, the spans 0 to 100 and 100 to 900 are searched. Offsets already followed
		// through trailer links are skipped.
		long searchStart = 0L;
		List<long> list = new List<long>();
		list.Add( 0L );
		for ( long found = this.lexer.IndexOf( ResourceStrings.DecodeString( "", 60157 ), searchStart, this.lexer.SourceLength ); found > 0L; found = this.lexer.IndexOf( ResourceStrings.DecodeString( "", 60157 ), searchStart, this.lexer.SourceLength ) )
		{
			list.Add( found );
			searchStart = found + 5L;
		}
		for ( int i = 0; i < list.Count - 1; i++ )
		{
			long position = this.lexer.IndexOf( ResourceStrings.DecodeString( "", 57920 ), list[ i ], list[ i + 1 ] );
			if ( position > 0L && !this.visitedOffsets.Contains( ( int )position ) )
			{
				this.pendingOffsets.Add( ( int )position );
			}
		}
		return this.pendingOffsets.Count > 0 || this.visitedOffsets.Count > 0;
	}

	private void ReadSection( long position )
	{
		bool precededBySeparator = false;
		this.lexer.SourcePosition = position;
		this.lexer.SkipWhitespace();
		// Steps back to inspect the byte before the token; the text form is accepted only when
		// that byte is whitespace or a delimiter, so a keyword that is part of longer text does
		// not count.
		if ( this.lexer.SourcePosition > 1L )
		{
			this.lexer.SourcePosition -= 2L;
		}
		int previous = this.lexer.ReadRawByte();
		if ( PdfLexer.IsWhitespace( previous ) || PdfLexer.IsDelimiter( previous ) )
		{
			precededBySeparator = true;
		}
		this.lexer.ReadToken();
		if ( this.lexer.BufferEquals( ResourceStrings.DecodeString( "", 60685 ) ) && precededBySeparator )
		{
			this.ReadTableEntries();
			this.ReadTrailer();
		}
		else
		{
			PdfStream sectionStream;
			if ( this.TryReadSectionStream( out sectionStream ) )
			{
				this.ReadStreamEntries( sectionStream );
				this.MergeTrailer( sectionStream.Dictionary );
			}
			else
			{
				if ( !this.ScanForSections() )
				{
					throw new StreamException();
				}
				// Uses the live count, so offsets added while these sections are read are
				// processed too. Links are not followed here, and FollowLinkedSections does
				// nothing while pendingOffsets is non-empty.
				for ( int i = 0; i < this.pendingOffsets.Count; i++ )
				{
					this.ReadSection(this.pendingOffsets[i]);
				}
				return;
			}
		}
		this.FollowLinkedSections();
	}

	private bool TryReadSectionStream( out PdfStream stream )
	{
		stream = this.lexer.ReadXRefStream();
		return stream != null;
	}

	/// <summary>
	/// Both link values are read before either is followed. Each is removed from the trailer before
	/// recursing so the merged trailer cannot lead back to it, and it is recorded in visitedOffsets
	/// so a later scan skips it.
	/// </summary>
	private void FollowLinkedSections()
	{
		if ( this.pendingOffsets.Count == 0 )
		{
			PdfNumber secondEntry = this.trailer[ ResourceStrings.DecodeString( "", 62051 ) ] as PdfNumber;
			PdfNumber firstEntry = this.trailer[ ResourceStrings.DecodeString( "", 60509 ) ] as PdfNumber;
			if ( firstEntry != null )
			{
				int firstOffset = ( int )firstEntry.GetValue();
				this.trailer.Remove( ResourceStrings.DecodeString( "", 60509 ) );
				this.visitedOffsets.Add( firstOffset );
				this.ReadSection(firstOffset);
			}
			if ( secondEntry != null )
			{
				int secondOffset = ( int )secondEntry.GetValue();
				this.trailer.Remove( ResourceStrings.DecodeString( "", 62051 ) );
				this.visitedOffsets.Add( secondOffset );
				this.ReadSection(secondOffset);
			}
		}
	}

	private void ReadStreamEntries( PdfStream sectionStream )
	{
		int[] widths = this.GetFieldWidths( sectionStream.Dictionary );
		int[] ranges = this.GetIndexRanges( sectionStream.Dictionary );
		sectionStream.ApplyFilters();
		Stream stream = sectionStream.GetContentStream();
		stream.Position = 0L;
		long rowWidth = 0L;
		// Each width must fit within the decoded data, and the total row width must be non-zero
		// because it caps how many rows a range may claim.
		for ( int k = 0; k < widths.Length; k++ )
		{
			if ( widths[ k ] < 0 || widths[ k ] > stream.Length )
			{
				throw new StreamException();
			}
			rowWidth += widths[ k ];
		}
		if ( rowWidth == 0L )
		{
			throw new StreamException();
		}
		byte[] typeBytes = new byte[ widths[ 0 ] ];
		byte[] offsetBytes = new byte[ widths[ 1 ] ];
		byte[] generationBytes = new byte[ widths[ 2 ] ];
		for ( int i = 0; i < ranges.Length / 2; i++ )
		{
			int first = ranges[ i * 2 ];
			int count = ranges[ i * 2 + 1 ];
			if ( first < 0 || count < 0 || ( long )first + count > int.MaxValue )
			{
				throw new StreamException();
			}
			// Clamps the count to the whole rows left; with 30 bytes left and widths 1,2,1, at
			// most 7 rows are read.
			long available = ( stream.Length - stream.Position ) / rowWidth;
			if ( count > available )
			{
				count = ( int )available;
			}
			this.EnsureSegmentCount( first + count );
			for ( int j = 0; j < count; j++ )
			{
				if ( stream.Read( typeBytes, 0, typeBytes.Length ) < 0 )
				{
					return;
				}
				// Fields are big-endian; widths 1,2,1 and row bytes 01 00 0F 00 give type 1,
				// offset 15, generation 0. A zero-width type field yields 1.
				int type = RecordLoader.ReadBigEndian( typeBytes );
				if ( stream.Read( offsetBytes, 0, offsetBytes.Length ) < 0 )
				{
					return;
				}
				int offset = RecordLoader.ReadBigEndian( offsetBytes );
				if ( stream.Read( generationBytes, 0, generationBytes.Length ) < 0 )
				{
					return;
				}
				int generation;
				if ( widths[ 2 ] == 0 )
				{
					generation = 0;
				}
				else
				{
					generation = RecordLoader.ReadBigEndian( generationBytes );
				}
				// Only empty slots are filled, so an entry set by a section read earlier is kept.
				if ( this.builder.Segments[ first + j ] == null )
				{
					this.builder.Segments[ first + j ] = new Segment4( ( byte )type, offset, generation );
				}
			}
		}
	}

	private void ReadTableEntries()
	{
		// Each pass reads a header of first entry number and count, then count entries of offset,
		// generation and one discarded token; the end keyword stops the loop. Any unparsable or
		// out-of-range number returns quietly, keeping the entries already read.
		while ( true )
		{
			this.lexer.ReadToken();
			if ( this.lexer.BufferEquals( ResourceStrings.DecodeString( "", 58681 ) ) )
			{
				break;
			}
			bool flag;
			int first = this.lexer.BufferAsInteger( out flag );
			if ( !flag || first < 0 )
			{
				return;
			}
			int count = this.lexer.ReadInteger( out flag );
			// The count is also bounded by the bytes left in the source, which limits how far the
			// segment list is grown.
			if ( !flag || count < 0 || ( long )first + count > int.MaxValue || count > this.lexer.SourceLength - this.lexer.SourcePosition )
			{
				return;
			}
			this.EnsureSegmentCount( first + count );
			for ( int i = 0; i < count; i++ )
			{
				int offset = this.lexer.ReadInteger( out flag );
				if ( !flag )
				{
					return;
				}
				int generation = this.lexer.ReadInteger( out flag );
				if ( !flag )
				{
					return;
				}
				this.lexer.ReadToken();
				if ( this.builder.Segments[ first + i ] == null )
				{
					this.builder.Segments[ first + i ] = new Segment4( offset, generation );
				}
			}
		}
	}

	private void ReadTrailer()
	{
		// The object after the table's end keyword must be a dictionary, or MergeTrailer throws.
		PdfDictionary2 dictionary = this.lexer.ReadCurrentObject() as PdfDictionary2;
		this.MergeTrailer( dictionary );
	}

	private void MergeTrailer( PdfDictionary2 dictionary )
	{
		if ( dictionary == null )
		{
			throw new StreamException();
		}
		if ( this.trailer == null )
		{
			this.trailer = dictionary;
			return;
		}
		this.trailer.Remove( ResourceStrings.DecodeString( "", 60952 ) );
		this.trailer.CopyFrom( dictionary );
	}

	private void EnsureSegmentCount(int count )
	{
		int required = count;
		// Pads with nulls up to count, raising capacity once to the exact size; with 5 entries and
		// count 8, slots 5 to 7 are added as null.
		if ( required > this.builder.Segments.Count )
		{
			int capacity = this.builder.Segments.Capacity;
			int needed = count;
			if ( capacity < needed )
			{
				this.builder.Segments.Capacity = count;
			}
			int missing = count - this.builder.Segments.Count;
			for ( int i = 0; i < missing; i++ )
			{
				this.builder.Segments.Add( null );
			}
		}
	}

	private int[] GetFieldWidths( PdfDictionary2 dictionary )
	{
		// Missing, non-numeric or negative elements keep width 1, so an array of [1,2] gives
		// {1,2,1}; more than three elements throws.
		int[] widths = new int[]
		{
			1,
			1,
			1
		};
		PdfArray widthArray = dictionary[ ResourceStrings.DecodeString( "", 60672 ) ] as PdfArray;
		if ( widthArray == null || widthArray.Count > widths.Length )
		{
			throw new StreamException();
		}
		int index = 0;
		while ( index < widthArray.Count )
		{
			PdfNumber number = widthArray[ index ] as PdfNumber;
			if ( number != null && number.GetValue() >= 0.0 )
			{
				widths[ index ] = ( int )number.GetValue();
			}
			index++;
		}
		return widths;
	}

	private int[] GetIndexRanges( PdfDictionary2 dictionary )
	{
		PdfArray indexArray = dictionary[ ResourceStrings.DecodeString( "", 59306 ) ] as PdfArray;
		if ( indexArray != null )
		{
			int[] ranges = new int[ indexArray.Count ];
			int index = 0;
			while ( index < indexArray.Count )
			{
				PdfNumber number = indexArray[ index ] as PdfNumber;
				if ( number == null || number.GetValue() < 0.0 )
				{
					throw new StreamException();
				}
				ranges[ index ] = ( int )number.GetValue();
				index++;
			}
			return ranges;
		}
		// Without an index array, one range starts at 0 and covers size entries, so size 20 gives
		// {0,20}; a missing or non-positive size throws.
		int[] defaultRange = new int[ 2 ];
		PdfNumber size = dictionary[ ResourceStrings.DecodeString( "", 63332 ) ] as PdfNumber;
		if ( size == null || size.GetValue() <= 0.0 )
		{
			throw new StreamException();
		}
		defaultRange[ 1 ] = ( int )size.GetValue();
		return defaultRange;
	}

	/// <summary>
	/// Combines bytes most significant first: {0x01,0x02} gives 1*256+2 = 258. An empty field gives
	/// 1.
	/// </summary>
	private static int ReadBigEndian( byte[] bytes )
	{
		if ( bytes.Length == 0 )
		{
			return 1;
		}
		int value = bytes[bytes.Length - 1];
		int factor = 256;
		for ( int i = bytes.Length - 2; i >= 0; i-- )
		{
			value += bytes[i] * factor;
			factor *= 256;
		}
		return value;
	}
}
