/// <summary>
/// Wraps a names dictionary and builds two views of it on first access: an EmbeddedFileTree over
/// one entry and an EmbeddedFileCollection over another, each cached after the first get.
/// </summary>
internal class NamesDictionary
{
	private readonly PdfDictionary2 dictionary;
	private EmbeddedFileTree fileTree;
	private EmbeddedFileCollection embeddedFiles;

	internal PdfDictionary2 Dictionary
	{
		get
		{
			return dictionary;
		}
	}

	internal EmbeddedFileTree FileTree
	{
		get
		{
			if (fileTree == null)
				LoadFileTree();
			return fileTree;
		}
	}

	internal EmbeddedFileCollection EmbeddedFiles
	{
		get
		{
			if (embeddedFiles == null)
				LoadEmbeddedFiles();
			return embeddedFiles;
		}
	}

	internal NamesDictionary()
	{
		dictionary = new PdfDictionary2();
	}

	internal NamesDictionary(PdfDictionary2 namesDictionary)
	{
		dictionary = namesDictionary;
	}

	/// <summary>
	/// When the entry is missing, the new empty tree is not stored in the dictionary, unlike in
	/// LoadEmbeddedFiles.
	/// </summary>
	private void LoadFileTree()
	{
		PdfDictionary2 treeDictionary = dictionary[StringTable.bdnr(279249)] as PdfDictionary2;
		if (treeDictionary == null)
			fileTree = new EmbeddedFileTree();
		else
			fileTree = new EmbeddedFileTree(treeDictionary);
	}

	/// <summary>
	/// A missing entry gets a new collection whose dictionary is written into this one, so files
	/// added later become part of the names dictionary.
	/// </summary>
	private void LoadEmbeddedFiles()
	{
		PdfDictionary2 filesDictionary = dictionary[StringTable.bdnr(279087)] as PdfDictionary2;
		if (filesDictionary != null)
			embeddedFiles = new EmbeddedFileCollection(filesDictionary, this);
		else
		{
			embeddedFiles = new EmbeddedFileCollection(this);
			dictionary.Set(StringTable.bdnr(279087), embeddedFiles.GetDictionary());
		}
	}
}
