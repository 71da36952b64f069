/// <summary>
/// Parses a PDF function, given either an object number or inline dictionary text, and evaluates it
/// either to raw output values or to an RGB triple on a 0–255 scale. Initialize reads FunctionType,
/// Domain and Range first. It then reads the entries for the type: a sampled table (0), exponential
/// C0/C1/N (2), stitching subfunctions with Bounds and Encode (3), or a PostScript program handed
/// to an interpreter (4). Constructing a stitching function constructs its subfunctions
/// recursively, and a thread-static list of object numbers under construction stops a function from
/// containing itself. Evaluate and EvaluateRgb clamp inputs to Domain, dispatch on the type, and
/// for stitching forward a remapped input to one subfunction.
/// </summary>
class PdfFunction {
    /// <summary>
    /// Holds the function dictionary and, for functions read from an object, its stream data;
    /// inline dictionary text gets a stream built with -1 object and generation numbers.
    /// </summary>
    protected StreamObject stream;
    protected PdfDocument document;
    /// <summary>
    /// Filter-decoded sample table for type 0, read as packed big-endian values with all outputs of
    /// one sample stored next to each other.
    /// </summary>
    private byte[] samples;
    private int functionType;
    private double[] domain;
    private double[] range;
    /// <summary>
    /// Sample count for each input dimension, from /Size; it bounds sample positions and gives the
    /// strides of the multi-input table.
    /// </summary>
    private int[] size;
    protected int bitsPerSample;
    /// <summary>
    /// For type 0, one [min, max] pair per input mapping Domain onto sample positions; for type 3,
    /// one pair per subfunction mapping its subdomain onto that subfunction's input.
    /// </summary>
    private double[] encode;
    /// <summary>
    /// Maps raw sample integers onto output values, one pair per output; when /Decode is absent it
    /// is the same array as range.
    /// </summary>
    private double[] decode;
    private double exponent;
    private PdfFunction[] functions;
    private double[] bounds;
    /// <summary>
    /// Created only for type 4 functions whose stream has data; EvaluatePostScript throws when it
    /// is null.
    /// </summary>
    private PostScriptInterpreter interpreter;
    /// <summary>
    /// Object numbers whose functions are being constructed on this thread. Because initializers of
    /// ThreadStatic fields do not run on every thread, Initialize creates the list lazily.
    /// </summary>
    [System.ThreadStatic]
    private static System.Collections.Generic.List<int> openObjects;
    public PdfDictionary Dictionary { get { return stream.Dictionary; } }
    public int FunctionType { get { return functionType; } }
    public double[] Domain { get { return domain; } }
    protected double[] C0 { get { return c0; } }
    protected double[] C1 { get { return c1; } }
    public int BitsPerSample { get { return bitsPerSample; } }
    /// <summary>
    /// Number of output components; it stays 1 unless a Range entry sets it to half the Range
    /// length, and the RGB conversions pick gray, RGB or CMYK from it.
    /// </summary>
    public int ComponentCount { get { return componentCount; } set { componentCount = value; } }
    protected int componentCount = 1;
    private int order = 1;
    /// <summary>
    /// Defaults used when /C0 and /C1 are absent, so a type 2 function then yields the single value
    /// x raised to N.
    /// </summary>
    private double[] c0 = new double[1];
    private double[] c1 = new double[]{ 1d };
    /// <summary>
    /// Performs no setup: document, stream and every function entry stay unset until Initialize is
    /// called.
    /// </summary>
    protected PdfFunction( PdfDocument pdfDocument ) {
    }
    public PdfFunction( int objectNumber, PdfDocument pdfDocument ) {
        // An object number is looked up in the document, and the number is tracked against
        // self-reference while the type entries are read.
        Initialize( objectNumber, null, pdfDocument);
    }
    public PdfFunction( string dictionaryText, PdfDocument pdfDocument ) {
        // Inline text passes -1, which skips the self-reference tracking because inline functions
        // have no object number.
        Initialize( -1, dictionaryText, pdfDocument);
    }
    /// <summary>
    /// Builds the stream from text or from the document, reads the common entries, then the type
    /// entries inside the recursion guard. ReadCommonEntries must run first, because the switch
    /// below depends on functionType and the type readers use domain and range.
    /// </summary>
    protected void Initialize( int objectNumber, string dictionaryText, PdfDocument pdfDocument ) {
        document = pdfDocument;
        if ( dictionaryText != null ) {
            stream = new StreamObject( -1L, -1, new PdfDictionary( dictionaryText), null);
        } else {
            stream = pdfDocument.GetStreamByNumber( objectNumber);
            // Some objects yield a stream without its dictionary, so the dictionary is fetched as
            // a plain object instead.
            if ( stream.Dictionary == null || stream.Dictionary.Count == 0 ) {
                stream.Dictionary = pdfDocument.GetObject( objectNumber);
            }
            if ( stream.Data == null ) {
                // Stream data that has not been decoded yet is filter-decoded here, so the type
                // readers see the decoded bytes.
                stream.Data = PdfFilterDecoder.DecodeStreamData( stream, pdfDocument);
            }
        }
        if ( stream.Dictionary == null ) {
            // Without a dictionary no entry can be read; for inline text the message shows -1.
            throw new ControlException( "PDFFunction, " + objectNumber.ToString() + " failed");
        }
        ReadCommonEntries();
        // Example: if object 12 is a stitching function whose /Functions lists 12 0 R, the nested
        // constructor finds 12 already in the list and throws instead of recursing without end.
        if ( objectNumber >= 0 ) {
            if ( openObjects == null ) {
                openObjects = new System.Collections.Generic.List<int>();
            }
            if ( openObjects.Contains( objectNumber) ) {
                throw new ControlException( "PDFFunction, " + objectNumber.ToString() + " refers to itself");
            }
            openObjects.Add( objectNumber);
        }
        // The finally block removes the number even when a reader throws, so the list stays clean.
        // It also means two sibling references to the same object, such as [5 0 R 5 0 R], are both
        // allowed, since the first is removed before the second is built.
        try {
            switch ( functionType ) {
            case 0:
                ReadSampledEntries();
                break;
            case 2:
                ReadExponentialEntries();
                break;
            case 3:
                ReadStitchingEntries();
                break;
            case 4:
                ReadPostScriptEntries();
                break;
            // Any other type keeps only the common entries; Evaluate then returns a single zero
            // and EvaluateRgb returns black.
            default:
                break;
            }
        } finally {
            if ( objectNumber >= 0 ) {
                openObjects.Remove( objectNumber);
            }
        }
    }
    /// <summary>
    /// Each parse is wrapped so that the thrown exception carries the full dictionary text along
    /// with the original message.
    /// </summary>
    private void ReadCommonEntries() {
        try {
            functionType = PdfUtil.ParseInt( stream.Dictionary["/FunctionType"]);
        } catch( System.Exception ex ) {
            throw new ControlException( "PDFFunction: read FunctionType failed, " + ex.Message + ", Dictionary: " + stream.Dictionary.ToString());
        }
        try {
            domain = PdfUtil.ParseDoubleArray( document.ResolveReferences( stream.Dictionary["/Domain"]));
        } catch( System.Exception ex ) {
            throw new ControlException( "PDFFunction: read Domain failed, " + ex.Message + ", Dictionary: " + stream.Dictionary.ToString());
        }
        try {
            if ( stream.Dictionary["/Range"] != null ) {
                range = PdfUtil.ParseDoubleArray( document.ResolveReferences( stream.Dictionary["/Range"]));
                // Example: Range [0 1 0 1 0 1] gives componentCount 3.
                componentCount = range.Length / 2;
            }
        } catch( System.Exception ex ) {
            throw new ControlException( "PDFFunction: read Range failed, " + ex.Message + ", Dictionary: " + stream.Dictionary.ToString());
        }
        // Types 0 and 4 take their output count from Range, so it is mandatory for them; types 2
        // and 3 may omit it and then skip clipping.
        if ( functionType == 0 || functionType == 4 ) {
            if ( range == null ) {
                throw new ControlException( "PDFFunction: required Range array in Dictionary: " + stream.Dictionary.ToString());
            }
        }
    }
    /// <summary>
    /// Reads Size, BitsPerSample, the optional Order, Encode and Decode, and the sample bytes.
    /// Range is already known here because ReadCommonEntries required it for type 0.
    /// </summary>
    private void ReadSampledEntries() {
        string value = stream.Dictionary["/Size"];
        value = document.ResolveReferences( value);
        size = PdfUtil.ParseIntArray( value);
        bitsPerSample = PdfUtil.ParseInt( stream.Dictionary["/BitsPerSample"]);
        if ( stream.Dictionary["/Order"] != null ) {
            order = PdfUtil.ParseInt( stream.Dictionary["/Order"]);
        }
        if ( stream.Dictionary["/Encode"] != null ) {
            value = stream.Dictionary["/Encode"];
            value = document.ResolveReferences( value);
            encode = PdfUtil.ParseDoubleArray( value);
        } else {
            // The default maps each input's domain onto the full sample index range; example: Size
            // [256] gives encode [0 255].
            encode = new double[size.Length * 2];
            for ( int i = 0; i < size.Length; i++ ) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        if ( stream.Dictionary["/Decode"] != null ) {
            value = stream.Dictionary["/Decode"];
            value = document.ResolveReferences( value);
            decode = PdfUtil.ParseDoubleArray( value);
        } else {
            // The array is shared with range, so later writes to one would show in the other.
            decode = range;
        }
        // A sampled function cannot be evaluated without sample bytes, so empty or missing data
        // throws here rather than at evaluation.
        if ( stream.Data == null || stream.Data.Length == 0 ) {
            throw new ControlException( "PDFFunction: required stream in: " + stream.Dictionary.ToString());
        }
        samples = PdfFilterDecoder.DecodeStreamData( stream, document);
    }
    /// <summary>
    /// Reads the exponent N and the optional endpoint arrays; the field defaults stand in for
    /// missing C0 or C1.
    /// </summary>
    private void ReadExponentialEntries() {
        double n = PdfUtil.ParseDouble( stream.Dictionary["/N"]);
        exponent = n;
        if ( stream.Dictionary["/C0"] != null ) {
            string start = stream.Dictionary["/C0"];
            start = document.ResolveReferences( start);
            c0 = PdfUtil.ParseDoubleArray( start);
        }
        if ( stream.Dictionary["/C1"] != null ) {
            string end = stream.Dictionary["/C1"];
            end = document.ResolveReferences( end);
            c1 = PdfUtil.ParseDoubleArray( end);
        }
    }
    /// <summary>
    /// Parses the /Functions array. Inline &lt;&lt; &gt;&gt; dictionaries at the front are read
    /// first, then any indirect references, and each entry becomes a subfunction in array order.
    /// Bounds and Encode are read afterwards for segment selection.
    /// </summary>
    private void ReadStitchingEntries() {
        string text = stream.Dictionary["/Functions"];
        text = document.ResolveReferences( text);
        text = PdfUtil.StripArrayBrackets( text);
        text = PdfUtil.NormalizeSpaces( text);
        System.Collections.Generic.List<PdfFunction> list = new System.Collections.Generic.List<PdfFunction>();
        // Each pass cuts one inline dictionary at the first >>; example: "<< /FunctionType 2 ...
        // >> 7 0 R" yields one inline function and leaves "7 0 R".
        while ( PdfUtil.StartsWithText( text, "<<") ) {
            int end = text.IndexOf( ">>");
            PdfFunction inline = new PdfFunction( text.Substring( 2, end - 2).Trim(), document);
            list.Add( inline);
            text = text.Substring( end + 2).Trim();
        }
        object[] references = PdfUtil.ParseReferenceNumbers( text);
        // A lone reference may point to an indirect array object rather than a function, so its
        // /ObjectAsArray entry, when present, supplies the real reference list; example:
        // /Functions 9 0 R.
        if ( references.Length == 1 ) {
            StreamObject arrayObject = document.GetStreamByNumber( ( int)references[0]);
            if ( arrayObject.Dictionary.Contains( "/ObjectAsArray") ) {
                references = PdfUtil.ParseReferenceNumbers( arrayObject.Dictionary["/ObjectAsArray"]);
            }
        }
        for ( int i = 0; i < references.Length; i++ ) {
            // Each referenced function is constructed recursively, and openObjects catches cycles
            // through it.
            PdfFunction referenced = new PdfFunction( ( int)references[i], document);
            list.Add( referenced);
        }
        functions = list.ToArray();
        // Evaluation picks index 0 through bounds.Length, so k split points choose among k+1
        // functions, with Encode giving two numbers for each function.
        if ( stream.Dictionary["/Bounds"] != null ) {
            string boundsText = stream.Dictionary["/Bounds"];
            boundsText = document.ResolveReferences( boundsText);
            bounds = PdfUtil.ParseDoubleArray( boundsText);
        }
        if ( stream.Dictionary["/Encode"] != null ) {
            string encodeText = stream.Dictionary["/Encode"];
            encodeText = document.ResolveReferences( encodeText);
            encode = PdfUtil.ParseDoubleArray( encodeText);
        }
    }
    /// <summary>
    /// Decodes the stream into program text and configures the interpreter with the same Domain and
    /// Range; with no data the interpreter stays null.
    /// </summary>
    private void ReadPostScriptEntries() {
        if ( stream.Data != null ) {
            int length = stream.Data.Length;
            if ( length != 0 ) {
                string program = PdfUtil.BytesToString( PdfFilterDecoder.DecodeStreamData( stream, document));
                interpreter = new PostScriptInterpreter();
                interpreter.SetDomainFromValues( domain);
                interpreter.SetRangeFromValues( range);
                interpreter.SetExpression( program);
            }
        }
    }
    /// <summary>
    /// Evaluates a single input and converts the result to {red, green, blue}, starting by clamping
    /// x to the first Domain pair.
    /// </summary>
    public virtual int[] EvaluateRgb( double x ) {
        if ( x < domain[0] ) {
            x = domain[0];
        }
        if ( x > domain[1] ) {
            x = domain[1];
        }
        int red = 0, green = 0, blue = 0;
        switch ( functionType ) {
        case 0:
            {
                // Example: decode [0 1] and value 0.5 give 0.5 / 1 * 255 = 127.5, which Math.Round
                // turns into 128 (ties go to even).
                double[] values = EvaluateSampled( x);
                uint[] components = new uint[componentCount];
                for ( int i = 0; i < componentCount; i++ ) {
                    components[i] = ( uint)System.Math.Round( values[i] / decode[i * 2 + 1] * 255d);
                }
                // One component is treated as gray, three as RGB, four as CMYK; other counts leave
                // black.
                switch ( componentCount ) {
                case 1:
                    red = ( int)components[0];
                    green = ( int)components[0];
                    blue = ( int)components[0];
                    break;
                case 3:
                    red = ( int)components[0];
                    green = ( int)components[1];
                    blue = ( int)components[2];
                    break;
                case 4:
                    // CMYK to RGB: each channel is (255 - K) * (255 - C) / 255 in integer math;
                    // example: C 0 and K 51 give 204 * 255 / 255 = 204.
                    uint inverse = 255u - components[3];
                    red = ( int)( inverse * ( 255u - components[0])) / 255;
                    green = ( int)( inverse * ( 255u - components[1])) / 255;
                    blue = ( int)( inverse * ( 255u - components[2])) / 255;
                    break;
                default:
                    break;
                }
                break;
            }
        case 2:
            {
                double[] values = EvaluateExponential( x);
                // Per-output offset and factor; the defaults 0 and 255 send a value in [0, 1] to v
                // * 255.
                float[,] scale = new float[values.Length, 2];
                for ( int i = 0; i < values.Length; i++ ) {
                    scale[i, 0] = 0.0f;
                    scale[i, 1] = 255.0f;
                }
                if ( range != null ) {
                    for ( int i = 0; i < range.Length / 2; i++ ) {
                        // A Range pair [lo, hi] replaces them so that lo maps to 0 and hi to 255:
                        // offset -lo*255/(hi-lo), factor 255/(hi-lo). Example: Range [-1 1] gives
                        // offset 127.5 and factor 127.5, so the value 0 becomes 128.
                        if ( range[i * 2] != 0d ) {
                            scale[i, 0] = -( float)( range[i * 2] * 255d / ( range[i * 2 + 1] - range[i * 2]));
                        }
                        if ( range[i * 2 + 1] != 1d || range[i * 2] != 0d ) {
                            scale[i, 1] = ( float)( 255d / ( range[i * 2 + 1] - range[i * 2]));
                        }
                    }
                }
                // The output count chooses the color model: 1 gray, 2 red and green with blue 0, 3
                // RGB, 4 CMYK; more outputs throw.
                switch ( values.Length ) {
                case 1:
                    int gray = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    blue = gray;
                    green = gray;
                    red = gray;
                    break;
                case 2:
                    red = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    green = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    blue = 0;
                    break;
                case 3:
                    red = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    green = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    blue = ( int)System.Math.Round( scale[2, 0] + values[2] * scale[2, 1], 0);
                    break;
                case 4:
                    int cyan = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    int magenta = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    int yellow = ( int)System.Math.Round( scale[2, 0] + values[2] * scale[2, 1], 0);
                    int black = ( int)System.Math.Round( scale[3, 0] + values[3] * scale[3, 1], 0);
                    int inverse = 255 - black;
                    red = inverse * ( 255 - cyan) / 255;
                    green = inverse * ( 255 - magenta) / 255;
                    blue = inverse * ( 255 - yellow) / 255;
                    break;
                default:
                    throw new System.Exception( "more parameters in function type 2");
                }
                break;
            }
        case 3:
            {
                // Picks the subfunction. Example: Domain [0 1] and Bounds [0.3 0.6]. For x 0.2 no
                // bound matches, giving index 0 and segment [0, 0.3]. For x 0.45 the match is at i
                // 0, giving index 1 and segment [0.3, 0.6]. For x 0.8 the last bound matches,
                // giving index 2 and segment [0.6, 1].
                int index = 0;
                double[] segment = new double[]{ domain[0], bounds.Length != 0 ? bounds[0] : domain[1] };
                for ( int i = 0; i < bounds.Length; i++ ) {
                    if ( x >= bounds[i] ) {
                        if ( ( i + 1 < bounds.Length && x < bounds[i + 1] ) || i == bounds.Length - 1 ) {
                            index = i + 1;
                            segment[0] = bounds[i];
                            segment[1] = index < bounds.Length ? bounds[index] : domain[1];
                            break;
                        }
                    }
                }
                double[] encodeRange = new double[]{ encode[2 * index], encode[2 * index + 1] };
                // Linear map from the segment onto the Encode pair, since (e0-e1)/(s0-s1) equals
                // (e1-e0)/(s1-s0); example: Encode [0 1] on segment [0.3, 0.6] sends 0.45 to 0.5.
                x = encodeRange[0] + ( encodeRange[0] - encodeRange[1]) / ( segment[0] - segment[1]) * ( x - segment[0]);
                // The subfunction clamps to its own Domain and does its own RGB conversion, so
                // this function's Range is not applied.
                return functions[index].EvaluateRgb( x);
            }
        case 4:
            // PostScript functions only exist in the array overload, so the input is wrapped.
            return EvaluateRgb( new double[]{ x});
        default:
            {
                blue = 0;
                green = 0;
                red = 0;
                break;
            }
        }
        return new int[]{ red, green, blue};
    }
    /// <summary>
    /// Array-input variant of the RGB conversion. The input count must equal the Domain pairs, and
    /// clamping writes into the caller's array.
    /// </summary>
    public virtual int[] EvaluateRgb( double[] input ) {
        int inputCount = domain.Length / 2;
        if ( inputCount != input.Length ) {
            throw new ControlException( "PDFFunction: incorrect number of arguments");
        }
        for ( int i = 0; i < inputCount; i++ ) {
            if ( input[i] < domain[i * 2] ) {
                input[i] = domain[i * 2];
            }
            if ( input[i] > domain[i * 2 + 1] ) {
                input[i] = domain[i * 2 + 1];
            }
        }
        int red = 0, green = 0, blue = 0;
        switch ( functionType ) {
        case 0:
            {
                double[] values = EvaluateSampled( input);
                uint[] components = new uint[componentCount];
                for ( int i = 0; i < componentCount; i++ ) {
                    // Here outputs are multiplied by 255 directly, with no division by the decode
                    // maximum as in the single-input overload.
                    components[i] = ( uint)System.Math.Round( values[i] * 255d);
                }
                switch ( componentCount ) {
                case 1:
                    red = ( int)components[0];
                    green = ( int)components[0];
                    blue = ( int)components[0];
                    break;
                case 3:
                    red = ( int)components[0];
                    green = ( int)components[1];
                    blue = ( int)components[2];
                    break;
                case 4:
                    uint inverse = 255u - components[3];
                    red = ( int)( inverse * ( 255u - components[0])) / 255;
                    green = ( int)( inverse * ( 255u - components[1])) / 255;
                    blue = ( int)( inverse * ( 255u - components[2])) / 255;
                    break;
                default:
                    break;
                }
                break;
            }
        case 2:
            {
                // Exponential functions take one input even when Domain declares more.
                if ( input.Length > 1 ) {
                    throw new System.Exception( "PDFFunction: for function type 2 must have one input value");
                }
                double[] values = EvaluateExponential( input[0]);
                float[,] scale = new float[values.Length, 2];
                for ( int i = 0; i < values.Length; i++ ) {
                    scale[i, 0] = 0.0f;
                    scale[i, 1] = 255.0f;
                }
                if ( range != null ) {
                    for ( int i = 0; i < range.Length / 2; i++ ) {
                        if ( range[i * 2] != 0d ) {
                            scale[i, 0] = -( float)( range[i * 2] * 255d / ( range[i * 2 + 1] - range[i * 2]));
                        }
                        if ( range[i * 2 + 1] != 1d || range[i * 2] != 0d ) {
                            scale[i, 1] = ( float)( 255d / ( range[i * 2 + 1] - range[i * 2]));
                        }
                    }
                }
                switch ( values.Length ) {
                case 1:
                    int gray = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    blue = gray;
                    green = gray;
                    red = gray;
                    break;
                case 2:
                    red = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    green = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    blue = 0;
                    break;
                case 3:
                    red = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    green = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    blue = ( int)System.Math.Round( scale[2, 0] + values[2] * scale[2, 1], 0);
                    break;
                case 4:
                    int cyan = ( int)System.Math.Round( scale[0, 0] + values[0] * scale[0, 1], 0);
                    int magenta = ( int)System.Math.Round( scale[1, 0] + values[1] * scale[1, 1], 0);
                    int yellow = ( int)System.Math.Round( scale[2, 0] + values[2] * scale[2, 1], 0);
                    int black = ( int)System.Math.Round( scale[3, 0] + values[3] * scale[3, 1], 0);
                    int inverse = 255 - black;
                    red = inverse * ( 255 - cyan) / 255;
                    green = inverse * ( 255 - magenta) / 255;
                    blue = inverse * ( 255 - yellow) / 255;
                    break;
                default:
                    throw new System.Exception( "more parameters in function type 2");
                }
                break;
            }
        case 3:
            {
                if ( input.Length > 1 ) {
                    throw new System.Exception( "PDFFunction: for function type 3 must have one input value");
                }
                int index = 0;
                double[] segment = new double[]{ domain[0], bounds.Length != 0 ? bounds[0] : domain[1] };
                for ( int i = 0; i < bounds.Length; i++ ) {
                    if ( input[0] >= bounds[i] ) {
                        if ( ( i + 1 < bounds.Length && input[0] < bounds[i + 1] ) || i == bounds.Length - 1 ) {
                            index = i + 1;
                            segment[0] = bounds[i];
                            segment[1] = index < bounds.Length ? bounds[index] : domain[1];
                            break;
                        }
                    }
                }
                double[] encodeRange = new double[]{ encode[2 * index], encode[2 * index + 1] };
                // The remapped value is written back into input[0], and the same array is passed
                // to the subfunction.
                input[0] = encodeRange[0] + ( encodeRange[0] - encodeRange[1]) / ( segment[0] - segment[1]) * ( input[0] - segment[0]);
                return functions[index].EvaluateRgb( input);
            }
        case 4:
            {
                // PostScript outputs are scaled by 255 and rounded; the color model comes from
                // componentCount, which is Range length / 2.
                double[] values = EvaluatePostScript( input);
                for ( int i = 0; i < values.Length; i++ ) {
                    values[i] = System.Math.Round( values[i] * 255d);
                }
                switch ( componentCount ) {
                case 4:
                    int inverse = 255 - ( int)values[3];
                    red = inverse * ( 255 - ( int)values[0]) / 255;
                    green = inverse * ( 255 - ( int)values[1]) / 255;
                    blue = inverse * ( 255 - ( int)values[2]) / 255;
                    break;
                case 1:
                    red = ( int)values[0];
                    green = ( int)values[0];
                    blue = ( int)values[0];
                    break;
                case 3:
                    red = ( int)values[0];
                    green = ( int)values[1];
                    blue = ( int)values[2];
                    break;
                default:
                    break;
                }
                break;
            }
        default:
            {
                blue = 0;
                green = 0;
                red = 0;
                break;
            }
        }
        return new int[]{ red, green, blue};
    }
    /// <summary>
    /// Raw single-input evaluation; a Domain of more than one pair throws before any clamping.
    /// </summary>
    public double[] Evaluate( double x ) {
        int domainLength = domain.Length, maxLength = 2;
        if ( domainLength > maxLength ) {
            throw new System.Exception( "Need more input parameters");
        }
        if ( x < domain[0] ) {
            x = domain[0];
        }
        if ( x > domain[1] ) {
            x = domain[1];
        }
        switch ( functionType ) {
        case 0:
            {
                return EvaluateSampled( x);
            }
        case 2:
            {
                return EvaluateExponential( x);
            }
        case 3:
            {
                return EvaluateStitching( x);
            }
        case 4:
            {
                return EvaluatePostScript( new double[]{ x});
            }
        default:
            // Unknown types yield a single zero output.
            return new double[1];
        }
    }
    /// <summary>
    /// Raw multi-input evaluation. The input is checked against the Domain pairs and clamped in
    /// place before dispatch.
    /// </summary>
    public double[] Evaluate( double[] input ) {
        int inputCount = domain.Length / 2;
        if ( inputCount != input.Length ) {
            throw new ControlException( "PDFFunction: incorrect number of arguments");
        }
        for ( int i = 0; i < inputCount; i++ ) {
            if ( input[i] < domain[i * 2] ) {
                input[i] = domain[i * 2];
            }
            if ( input[i] > domain[i * 2 + 1] ) {
                input[i] = domain[i * 2 + 1];
            }
        }
        switch ( functionType ) {
        case 0:
            {
                return EvaluateSampled( input);
            }
        case 2:
            {
                if ( input.Length > 1 ) {
                    throw new System.Exception( "PDFFunction: for function type 2 must have one input value");
                }
                return EvaluateExponential( input[0]);
            }
        case 3:
            {
                if ( input.Length > 1 ) {
                    throw new System.Exception( "PDFFunction: for function type 3 must have one input value");
                }
                return EvaluateStitching( input[0]);
            }
        case 4:
            {
                return EvaluatePostScript( input);
            }
        default:
            return new double[1];
        }
    }
    /// <summary>
    /// One-input sampled lookup that interpolates between the sample at floor(position) and the
    /// next one, then maps through Decode and clips to Range.
    /// </summary>
    internal double[] EvaluateSampled( double x ) {
        int inputCount = domain.Length / 2;
        int outputCount = range.Length / 2;
        if ( inputCount != 1 ) {
            throw new ControlException( "PDFFunction: incorrect number of arguments");
        }
        if ( x < domain[0] ) {
            x = domain[0];
        }
        if ( x > domain[1] ) {
            x = domain[1];
        }
        // A missing /Encode, or one whose length does not match the input count, is rebuilt as [0,
        // Size-1].
        if ( encode == null || encode.Length != 2 * inputCount ) {
            encode = new double[2 * inputCount];
            for ( int i = 0; i < inputCount; i++ ) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        // Example: Domain [0 1], Size [5] and encode [0 4] give x 0.6 a position of 2.4; the
        // clamps keep it within 0 through Size-1.
        double position = Interpolate( x, domain[0], domain[1], encode[0], encode[1]);
        if ( position < 0d ) {
            position = 0d;
        }
        if ( position > size[0] - 1 ) {
            position = size[0] - 1;
        }
        // All outputs of one sample are contiguous. Example: 8 bits and 3 outputs give 24 bits per
        // entry, so position 2.4 starts at bit 48 (byte 6), and the next entry starts at bit 72
        // (byte 9).
        int bitsPerEntry = bitsPerSample * outputCount;
        int startBit = ( int)position * bitsPerEntry;
        int lowByte = startBit / 8;
        int lowBit = startBit % 8;
        int nextBit = startBit + bitsPerEntry;
        int highByte = nextBit / 8;
        int highBit = nextBit % 8;
        uint[] low = new uint[outputCount];
        uint[] high = new uint[outputCount];
        // Each pass reads output i of the low sample and of the next (high) sample, and advances
        // both cursors by one component.
        for ( int i = 0; i < outputCount; i++ ) {
            switch ( bitsPerSample ) {
            case 1:
                {
                    byte bits = samples[lowByte];
                    bits >>= 7 - lowBit;
                    lowBit++;
                    if ( lowBit == 8 ) {
                        lowByte++;
                        lowBit = 0;
                    }
                    low[i] = bits & 0x01u;
                    // At the last sample there is no next entry, so high falls back to 2 * low
                    // here and in the 16, 24 and 32-bit cases, but to low itself in the 8-bit
                    // case.
                    if ( highByte >= samples.Length ) {
                        high[i] = 2u * low[i];
                    } else {
                        bits = samples[highByte];
                        bits >>= 7 - highBit;
                        highBit++;
                        if ( highBit == 8 ) {
                            highByte++;
                            highBit = 0;
                        }
                        high[i] = bits & 0x01u;
                    }
                    break;
                }
            case 2:
                {
                    break;
                }
            case 3:
                {
                    break;
                }
            case 4:
                {
                    break;
                }
            case 8:
                {
                    // A low cursor past the data reads the matching component of the final entry
                    // instead.
                    if ( lowByte >= samples.Length ) {
                        low[i] = samples[samples.Length - outputCount + i];
                    } else {
                        low[i] = samples[lowByte];
                    }
                    lowByte++;
                    if ( highByte >= samples.Length ) {
                        high[i] = low[i];
                    } else {
                        high[i] = samples[highByte];
                    }
                    highByte++;
                    break;
                }
            case 16:
                {
                    low[i] = ReadBigEndian( samples, lowByte, 2);
                    lowByte += 2;
                    if ( highByte + 1 >= samples.Length ) {
                        high[i] = 2u * low[i];
                    } else {
                        high[i] = ReadBigEndian( samples, highByte, 2);
                    }
                    highByte += 2;
                    break;
                }
            case 24:
                {
                    // A 24-bit value is two big-endian bytes shifted left by 8 and ORed with the
                    // third byte.
                    low[i] = ReadBigEndian( samples, lowByte, 2);
                    low[i] <<= 8;
                    lowByte += 2;
                    low[i] |= samples[lowByte];
                    lowByte++;
                    if ( highByte + 2 >= samples.Length ) {
                        high[i] = 2u * low[i];
                    } else {
                        high[i] = ReadBigEndian( samples, highByte, 2);
                        high[i] <<= 8;
                        highByte += 2;
                        high[i] |= samples[highByte];
                        highByte++;
                    }
                    break;
                }
            case 32:
                {
                    low[i] = ReadBigEndian( samples, lowByte, 4);
                    lowByte += 4;
                    if ( highByte + 3 >= samples.Length ) {
                        high[i] = 2u * low[i];
                    } else {
                        high[i] = ReadBigEndian( samples, highByte, 4);
                    }
                    highByte += 4;
                    break;
                }
            default:
                break;
            }
        }
        // Like encode, decode is rebuilt from Range when it is missing or its length does not fit
        // the output count; rebuilding replaces the field, so later calls reuse it.
        if ( decode == null || decode.Length != 2 * outputCount ) {
            decode = new double[2 * outputCount];
            for ( int i = 0; i < outputCount; i++ ) {
                decode[i * 2] = range[i * 2];
                decode[i * 2 + 1] = range[i * 2 + 1];
            }
        }
        double[] result = new double[outputCount];
        // Example: Domain [0 1] and encode [0 4] give step 0.25. Position 2.4 gives start 9 * 0.25
        // = 2.25, so the blend weight toward high is (2.4 - 2.25) / 0.25 = 0.6.
        double step = ( domain[1] - domain[0]) / ( encode[1] - encode[0]);
        double start = ( int)( position / step) * step;
        // maxValue is the largest sample integer, 255 for 8 bits; example: decode [0 1] maps
        // sample 204 to 0.8, which is then clipped to Range.
        int maxValue = ( int)System.Math.Pow( 2, bitsPerSample) - 1;
        for ( int i = 0; i < outputCount; i++ ) {
            result[i] = Interpolate( position, start, start + step, low[i], high[i]);
            result[i] = Interpolate( result[i], 0d, maxValue, decode[i * 2], decode[i * 2 + 1]);
            if ( result[i] < range[i * 2] ) {
                result[i] = range[i * 2];
            }
            if ( result[i] > range[i * 2 + 1] ) {
                result[i] = range[i * 2 + 1];
            }
        }
        return result;
    }
    /// <summary>
    /// Multi-input sampled lookup that takes the sample at the floor of each position, with no
    /// interpolation. Inputs are clamped in place, the bit offset is found across dimensions, and
    /// the values are mapped through Decode.
    /// </summary>
    internal double[] EvaluateSampled( double[] input ) {
        int inputCount = domain.Length / 2;
        int outputCount = range.Length / 2;
        if ( inputCount != input.Length ) {
            throw new ControlException( "PDFFunction: incorrect number of arguments");
        }
        for ( int i = 0; i < inputCount; i++ ) {
            if ( input[i] < domain[i * 2] ) {
                input[i] = domain[i * 2];
            }
            if ( input[i] > domain[i * 2 + 1] ) {
                input[i] = domain[i * 2 + 1];
            }
        }
        if ( encode == null || encode.Length != 2 * inputCount ) {
            encode = new double[2 * inputCount];
            for ( int i = 0; i < inputCount; i++ ) {
                encode[i * 2] = 0d;
                encode[i * 2 + 1] = size[i] - 1;
            }
        }
        double[] position = new double[inputCount];
        for ( int i = 0; i < inputCount; i++ ) {
            position[i] = Interpolate( input[i], domain[i * 2], domain[i * 2 + 1], encode[i * 2], encode[i * 2 + 1]);
            if ( position[i] < 0d ) {
                position[i] = 0d;
            }
            if ( position[i] > size[i] - 1 ) {
                position[i] = size[i] - 1;
            }
        }
        int bitsPerEntry = bitsPerSample * outputCount;
        // The first dimension varies fastest. Example: Size [4 3], 8 bits, 1 output and position
        // (2, 1): offset 2*8 + 4*8*1 = 48 bits, which is byte 6.
        int offset = ( int)position[0] * bitsPerEntry;
        for ( int i = inputCount - 1; i > 0; i-- ) {
            int stride = size[0] * bitsPerEntry;
            for ( int j = 1; j < i; j++ ) {
                stride *= size[j];
            }
            offset += stride * ( int)position[i];
        }
        int byteIndex = offset / 8;
        int bitIndex = offset % 8;
        uint[] values = new uint[outputCount];
        for ( int i = 0; i < outputCount; i++ ) {
            switch ( bitsPerSample ) {
            case 1:
                {
                    // One-bit samples are taken from the most significant bit first, and the byte
                    // index moves on after bit 7.
                    byte bits = samples[byteIndex];
                    bits >>= 7 - bitIndex;
                    bitIndex++;
                    if ( bitIndex == 8 ) {
                        byteIndex++;
                        bitIndex = 0;
                    }
                    values[i] = bits & 0x01u;
                    break;
                }
            case 2:
                {
                    break;
                }
            case 3:
                {
                    break;
                }
            case 4:
                {
                    break;
                }
            case 8:
                {
                    values[i] = samples[byteIndex];
                    byteIndex++;
                    break;
                }
            case 16:
                {
                    values[i] = ReadBigEndian( samples, byteIndex, 2);
                    byteIndex += 2;
                    break;
                }
            case 24:
                {
                    values[i] = ReadBigEndian( samples, byteIndex, 2);
                    values[i] <<= 8;
                    byteIndex += 2;
                    values[i] |= samples[byteIndex];
                    byteIndex++;
                    break;
                }
            case 32:
                {
                    values[i] = ReadBigEndian( samples, byteIndex, 4);
                    byteIndex += 4;
                    break;
                }
            default:
                break;
            }
        }
        if ( decode == null || decode.Length != 2 * outputCount ) {
            decode = new double[2 * outputCount];
            for ( int i = 0; i < outputCount; i++ ) {
                decode[i * 2] = range[i * 2];
                decode[i * 2 + 1] = range[i * 2 + 1];
            }
        }
        double[] result = new double[outputCount];
        int maxValue = ( int)System.Math.Pow( 2, bitsPerSample) - 1;
        for ( int i = 0; i < outputCount; i++ ) {
            // Maps the raw integer from [0, maxValue] onto the Decode pair, then clamps to the
            // Range pair.
            result[i] = Interpolate( values[i], 0d, maxValue, decode[i * 2], decode[i * 2 + 1]);
            if ( result[i] < range[i * 2] ) {
                result[i] = range[i * 2];
            }
            if ( result[i] > range[i * 2 + 1] ) {
                result[i] = range[i * 2 + 1];
            }
        }
        return result;
    }
    /// <summary>
    /// Computes x raised to N and blends C0 toward C1 by that factor. Example: C0 [1 0 0], C1 [0 0
    /// 1], N 1 and x 0.25 give [0.75, 0, 0.25], which is then clipped to Range.
    /// </summary>
    internal double[] EvaluateExponential( double x ) {
        double factor = System.Math.Pow( x, exponent);
        double[] start = C0;
        double[] result;
        if ( start != null ) {
            int startLength = C0.Length;
            int endLength = C1.Length;
            // The blend pairs C0 and C1 element by element, so arrays of different lengths throw.
            if ( startLength != endLength ) {
                throw new System.Exception( "Function type 2: parameters C0 and C1 have different length");
            }
            result = new double[C0.Length];
            for ( int i = 0; i < C0.Length; i++ ) {
                result[i] = C0[i] + factor * ( C1[i] - C0[i]);
            }
        } else {
            result = new double[]{ factor};
        }
        return ClipToRange( result);
    }
    /// <summary>
    /// Raw counterpart of the stitching branch of EvaluateRgb: it uses the same segment choice and
    /// Encode remap, then clips the subfunction's output to this function's Range.
    /// </summary>
    internal double[] EvaluateStitching( double x ) {
        int index = 0;
        double[] segment = new double[]{ domain[0], bounds.Length != 0 ? bounds[0] : domain[1] };
        for ( int i = 0; i < bounds.Length; i++ ) {
            if ( x >= bounds[i] ) {
                if ( ( i + 1 < bounds.Length && x < bounds[i + 1] ) || i == bounds.Length - 1 ) {
                    index = i + 1;
                    segment[0] = bounds[i];
                    segment[1] = index < bounds.Length ? bounds[index] : domain[1];
                    break;
                }
            }
        }
        double[] encodeRange = new double[]{ encode[2 * index], encode[2 * index + 1]};
        x = encodeRange[0] + ( encodeRange[0] - encodeRange[1]) / ( segment[0] - segment[1]) * ( x - segment[0]);
        double[] values = functions[index].Evaluate( new double[]{ x});
        return ClipToRange( values);
    }
    /// <summary>
    /// Delegates to the interpreter. The number of results must match the Range pairs before
    /// clipping, because type 4 defines its outputs through Range.
    /// </summary>
    internal double[] EvaluatePostScript( double[] input ) {
        PostScriptInterpreter current = interpreter;
        if ( current == null ) {
            throw new ControlException( "PDFFunction: Postscript Interpretator == null");
        }
        double[] values = interpreter.Evaluate( input);
        if ( range.Length / 2 != values.Length ) {
            throw new ControlException( "PDFFunction: incorrect number of output values");
        }
        return ClipToRange( values);
    }
    /// <summary>
    /// Without a Range of at least two numbers the values pass through unchanged. Otherwise the
    /// count must match the Range pairs, and each value is clamped in place, so the returned array
    /// is the one passed in.
    /// </summary>
    private double[] ClipToRange( double[] values ) {
        double[] limits = range;
        if ( limits != null ) {
            if ( range.Length > 1 ) {
                int count = range.Length / 2;
                if ( count != values.Length ) {
                    throw new ControlException( "PDFFunction: incorrect number of output values");
                }
                for ( int i = 0; i < count; i++ ) {
                    if ( values[i] < range[i * 2] ) {
                        values[i] = range[i * 2];
                    }
                    if ( values[i] > range[i * 2 + 1] ) {
                        values[i] = range[i * 2 + 1];
                    }
                }
            }
        }
        return values;
    }
    /// <summary>
    /// Linear map of x from [xMin, xMax] onto [yMin, yMax]; example: 0.6 from [0, 1] onto [0, 4] is
    /// 2.4. Equal xMin and xMax divide by zero in double math and give an infinity or NaN rather
    /// than an exception.
    /// </summary>
    private double Interpolate( double x, double xMin, double xMax, double yMin, double yMax ) {
        return ( x - xMin) * ( yMax - yMin) / ( xMax - xMin) + yMin;
    }
    /// <summary>
    /// Combines count bytes starting at index, most significant first; example: 0x01 0x02 gives
    /// 258. Counts up to 4 fit in a uint, and an index past the end throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static uint ReadBigEndian( byte[] data, int index, int count ) {
        uint value = 0u;
        for ( int i = 0; i < count; i++ ) {
            value = ( value << 8) | data[index + i];
        }
        return value;
    }
}
