using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace TemplateEditor
{
    /// <summary>
    /// The editor's settings, kept between runs in an XML file in the user's application data folder.
    /// </summary>
    public class Config
    {
        public bool LoadRecentDocumentsAtStartup { get; set; }

        public string RecentTemplate { get; set; }

        public string RecentDocument { get; set; }

        /// <summary>Recently opened templates, joined with '|'.</summary>
        public string RecentTemplateList { get; set; } = "";

        /// <summary>Recently opened documents, joined with '|'.</summary>
        public string RecentDocumentList { get; set; } = "";

        public string RecentDocumentOpenFolder { get; set; }

        public string RecentTemplateOpenFolder { get; set; }

        public string RecentTemplateSaveFolder { get; set; }

        /// <summary>Bounds of the main window when it is neither maximized nor minimized; empty before the first run.</summary>
        public Rectangle WindowPlacement { get; set; } = Rectangle.Empty;

        public bool IsMaximized { get; set; }

        /// <summary>Splitter positions of the main window; -1 keeps the designed position.</summary>
        public int SplitterDistance1 { get; set; } = -1;

        public int SplitterDistance2 { get; set; } = -1;

        public int StructureSelectorWidth { get; set; }

        public int StructureSelectorHeight { get; set; }

        public bool StructureSelectorMaximized { get; set; }

        internal static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TemplateEditor", "Config.xml");

        /// <summary>Reads the saved settings, or returns the defaults when there are none or they can't be read.</summary>
        internal static Config Load()
        {
            if (File.Exists(FilePath))
            {
                try
                {
                    using (var stream = File.OpenRead(FilePath))
                        return (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    // A damaged file: start again from the defaults.
                }
            }
            return new Config();
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
                new XmlSerializer(typeof(Config)).Serialize(stream, this);
        }

        internal Config Clone()
        {
            return (Config)MemberwiseClone();
        }
    }
}
