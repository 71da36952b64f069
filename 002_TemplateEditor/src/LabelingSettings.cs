using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TemplateEditor
{
    /// <summary>
    /// Optional relabeling of the editor: read at start from LabelingSettings.xml beside the program.
    /// Without that file <see cref="Program.LabelingSettings"/> stays null and the editor shows its own title and buttons.
    /// </summary>
    public class LabelingSettings
    {
        public bool HideToolbarLogo { get; set; }

        public bool HideToolbarAdvertisingButtons { get; set; }

        /// <summary>Application name shown in the title bar instead of the editor's own.</summary>
        public string CustomAppTitle { get; set; }

        internal static string FilePath => Path.Combine(Application.StartupPath, "LabelingSettings.xml");

        internal static LabelingSettings Load()
        {
            if (!File.Exists(FilePath))
                return null;
            using (var stream = File.OpenRead(FilePath))
                return (LabelingSettings)new XmlSerializer(typeof(LabelingSettings)).Deserialize(stream);
        }
    }
}
