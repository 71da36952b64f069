/*
 * Holds an ordered list of image preprocessing steps, each one a filter type paired with an
 * optional option object. Every Add method first removes any step of the same type and then
 * appends. Using only the Add methods therefore leaves at most one step per type, and re-adding a
 * type moves it to the end. Lookups return the first matching step's option. SerializeForProfile
 * writes the steps as JSON entries named after the Add methods, and ToString renders a numbered
 * summary.
 */
namespace Bytescout.PDFExtractor
{
    internal class ImagePreprocessingFiltersCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// The order of this list is the order in which steps are enumerated, serialized and
        /// printed.
        /// </summary>
        private readonly System.Collections.Generic.List<FilterStep> _filters;
        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
        /// </summary>
        internal FilterStep this[int index]
        {
            get
            {
                return this._filters[index];
            }
        }

        public ImagePreprocessingFiltersCollection()
        {
            this._filters = new System.Collections.Generic.List<FilterStep>();
        }

        /// <summary>
        /// Wraps the given list itself, so later changes made through either reference are seen by
        /// both.
        /// </summary>
        internal ImagePreprocessingFiltersCollection(System.Collections.Generic.List<FilterStep> filters)
        {
            this._filters = filters;
        }

        /// <summary>
        /// Copies the source's steps into a new list, so steps added or removed later do not affect
        /// the source.
        /// </summary>
        public ImagePreprocessingFiltersCollection(ImagePreprocessingFiltersCollection filters)
            : this()
        {
            this._filters.AddRange(filters.GetCollection());
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that change it change this
        /// collection.
        /// </summary>
        internal System.Collections.Generic.List<FilterStep> GetCollection()
        {
            return _filters;
        }

        public int Count
        {
            get { return this._filters.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((System.Collections.IEnumerable)_filters).GetEnumerator();
        }

        public void AddDeskew()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Deskew);
            // Deskew with default options; a second call replaces the first step instead of adding
            // a duplicate.
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Deskew, new EpsilonOption()));
        }

        public void AddDeskew(double minAngle)
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Deskew);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Deskew, new EpsilonOption(minAngle)));
        }

        public void AddDilate()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Dilate);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Dilate, null));
        }

        public void AddVerticalLinesRemover()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.RemoveVerticalLines);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.RemoveVerticalLines, null));
        }

        public void AddHorizontalLinesRemover()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.RemoveHorizontalLines);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.RemoveHorizontalLines, null));
        }

        public void AddMedian()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Median);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Median, new RepeatCountOption()));
        }

        public void AddMedian(int blockSize)
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Median);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Median, new RepeatCountOption(blockSize)));
        }

        public void AddGammaCorrection()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Gamma);
            // Without an argument the gamma is 1.4, which ToString prints as 1.40.
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Gamma, new DoubleOption(1.4)));
        }

        public void AddGammaCorrection(double gamma)
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Gamma);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Gamma, new DoubleOption(gamma)));
        }

        public void AddContrast(int contrast)
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Contrast);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Contrast, new IntOption(contrast)));
        }

        public void AddGrayscale()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Grayscale);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Grayscale, null));
        }

        public void AddScale(double scaleFactor)
        {
            // Rejects only a factor whose magnitude is below double.Epsilon, which means zero.
            if (System.Math.Abs(scaleFactor) < double.Epsilon) {
                throw new System.ArgumentException("The scale factor should be greater than zero.");
            }
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Scale);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Scale, new InterpolatedScaleOption(scaleFactor)));
        }

        public void AddFit(int fitToSize)
        {
            // For an integer, this test rejects only zero.
            if (System.Math.Abs(fitToSize) < 1)
            {
                throw new System.ArgumentException("The size should be greater than zero.");
            }
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Fit);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Fit, new InterpolatedIntOption(fitToSize)));
        }

        public void AddInvert()
        {
            RemoveAll(PDFCore.Converter.ImageProcessingFilterType.Invert);
            _filters.Add(new FilterStep(PDFCore.Converter.ImageProcessingFilterType.Invert, null));
        }

        internal ImagePreprocessingFiltersCollection Clone()
        {
            var collection = new ImagePreprocessingFiltersCollection();
            var filtersList = collection.GetCollection();
            foreach (var filter in _filters)
            {
                // Each step is rebuilt with the result of its option's Advance() instead of the
                // same option object; steps without an option keep null.
                filtersList.Add(new FilterStep(filter.FilterType, filter.Option?.Advance()));
            }
            return collection;
        }

        public void Clear()
        {
            _filters.Clear();
        }

        internal bool Contains(PDFCore.Converter.ImageProcessingFilterType filterType)
        {
            return _filters.Exists(f => f.FilterType == filterType);
        }

        /// <summary>
        /// Removes every step of that type, not only the first.
        /// </summary>
        internal void RemoveAll(PDFCore.Converter.ImageProcessingFilterType filterType)
        {
            _filters.RemoveAll(f => f.FilterType == filterType);
        }

        internal void RemoveAt(int index)
        {
            _filters.RemoveAt(index);
        }

        /// <summary>
        /// Appends without the per-type removal that the Add methods do, so several steps of one
        /// type can result.
        /// </summary>
        internal void AddRange(System.Collections.Generic.List<FilterStep> list)
        {
            _filters.AddRange(list);
        }

        internal void AddRange(ImagePreprocessingFiltersCollection collection)
        {
            _filters.AddRange(collection.GetCollection());
        }

        /// <summary>
        /// Returns the option of the first step with that type, or null when no such step exists or
        /// that step has no option.
        /// </summary>
        internal IChainable GetFilterOptions(PDFCore.Converter.ImageProcessingFilterType filterType)
        {
            foreach (var filter in _filters)
            {
                if (filter.FilterType == filterType)
                {
                    return filter.Option;
                }
            }

            return null;
        }

        internal T GetFilterOptions<T>(PDFCore.Converter.ImageProcessingFilterType filterType) where T : IChainable
        {
            foreach (var filter in _filters)
            {
                if (filter.FilterType == filterType)
                {
                    // A non-null option of another type throws InvalidCastException here.
                    return (T)filter.Option;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Adds one property per step, keyed by the Add method's name. For example, a default gamma
        /// step becomes "AddGammaCorrection()", or
        /// "OCRImagePreprocessingFilters.AddGammaCorrection()" at collection level, with the
        /// option's items as its array. JObject.Add throws if two steps share a type, which
        /// AddRange or a wrapped list can produce.
        /// </summary>
        internal void SerializeForProfile(ref Newtonsoft.Json.Linq.JObject jsonObject, bool collectionLevel = false)
        {
            for (int i = 0; i < _filters.Count; i++)
            {
                string functionName;
                switch (_filters[i].FilterType)
                {
                    case PDFCore.Converter.ImageProcessingFilterType.Deskew:
                        functionName = "AddDeskew()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Dilate:
                        functionName = "AddDilate()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.RemoveVerticalLines:
                        functionName = "AddVerticalLinesRemover()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.RemoveHorizontalLines:
                        functionName = "AddHorizontalLinesRemover()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Median:
                        functionName = "AddMedian()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Gamma:
                        functionName = "AddGammaCorrection()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Contrast:
                        functionName = "AddContrast()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Grayscale:
                        functionName = "AddGrayscale()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Invert:
                        functionName = "AddInvert()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Scale:
                        functionName = "AddScale()";
                        break;
                    case PDFCore.Converter.ImageProcessingFilterType.Fit:
                        functionName = "AddFit()";
                        break;
                    default:
                        // A filter type with no profile name stops serialization with an
                        // exception, and properties already added stay in the object.
                        throw new System.ArgumentOutOfRangeException();
                }

                string prefix = collectionLevel ?
                    "OCRImagePreprocessingFilters." : "";

                object[] params2 = _filters[i].Option != null ? 
                    _filters[i].Option.GetItems() : null;

                // A step without an option gets an empty array, not null.
                jsonObject.Add(prefix + functionName, params2 != null ? 
                    new Newtonsoft.Json.Linq.JArray(params2) : new Newtonsoft.Json.Linq.JArray());
            }
        }

        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// An empty collection returns a fixed message instead of an empty string.
        /// </summary>
        public string ToString(bool singleLine)
        {
            if (_filters.Count == 0)
            {
                return "No filters are selected.";
            }

            var builder = new System.Text.StringBuilder();
            for (int i = 0; i < _filters.Count; i++)
            {
                FilterStep filter = _filters[i];
                // Numbering starts at 1. For example, Gamma(1.4) followed by Invert gives "1.
                // Gamma(1.40); 2. Invert" on one line, or the two entries on separate lines
                // otherwise.
                builder.AppendFormat("{0}. ", (i + 1));
                builder.Append(filter.FilterType.ToString());
                // Only these four types print a parameter, and each cast assumes the option class
                // that the matching Add method stores.
                if (filter.FilterType == PDFCore.Converter.ImageProcessingFilterType.Gamma) {
                    builder.AppendFormat("({0})", ((DoubleOption)filter.Option).Value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
                } else if (filter.FilterType == PDFCore.Converter.ImageProcessingFilterType.Contrast) {
                    builder.AppendFormat("({0})", ((IntOption)filter.Option).Offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
                } else if (filter.FilterType == PDFCore.Converter.ImageProcessingFilterType.Scale) {
                    builder.AppendFormat("({0})", ((InterpolatedScaleOption)filter.Option).Scale.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
                } else if (filter.FilterType == PDFCore.Converter.ImageProcessingFilterType.Fit) {
                    builder.AppendFormat("({0})", ((InterpolatedIntOption)filter.Option).Steps);
                }
                // A separator goes only between entries, never after the last one.
                if (i < _filters.Count - 1)
                {
                    if (singleLine)
                    {
                        builder.Append("; ");
                    }
                    else
                    {
                        builder.AppendLine();
                    }
                }
            }
            return builder.ToString();
        }
    }
}
