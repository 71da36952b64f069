/*
 * Builds a PDF dictionary from security settings and optional text entries, and writes any such
 * dictionary to an output stream. The text-entry constructors chain into the date constructor,
 * which fills fixed name entries, an empty array, a byte string made from an encryptor's checksum,
 * and a second byte string sized from that encryptor's output. WriteDictionary walks the keys in
 * order and writes each entry as a name, a space and a value. It records stream offsets around two
 * particular keys so that the caller can find those values in the output.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Holds a PDF dictionary with the document's identifier and details,
/// and writes such dictionaries to the output stream.
/// </summary>
internal class PdfWriter {
  /// <summary>
  /// Set once by each constructor; the constructor taking an existing dictionary wraps it as is and
  /// adds no entries.
  /// </summary>
  private readonly PdfDictionary2 dictionary;

  internal PdfWriter(PdfSecurityConfig config) : this(config, new DateTime?(DateTime.Now)) {
  }

  internal PdfWriter(PdfSecurityConfig config, DateTime? date) {
    dictionary = new PdfDictionary2();

    dictionary.Set(StringTable.bdnr(289709), new PdfName(StringTable.bdnr(289706)));

    dictionary.Set(StringTable.bdnr(289702), new PdfName(StringTable.bdnr(289725)));

    dictionary.Set(StringTable.bdnr(289713), new PdfName(StringTable.bdnr(289675)));

    dictionary.Set(StringTable.bdnr(289691), new PdfArray());

    PdfEncryptor encryptor = new PdfEncryptor(config.bkpw, config.bkpx, null, StringTable.bdnr(289773), true);
    string checksum = PdfEncryptor.awgb(encryptor.bkpy).awgw(StringTable.bdnr(289770));

    byte[] idIndicator = Encoding.Default.GetBytes(checksum);
    dictionary.Set(StringTable.bdnr(289765), new PdfString(idIndicator, false));

    // A null date falls back to the current time, so passing null matches the single-argument
    // constructor.
    if (!date.HasValue) date = new DateTime?(DateTime.Now);
    // Only the length of the encryptor's result is used, to size a new byte array.
    byte[] key = new byte[encryptor.awfz(null, date.Value, null).Length];
    dictionary.Set(StringTable.bdnr(289762), new PdfString(key, true));
  }

  /// <summary>
  /// Initializes a new instance of the PdfWriter class with additional text entries.
  /// </summary>
  internal PdfWriter(PdfSecurityConfig config, string title, string author, string subject) : this(config, title, author, subject, new DateTime?(DateTime.Now)) {
  }

  internal PdfWriter(PdfSecurityConfig config, string title, string author, string subject, DateTime? date) : this(config, date) {
    // Null and empty strings are both skipped, so each of subject, title and author gets an entry
    // only when it has text.
    if (subject != null && subject != "") dictionary.Set(StringTable.bdnr(289787), new PdfString(subject, false));

    if (title != null && title != "")
      dictionary.Set(StringTable.bdnr(289740), new PdfString(title, false));
    if (author != null && author != "")
      dictionary.Set(StringTable.bdnr(289739), new PdfString(author, false));
  }

  /// <summary>
  /// Initializes a new instance of the PdfWriter class with an existing dictionary.
  /// </summary>
  internal PdfWriter(PdfDictionary2 existingDictionary) {
    dictionary = existingDictionary;
  }

  /// <summary>
  /// Returns the dictionary held by this instance.
  /// </summary>
  internal PdfDictionary2 GetDictionary() {
    return dictionary;
  }

  /// <summary>
  /// Writes a dictionary to the output stream and returns the position reserved
  /// behind one of its entries, or -1 if that entry is not present.
  /// </summary>
  internal static int WriteDictionary(PdfWriteContext context, PdfDictionary2 source, out int[] positions) {
    int reservedPosition = -1;
    // Slot 0 is set to zero, slots 1 and 2 get the offsets before and after one key's value, and
    // slot 3 is not assigned here.
    positions = new int[4];
    positions[0] = 0;

    Stream outputStream = context.Output;
    outputStream.WriteByte((Byte)'<');
    outputStream.WriteByte((Byte)'<');

    string[] keys = source.GetKeys();
    int keyCount = keys.Length;
    int index = 0;
    while (index < keyCount) {
      string key = keys[index];
      PdfName.Write(outputStream, key);
      outputStream.WriteByte((Byte)' ');
      PdfObject value = source[key];
      // Offsets are taken after the key and space but before the value; if a key is absent, the
      // return value stays -1 and slot 1 stays 0.
      if (key == StringTable.bdnr(289759))
        reservedPosition = (int)outputStream.Position;
      else if (key == StringTable.bdnr(289745))
        positions[1] = (int)outputStream.Position;

      if (value is PdfDictionary2 || value is PdfStream2) {
        // Nested dictionaries and streams are written as indirect references ("N 0 R") unless the
        // context marks an encrypt dictionary, in which case they are written inline.
        if (!context.IsEncryptDictionary) {
          TextHelpers.WriteNumber(value.ObjectNumber, outputStream);
          outputStream.WriteByte((Byte)' ');
          outputStream.WriteByte((Byte)'0');
          outputStream.WriteByte((Byte)' ');
          outputStream.WriteByte((Byte)'R');
        }
        else {
          value.Write(context);
        }
      }
      else if (key == StringTable.bdnr(289745)) {
        // Encryption is cleared while this key's value is written, so it goes out unencrypted, and
        // is restored afterwards for the remaining entries.
        EncryptionInfo encryptionInfo = context.Encryption;
        context.Encryption = null;
        value.Write(context);
        context.Encryption = encryptionInfo;
      }
      else
        value.Write(context);

      // 30 spaces follow this key's value, so the bytes after reservedPosition end with that
      // padding.
      if (key == StringTable.bdnr(289759)) {
        for (int padding = 0; padding < 30; padding++) {
          outputStream.WriteByte((Byte)' ');
        }
      }
      else if (key == StringTable.bdnr(289745))
        positions[2] = (int)outputStream.Position;

      // Newlines go only between entries; an empty dictionary comes out as "<<>>".
      if (index != keyCount - 1) outputStream.WriteByte((Byte)'\n');

      index++;
    }

    outputStream.WriteByte((Byte)'>');
    outputStream.WriteByte((Byte)'>');

    return reservedPosition;
  }
}
