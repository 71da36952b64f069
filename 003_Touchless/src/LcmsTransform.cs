using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// Converts single CMYK pixels to sRGB through Little CMS. The 32- or 64-bit native library is
/// chosen by IntPtr.Size, so lcms2.dll and lcms264.dll must both sit next to the process.
/// </summary>
class LcmsTransform
{
    #region Enums
    /// <summary>
    /// Values are passed straight to cmsCreateTransform as format descriptors and must match the
    /// native library's own constants.
    /// </summary>
    public enum PixelFormat2 : uint
    {
        Rgb8 = 262169,
        Rgba8 = 262297,
        PlanarRgba8 = 266393,
        Bgr8 = 263193,
        Rgb16 = 262170,
        PlanarRgb16 = 266266,
        Rgba16 = 262298,
        Rgba32Swapped = 264436,
        Rgb16Swapped = 264218,
        Lab8 = 655385,
        Lab16 = 655386,
        Cmyk16 = 589858,
        Xyz16 = 917530,
        Cmyk8 = 393249,
        Rgb32 = 4456476,
        RgbDouble = 4456472,
    }
    /// <summary>
    /// The numeric values are passed to the native library as ints, so they must not be renumbered.
    /// </summary>
    public enum RenderingIntent
    {
        Perceptual = 0,
        RelativeColorimetric = 1,
        Saturation = 2,
        AbsoluteColorimetric = 3
    }
    #endregion

    #region Imports
    [DllImport("lcms2.dll", EntryPoint = "cmsCreate_sRGBProfile")]
    private static extern IntPtr cmsCreate_sRGBProfile();

    [DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromFile")]
    private static extern IntPtr cmsOpenProfileFromFile(string ICCProfile, string sMode);

    [DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromMem")]
    private static extern IntPtr cmsOpenProfileFromMem(
        IntPtr MemPtr,
        uint dwSize
    );

    [DllImport("lcms2.dll", EntryPoint = "cmsCreateTransform")]
    private static extern IntPtr cmsCreateTransform(
        HandleRef Input,
        PixelFormat2 InputFormat,
        HandleRef Output,
        PixelFormat2 OutputFormat,
        int Intent,
        uint flags);

    [DllImport("lcms2.dll", EntryPoint = "cmsDoTransform")]
    private static extern void cmsDoTransform(
        HandleRef Transform,
        IntPtr InputBuffer,
        IntPtr OutputBuffer,
        uint Size);

    [DllImport("lcms2.dll", EntryPoint = "cmsDeleteTransform")]
    private static extern void cmsDeleteTransform(HandleRef Transform);

    [DllImport("lcms2.dll", EntryPoint = "cmsCloseProfile")]
    private static extern int cmsCloseProfile(HandleRef Profile);

    /// <summary>
    /// These mirror the imports above against the 64-bit library. Each call site picks one set by
    /// IntPtr.Size.
    /// </summary>
    [DllImport("lcms264.dll", EntryPoint = "cmsCreate_sRGBProfile")]
    private static extern IntPtr cmsCreate_sRGBProfile64();

    [DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromFile")]
    private static extern IntPtr cmsOpenProfileFromFile64(string ICCProfile, string sMode);

    [DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromMem")]
    private static extern IntPtr cmsOpenProfileFromMem64(
        IntPtr MemPtr,
        uint dwSize
    );

    [DllImport("lcms264.dll", EntryPoint = "cmsCreateTransform")]
    private static extern IntPtr cmsCreateTransform64(
        HandleRef Input,
        PixelFormat2 InputFormat,
        HandleRef Output,
        PixelFormat2 OutputFormat,
        int Intent,
        uint flags);

    [DllImport("lcms264.dll", EntryPoint = "cmsDoTransform")]
    private static extern void cmsDoTransform64(
        HandleRef Transform,
        IntPtr InputBuffer,
        IntPtr OutputBuffer,
        uint Size);

    [DllImport("lcms264.dll", EntryPoint = "cmsDeleteTransform")]
    private static extern void cmsDeleteTransform64(HandleRef Transform);

    [DllImport("lcms264.dll", EntryPoint = "cmsCloseProfile")]
    private static extern int cmsCloseProfile64(HandleRef Profile);
    #endregion

    #region Private Fields
    /// <summary>
    /// The HandleRefs keep this object reachable while a native call using these handles runs.
    /// </summary>
    private HandleRef handleRefProfileInput;
    private HandleRef handleRefProfileOutput;
    private HandleRef handleRefTransform;
    #endregion

    public LcmsTransform()
    {
        // An 8-byte pointer means a 64-bit process, which can only load lcms264.dll.
        bool b64 = System.IntPtr.Size == 8;

        // The manifest resource name is the assembly name plus the file name. Renaming the
        // assembly or moving the .icc file changes it.
        string profile = Assembly.GetExecutingAssembly().GetName().Name + ".USWebCoatedSWOP.icc";

        // Load the input profile (the embedded CMYK profile)
        handleRefProfileInput = LoadProfileFromResource(profile, this);
        // Load the output profile (in this case the standard sRGB profile)
        IntPtr profileOutput = (b64) ? cmsCreate_sRGBProfile64() : cmsCreate_sRGBProfile();
        // The transform below needs both profile handles, so both profiles must be opened first.
        handleRefProfileOutput = new HandleRef(this, profileOutput);

        // Create transform with the two color profiles, target format, and transform mode
        IntPtr transform = (b64) ? cmsCreateTransform64(
            handleRefProfileInput,
            PixelFormat2.Cmyk8,
            handleRefProfileOutput,
            PixelFormat2.Rgb8,
            (int)RenderingIntent.Perceptual,
            0) : cmsCreateTransform(
            handleRefProfileInput,
            PixelFormat2.Cmyk8,
            handleRefProfileOutput,
            PixelFormat2.Rgb8,
            (int)RenderingIntent.Perceptual,
            0);

        // The transform is fixed to 4-byte CMYK in and 3-byte RGB out, which ConvertPixel's buffer
        // sizes depend on.
        handleRefTransform = new HandleRef(this, transform);
    }

    /// <summary>
    /// Releases the native transform and profiles when this object is collected. The transform is
    /// deleted before the profiles it was built from are closed.
    /// </summary>
    ~LcmsTransform()
    {
        // The same pointer-size test as in the constructor, so handles are released by the library
        // that created them.
        bool b64 = System.IntPtr.Size == 8;

        if (b64)
        {
            cmsDeleteTransform64(handleRefTransform);
            // Close the profiles
            cmsCloseProfile64(handleRefProfileOutput);
            cmsCloseProfile64(handleRefProfileInput);
        }
        else
        {
            cmsDeleteTransform(handleRefTransform);
            // Close the profiles
            cmsCloseProfile(handleRefProfileOutput);
            cmsCloseProfile(handleRefProfileInput);
        }
    }  

    // Convert an internal .NET color profile (byte[]) into something the unmanaged
    // LittleCMS dll can work with (convert to HandleRef since unmanaged code can't
    // accept managed references.
    public static HandleRef LoadProfileFromResource(string fileNamePath, object owner)
    {
        //read the profile into a byte array
        using (Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileNamePath))
        {
            // GetManifestResourceStream returns null for an unknown name, so a wrong resource name
            // throws here.
            byte[] bufferProfile = new byte[fileStream.Length];
            fileStream.Read(bufferProfile, 0, (int)fileStream.Length);

            //allocate unmanaged memory to store the profile
            IntPtr pointerProfile = Marshal.AllocHGlobal(bufferProfile.Length);
            //copy the managed byte array to the unmanaged memory buffer
            Marshal.Copy(bufferProfile, 0, pointerProfile, bufferProfile.Length);

            //open the input profile
            IntPtr profileInput = (System.IntPtr.Size == 8) ? cmsOpenProfileFromMem64(pointerProfile, (uint)bufferProfile.Length) : cmsOpenProfileFromMem(pointerProfile, (uint)bufferProfile.Length);

            //free the unmanaged memory
            Marshal.FreeHGlobal(pointerProfile);

            // The owner object is kept reachable through the HandleRef for as long as the handle
            // is used.
            return new HandleRef(owner, profileInput);
        }
    }

    // Load an ICC profile from a Stream into the colormanagement system
    public static HandleRef LoadProfileFromStream(Stream stream, object owner)
    {
        // The stream must support Length, so non-seekable streams cannot be used.
        byte[] buffer = new byte[stream.Length];
        stream.Read(buffer, 0, (int)stream.Length);

        //allocate unmanaged memory to store the profile
        IntPtr pointerProfile = Marshal.AllocHGlobal(buffer.Length);
        //copy the managed byte array to the unmanaged memory buffer
        Marshal.Copy(buffer, 0, pointerProfile, buffer.Length);

        //open the input profile
        IntPtr profileInput = (System.IntPtr.Size == 8) ? cmsOpenProfileFromMem64(pointerProfile, (uint)buffer.Length) : cmsOpenProfileFromMem(pointerProfile, (uint)buffer.Length);

        //free the unmanaged memory
        Marshal.FreeHGlobal(pointerProfile);

        // The caller owns the returned profile and must close it with the matching library.
        return new HandleRef(owner, profileInput);
    }

    /// <summary>
    /// Transform the input data from managed memory space to unmanaged memory space and then call the unmanaged 
    /// color transform DLL to actually transform the colors. Then re-load the output transformed data back to managed memory and return to the calling function.
    /// </summary>
    /// <returns>The C, M, Y, K values translated to three RGB bytes.</returns>
    public byte[] ConvertPixel(System.Byte C, System.Byte M, System.Byte Y, System.Byte K)
    {
        // The order C, M, Y, K matches the Cmyk8 input format given to the transform.
        byte[] inputData = new byte[4];

        inputData[0] = C; inputData[1] = M; inputData[2] = Y; inputData[3] = K;

        //allocate unmanaged memory to store the input data
        IntPtr pointerInput = Marshal.AllocHGlobal(inputData.Length);
        //copy the managed byte array to the unmanaged memory buffer
        Marshal.Copy(inputData, 0, pointerInput, inputData.Length);

        //allocate unmanaged memory to store the output transformed data
        byte[] outputData = new byte[3]; //initialize to 3 bytes for RGB
        // Three bytes hold one Rgb8 output pixel.
        IntPtr pointerOutput = Marshal.AllocHGlobal(outputData.Length);
        Marshal.Copy(outputData, 0, pointerOutput, outputData.Length);

        //apply the color transform
        if (System.IntPtr.Size == 8)
        {
            // The final argument is a pixel count, not a byte count. One pixel reads 4 bytes and
            // writes 3.
            cmsDoTransform64(this.handleRefTransform, pointerInput, pointerOutput, 1);
        }
        else
        {
            cmsDoTransform(this.handleRefTransform, pointerInput, pointerOutput, 1);
        }

        //copy the resulting unmanaged data back into the managed data structure
        Marshal.Copy(pointerOutput, outputData, 0, outputData.Length);

        //free the unmanaged memory
        Marshal.FreeHGlobal(pointerInput);
        // Both buffers are freed on every call, so nothing native outlives a single conversion.
        Marshal.FreeHGlobal(pointerOutput);

        return outputData; //packaged as RGB
    }
}
