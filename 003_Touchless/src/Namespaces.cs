// Namespaces that the engine's files import, declared here so that those imports hold while the files that declared them are left out as repeats of 001's classes.
namespace Bytescout.PDF { }
namespace PDFCore.Font { }
namespace PDFCore.Rendering { }
