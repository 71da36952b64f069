/*
 * Keeps a shared table of interface strings and finds which localization resource files are
 * present. Intern and FindKeyByValue both work on the public static InternTable dictionary. Intern
 * adds any unseen key mapped to itself, so later reverse lookups by value also find those strings.
 * GetAvailableLanguages works on its own: it scans a Localizations folder beside the running
 * assembly, or one level above it, for language resource files and returns their lowercased base
 * names without the English one. No call order is needed, because the static initializer fills the
 * table before first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

/// <summary>
/// All members are static and share one table, so every caller sees entries that any other caller
/// added through Intern.
/// </summary>
internal static class StringInterner
{
    /// <summary>
    /// Returns the stored value for key, adding key mapped to itself when it is absent. For
    /// example, Intern("Save") on a table without that key adds ("Save", "Save") and returns it.
    /// For a key already present, the stored value is returned, which may differ from the argument
    /// if other code changed the entry. A null key throws ArgumentNullException from ContainsKey.
    /// </summary>
    public static string Intern(string key)
    {
        if (!InternTable.ContainsKey(key))
        {
            // Mapping the key to itself lets a later FindKeyByValue call with the same text return
            // this key.
            InternTable.Add(key, key);
        }
        return InternTable[key];
    }
    /// <summary>
    /// Scans the whole table with ordinal string equality and returns the first matching key in
    /// dictionary enumeration order. Returns null when no value matches, so a null result cannot be
    /// told apart from an absent entry.
    /// </summary>
    public static string FindKeyByValue(string value)
    {
        foreach (KeyValuePair<string, string> item in InternTable)
        {
            if (item.Value == value)
            {
                return item.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Turns a file named "Languages.FR.resources" into "languages.fr", keeping the "languages."
    /// prefix. The list is empty when neither folder exists or no file matches.
    /// </summary>
    public static List<string> GetAvailableLanguages()
    {
        const string localizationsDir = @"Localizations";

        var result = new List<string>();

        // GetDirectoryName returns null for a root path. The empty fallback on the next line then
        // makes the search relative to the current working directory.
        var baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (baseDir == null) baseDir = string.Empty;

        var localizedDir = Path.Combine(baseDir, localizationsDir);
        // Falls back to a Localizations folder one level above the assembly folder, written with a
        // backslash separator.
        if (!Directory.Exists(localizedDir)) localizedDir = Path.Combine(baseDir, @"..\Localizations");
        // Searches only the top directory. files stays null when neither folder exists, and the
        // check below turns that into an empty result instead of an exception.
        var files = Directory.Exists(localizedDir) ? Directory.GetFiles(localizedDir, @"languages.*.resources", SearchOption.TopDirectoryOnly) : null;
        if (files != null)
        {
            foreach (var file in files)
            {
                // Lowercasing makes the English check and the returned names independent of how
                // the file names are cased on disk.
                var fileName = Path.GetFileNameWithoutExtension(file).ToLower();
                // Leaves the English resource file out. Every other match is added in the order
                // GetFiles returned it.
                if (fileName != @"languages.en") result.Add(fileName);
            }
        }
        return result;
    }

    /// <summary>
    /// Each entry maps an interface string to itself. The collection initializer calls Add for
    /// every pair, so a duplicate key would throw during type initialization and make the whole
    /// class unusable. The field reference is readonly but its contents are not, because Intern
    /// adds to it at run time.
    /// </summary>
    public static readonly Dictionary<string, string> InternTable = new Dictionary<string, string>
    {
        { "OK", "OK" },
        { "Cancel", "Cancel" },
        { "No", "No" },
        { "Yes", "Yes" },
        { "About {0}", "About {0}" },
        { "Acceptable Focus Distance (FD) Error (%)", "Acceptable Focus Distance (FD) Error (%)" },
        { "Acceptable Focus Distance (FD) Error (m)", "Acceptable Focus Distance (FD) Error (m)" },
        { "Achievable Absolute Altitude Accuracy (m)", "Achievable Absolute Altitude Accuracy (m)" },
        { "Activation Key", "Activation Key" },
        { "Around the Asteroid", "Around the Asteroid" },
        { "Assessed Drag Bias (N)", "Assessed Drag Bias (N)" },
        { "Assessed Drag Factor", "Assessed Drag Factor" },
        { "Attempt to Transmit During Asteroid Eclipse and At Signal Peak", "Attempt to Transmit During Asteroid Eclipse and At Signal Peak" },
        { "Beam Width", "Beam Width" },
        { "Boom Deployment", "Boom Deployment" },
        { "Boom deployment not studied", "Boom deployment not studied" },
        { "Boom not deployed", "Boom not deployed" },
        { "Camera", "Camera" },
        { "Centroid Diameter (m)", "Centroid Diameter (m)" },
        { "Centroid GPS", "Centroid GPS" },
        { "Centroid Raw", "Centroid Raw" },
        { "Check for Updates", "Check for Updates" },
        { "Click to Buy...", "Click to Buy..." },
        { "Clock Drift", "Clock Drift" },
        { "Cloudy", "Cloudy" },
        { "designed for use", "designed for use" },
        { "Cold", "Cold" },
        { "Continue Investigation", "Continue Investigation" },
        { "Control Logs", "Control Logs" },
        { "Controlled Absolute Altitude Accuracy (m)", "Controlled Absolute Altitude Accuracy (m)" },
        { "Copy", "Copy" },
        { "Co-rotational Pitch Angle", "Co-rotational Pitch Angle" },
        { "Cross-Track Deviation (m)", "Cross-Track Deviation (m)" },
        { "Cross-Track Distance (m)", "Cross-Track Distance (m)" },
        { "Cubed-Sphere Grid Dimension", "Cubed-Sphere Grid Dimension" },
        { "Cut Deployment Pin", "Cut Deployment Pin" },
        { "Date and Time", "Date and Time" },
        { "Default", "Default" },
        { "Default Calibration", "Default Calibration" },
        { "Define Goals", "Define Goals" },
        { "Design Summary", "Design Summary" },
        { "Desired Boom Length at Mode 2 (m)", "Desired Boom Length at Mode 2 (m)" },
        { "Desired Boom Length at Mode 5 (m)", "Desired Boom Length at Mode 5 (m)" },
        { "Desired Boom Length at Mode 6 (m)", "Desired Boom Length at Mode 6 (m)" },
        { "Desired Boom Length at Mode 9 (m)", "Desired Boom Length at Mode 9 (m)" },
        { "Desired Maximum Mass (kg)", "Desired Maximum Mass (kg)" },
        { "Desired Off-pitch Viewing Angle (deg)", "Desired Off-pitch Viewing Angle (deg)" },
        { "Desired Range at Mode 2 (km)", "Desired Range at Mode 2 (km)" },
        { "Desired Range at Mode 5 (km)", "Desired Range at Mode 5 (km)" },
        { "Desired Range at Mode 6 (km)", "Desired Range at Mode 6 (km)" },
        { "Desired Range at Mode 9 (km)", "Desired Range at Mode 9 (km)" },
        { "Desired Yaw Angle (deg)", "Desired Yaw Angle (deg)" },
        { "Diffraction Limited Spot Diameter (m)", "Diffraction Limited Spot Diameter (m)" },
        { "Difference", "Difference" },
        { "Direction of Acceptable Normal Eclipse Lighting (deg)", "Direction of Acceptable Normal Eclipse Lighting (deg)" },
        { "Direction of Preferred Normal Eclipse Lighting (deg)", "Direction of Preferred Normal Eclipse Lighting (deg)" },
        { "Distance to the Lower/Higher Limit", "Distance to the Lower/Higher Limit" },
        { "Distance to the Limb (m)", "Distance to the Limb (m)" },
        { "Edit GPS-Raw Ranges", "Edit GPS-Raw Ranges" },
        { "Effective Volume per Telescope (m^3)", "Effective Volume per Telescope (m^3)" },
        { "Entropy", "Entropy" },
        { "Enable Reverse Flight", "Enable Reverse Flight" },
        { "Engineering Assessed (C)", "Engineering Assessed (C)" },
        { "Engineering Optimistic (C)", "Engineering Optimistic (C)" },
        { "Engineering Pessimistic (C)", "Engineering Pessimistic (C)" },
        { "Engineering Units", "Engineering Units" },
        { "Enter Value", "Enter Value" },
        { "Expected Mass (kg)", "Expected Mass (kg)" },
        { "Expected Yaw Angle Range (deg)", "Expected Yaw Angle Range (deg)" },
        { "Expected Pitch SCET", "Expected Pitch SCET" },
        { "Expected Roll SCET", "Expected Roll SCET" },
        { "Explain", "Explain" },
        { "Is (%) Duration of the Eclipse at Altitude Lower than (m)", "Is (%) Duration of the Eclipse at Altitude Lower than (m)" },
        { "Failed", "Failed" },
        { "Fine", "Fine" },
        { "Fisheye (+Y)", "Fisheye (+Y)" },
        { "Flight Assignment", "Flight Assignment" },
        { "Flight Hour", "Flight Hour" },
        { "Focal Length (m)", "Focal Length (m)" },
        { "Focused", "Focused" },
        { "Folded Boom Envelope", "Folded Boom Envelope" },
        { "Folded Boom Moment of Inertia", "Folded Boom Moment of Inertia" },
        { "Folded Boom Order of the Transverse Spatial Frequency Mode", "Folded Boom Order of the Transverse Spatial Frequency Mode" },
        { "Folded Boom Order of the Lateral Spatial Frequency Mode", "Folded Boom Order of the Lateral Spatial Frequency Mode" },
        { "Focal Length Temperature Coefficient (m/K)", "Focal Length Temperature Coefficient (m/K)" },
        { "Fuel (kg)", "Fuel (kg)" },
        { "Gain", "Gain" },
        { "Gain (dBi)", "Gain (dBi)" },
        { "Gamma Distribution Scaling Factor", "Gamma Distribution Scaling Factor" },
        { "Gaussian Distribution Scaling Factor (m)", "Gaussian Distribution Scaling Factor (m)" },
        { "Goals", "Goals" },
        { "Highest Order of Error Propagation", "Highest Order of Error Propagation" },
        { "Highest Order of Modeled Asteroid Gravity Field", "Highest Order of Modeled Asteroid Gravity Field" },
        { "Highest Order of Modeled Asteroid Magnetic Field", "Highest Order of Modeled Asteroid Magnetic Field" },
        { "Hot", "Hot" },
        { "Image Diameter (m)", "Image Diameter (m)" },
        { "Image SNR", "Image SNR" },
        { "Including", "Including" },
        { "Including Activation Key", "Including Activation Key" },
        { "Inclination (deg)", "Inclination (deg)" },
        { "Payleod Data Mass (kb)", "Payleod Data Mass (kb)" },
        { "Important", "Important" },
    };
}
