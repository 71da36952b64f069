using System.Drawing;

namespace TemplateEditor.Properties
{
    // The editor's resource file is not in the first commit. Its texts are missing, so each text returns its own
    // name (as the hidden-string stand-ins do); each picture is a blank placeholder of the size the code shows.
    internal static class Resources
    {
        internal static string Form1_NewFile_EmptyList => nameof(Form1_NewFile_EmptyList);
        internal static string Form1_NewForm_No_box => nameof(Form1_NewForm_No_box);
        internal static string Form1_NewForm_Square_box => nameof(Form1_NewForm_Square_box);
        internal static string Form1_NewForm_Untitled => nameof(Form1_NewForm_Untitled);
        internal static string Form1_OnOpenFileClick_Text_files____txt__csv____dat__PDF_files____pdf_all_files________ => nameof(Form1_OnOpenFileClick_Text_files____txt__csv____dat__PDF_files____pdf_all_files________);
        internal static string Form1_OnOpenTemplateClick_XML_files____xml____extemplate___extemplate_all_fiels________ => nameof(Form1_OnOpenTemplateClick_XML_files____xml____extemplate___extemplate_all_fiels________);
        internal static string Form1_Open1 => nameof(Form1_Open1);
        internal static string Form1_Options_License_Pds_Form_Data_Extractor => nameof(Form1_Options_License_Pds_Form_Data_Extractor);
        internal static string Form1_RegisterUsageReward_EmptyList => nameof(Form1_RegisterUsageReward_EmptyList);
        internal static string Form1_SetTitle____0___1___2_____Version___3____4_ => nameof(Form1_SetTitle____0___1___2_____Version___3____4_);
        internal static string Form1_We => nameof(Form1_We);
        internal static string Form1__1 => nameof(Form1__1);
        internal static string Form1__2 => nameof(Form1__2);
        internal static string Form1__3 => nameof(Form1__3);
        internal static string Form1__4 => nameof(Form1__4);
        internal static string Form1__5 => nameof(Form1__5);
        internal static string Form1__6 => nameof(Form1__6);
        internal static string Form1__7 => nameof(Form1__7);

        // Toolbar pictures (the tool strips scale images to 24 x 24).
        internal static Bitmap BitmapResource2 => new Bitmap(24, 24);
        internal static Bitmap BitmapResource3 => new Bitmap(24, 24);
        internal static Bitmap BitmapResource13 => new Bitmap(24, 24);
        internal static Bitmap BitmapResource14 => new Bitmap(24, 24);

        // The button inside the structure path box (20 pixels wide).
        internal static Bitmap BitmapResource4 => new Bitmap(16, 16);

        // Object list icons: drawn 2 pixels into the list's 16 pixel icon column.
        internal static Bitmap BitmapResource5 => new Bitmap(14, 14);
        internal static Bitmap BitmapResource6 => new Bitmap(14, 14);
        internal static Bitmap BitmapResource7 => new Bitmap(14, 14);
        internal static Bitmap BitmapResource8 => new Bitmap(14, 14);
        internal static Bitmap BitmapResource9 => new Bitmap(14, 14);
        internal static Bitmap BitmapResource10 => new Bitmap(14, 14);

        // Splash screen picture (500 x 96) and the toolbar logo (90 x 31).
        internal static Bitmap BitmapResource11 => new Bitmap(500, 96);
        internal static Bitmap BitmapResource12 => new Bitmap(90, 31);
    }
}
