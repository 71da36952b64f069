/*
 * Keeps an ordered list of image preprocessing steps, each a FilterStep that pairs a filter type
 * with an option object, or null for filters without parameters. Every public Add method first
 * removes any step of the same type and then appends the new one. Calling an Add method again
 * therefore replaces the step and moves it to the end of the list. AddScale and AddFit both use
 * the Scale type, so each replaces the other. Internal members expose the live list, indexed
 * access, and removal by type or by position.
 */
namespace ByteScout.DocumentParser
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using PDFCore;
    using PDFCore.Converter;

    /// <summary>
    /// AutoDual generates a COM dual interface from the public members, so changing their
    /// signatures changes what COM clients see.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ImagePreprocessingFilterList : System.Collections.IEnumerable
    {
        /// <summary>
        /// Steps stay in insertion order. The public Add methods keep at most one entry per filter
        /// type.
        /// </summary>
        private readonly System.Collections.Generic.List<FilterStep> filters =
            new System.Collections.Generic.List<FilterStep>();

        public ImagePreprocessingFilterList()
        {
        }

        internal FilterStep this[int index] => filters[index];

        /// <summary>
        /// Returns the live list, not a copy, so a caller that adds to it bypasses the
        /// one-step-per-type rule kept by the Add methods.
        /// </summary>
        internal System.Collections.Generic.List<FilterStep> GetFilters()
        {
            return filters;
        }

        /// <summary>
        /// The non-generic enumerator yields FilterStep objects in insertion order, which lets COM
        /// clients iterate the list.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return filters.GetEnumerator();
        }

        public void AddDeskew()
        {
            // Removing before adding makes a second AddDeskew call replace the earlier step
            // instead of adding a second Deskew entry.
            RemoveFilter(ImageProcessingFilterType.Deskew);
            filters.Add(new FilterStep(ImageProcessingFilterType.Deskew, new EpsilonOption()));
        }

        public void AddDeskew(double minAngle)
        {
            RemoveFilter(ImageProcessingFilterType.Deskew);
            filters.Add(new FilterStep(ImageProcessingFilterType.Deskew, new EpsilonOption(minAngle)));
        }

        public void AddDilate()
        {
            RemoveFilter(ImageProcessingFilterType.Dilate);
            // Filters with no parameters store a null option.
            filters.Add(new FilterStep(ImageProcessingFilterType.Dilate, null));
        }

        public void AddVerticalLinesRemover()
        {
            RemoveFilter(ImageProcessingFilterType.RemoveVerticalLines);
            filters.Add(new FilterStep(ImageProcessingFilterType.RemoveVerticalLines, null));
        }

        public void AddHorizontalLinesRemover()
        {
            RemoveFilter(ImageProcessingFilterType.RemoveHorizontalLines);
            filters.Add(new FilterStep(ImageProcessingFilterType.RemoveHorizontalLines, null));
        }

        public void AddMedian()
        {
            RemoveFilter(ImageProcessingFilterType.Median);
            filters.Add(new FilterStep(ImageProcessingFilterType.Median, new RepeatCountOption()));
        }

        public void AddMedian(int blockSize)
        {
            RemoveFilter(ImageProcessingFilterType.Median);
            filters.Add(new FilterStep(ImageProcessingFilterType.Median, new RepeatCountOption(blockSize)));
        }

        public void AddGammaCorrection()
        {
            RemoveFilter(ImageProcessingFilterType.Gamma);
            // With no argument the gamma value defaults to 1.4.
            filters.Add(new FilterStep(ImageProcessingFilterType.Gamma, new DoubleOption(1.4)));
        }

        public void AddGammaCorrection(double gamma)
        {
            RemoveFilter(ImageProcessingFilterType.Gamma);
            filters.Add(new FilterStep(ImageProcessingFilterType.Gamma, new DoubleOption(gamma)));
        }

        public void AddContrast(int contrast)
        {
            RemoveFilter(ImageProcessingFilterType.Contrast);
            filters.Add(new FilterStep(ImageProcessingFilterType.Contrast, new IntOption(contrast)));
        }

        public void AddGrayscale()
        {
            RemoveFilter(ImageProcessingFilterType.Grayscale);
            filters.Add(new FilterStep(ImageProcessingFilterType.Grayscale, null));
        }

        public void AddScale(double scaleFactor)
        {
            // Rejects zero and any magnitude below double.Epsilon, the smallest positive double.
            // Negative factors pass this check.
            if (Math.Abs(scaleFactor) < double.Epsilon)
            {
                throw new ArgumentException("EXCEPTION_SCALE_FACTOR_CANNOT_BE_ZERO");
            }

            // Scale and Fit share ImageProcessingFilterType.Scale, so this also removes a step
            // added by AddFit. Only the option type, InterpolatedScaleOption or
            // InterpolatedIntOption, tells the two apart.
            RemoveFilter(ImageProcessingFilterType.Scale);
            filters.Add(new FilterStep(ImageProcessingFilterType.Scale, new InterpolatedScaleOption(scaleFactor)));
        }

        public void AddFit(int fitToSize)
        {
            // For an int, Math.Abs(x) < 1 holds only for zero, so negative sizes are accepted.
            // int.MinValue makes Math.Abs throw OverflowException.
            if (Math.Abs(fitToSize) < 1)
            {
                throw new ArgumentException("EXCEPTION_FIT_TO_SIZE_CANNOT_BE_ZERO");
            }

            // This also removes a step added by AddScale, because both use the Scale type.
            RemoveFilter(ImageProcessingFilterType.Scale);
            filters.Add(new FilterStep(ImageProcessingFilterType.Scale, new InterpolatedIntOption(fitToSize)));
        }

        public void AddInvert()
        {
            RemoveFilter(ImageProcessingFilterType.Invert);
            filters.Add(new FilterStep(ImageProcessingFilterType.Invert, null));
        }

        public void Clear()
        {
            filters.Clear();
        }

        internal bool ContainsFilter(ImageProcessingFilterType imageProcessingFilterType)
        {
            // Linear scan that stops at the first step with a matching type.
            return filters.Exists(
                delegate(FilterStep x)
                {
                    return x.FilterType == imageProcessingFilterType;
                });
        }

        internal void RemoveFilter(ImageProcessingFilterType filterType)
        {
            // Removes every matching step, and does nothing when none matches.
            filters.RemoveAll(((FilterStep x) => x.FilterType == filterType));
        }

        internal void RemoveFilterAt(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            filters.RemoveAt(index);
        }
    }
}
