/*
 * Extracts text regions from a loaded PdfDocument and returns them as a RegionCollection, or as
 * indented JSON text. The single-page, range and spec entry points all build an index list for
 * ExtractPageList. That method checks licensing, the document and each index, then turns every
 * page's blocks from GetTextBlocks into columns with ColumnLayout. It records each column's bounds
 * and its separator positions. Pages2 builds the page list from document on first access, and each
 * Text method serializes the same result with SerializeRegions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

internal class PageLoader : PdfExtractorBase {
    /// <summary>
    /// Pages2 fills this only while it is null, so the first list built is kept for later calls.
    /// </summary>
    private DisposableList<BlockLayout> pages = null;

    internal override DisposableList<BlockLayout> Pages2 {
        get {
            if (pages == null && document != null) {
                pages = new DisposableList<BlockLayout>(ImageObject.CreateAll(document));
                // Ownership is taken from ExtractionMode at build time, so a later change to
                // ExtractionMode does not alter it.
                pages.OwnsItems = ExtractionMode == ContentKind.Owned;
            }

            return pages;
        }
    }

    public PageLoader() {
    }

    public PageLoader(string name, string key) : base(name, key) {
    }

    /// <summary>
    /// A value of -1 means every page. Any other negative value also gives every page: for -2 the
    /// range is (-2, -2), start clamps to 0 and end clamps to the last page.
    /// </summary>
    public RegionCollection ExtractPages(int pageIndex = -1) {
        if (pageIndex == -1) {
            return ExtractPageRange(0, -1);
        }

        return ExtractPageRange(pageIndex, pageIndex);
    }

    /// <summary>
    /// Out-of-range bounds are clamped rather than rejected: with 10 pages, (3, 50) becomes 3..9. A
    /// start past the clamped end throws, as in (12, -1), where end becomes 9. A document with no
    /// pages also throws, because end becomes -1 while start is 0.
    /// </summary>
    public RegionCollection ExtractPageRange(int startPageIndex, int endPageIndex) {
        PdfDocument doc = document;
        if (doc == null) {
            throw new ExtractionException(ResourceStrings.DecodeString("", 60829));
        }

        List<int> pageIndices = new List<int>();
        if (startPageIndex < 0) {
            startPageIndex = 0;
        }

        if (endPageIndex < 0 || endPageIndex > Pages2.Count - 1) {
            endPageIndex = Pages2.Count - 1;
        }

        if (startPageIndex > endPageIndex) {
            throw new ExtractionException(ResourceStrings.DecodeString("", 59748));
        }

        for (int index = startPageIndex; index <= endPageIndex; index++) {
            pageIndices.Add(index);
        }

        return ExtractPageList(pageIndices);
    }

    public RegionCollection ExtractPagesFromSpec(string pageSpec) {
        if (document == null) {
            throw new ExtractionException(ResourceStrings.DecodeString("", 60980));
        }

        // The parsed indices are not checked here, because ExtractPageList validates each one.
        return ExtractPageList(Utilities.ParseRanges(pageSpec, Pages2.Count));
    }

    [ComVisible(false)]
    public RegionCollection ExtractPageList(IList<int> pageIndices) {
        // The licensing check runs before any document or argument check.
        if (Config.IsTrial && !Config.IsLicensed) {
            throw new ExtractionException(ResourceStrings.DecodeString("", 61987));
        }

        if (document == null) {
            throw new ExtractionException(ResourceStrings.DecodeString("", 63304));
        }

        if (pageIndices == null) {
            throw new ArgumentException(ResourceStrings.DecodeString("", 57858));
        }

        RegionCollection result = new RegionCollection();
        // Indices are checked one at a time inside the loop, so a bad index late in the list
        // throws after earlier pages were processed, and their regions are lost. Duplicate indices
        // are processed again, and an empty list yields an empty collection.
        for (int c = 0; c < pageIndices.Count; c++) {
            if (!Utilities.IsValidIndex(Pages2, pageIndices[c])) {
                throw new ExtractionException(ResourceStrings.DecodeString("", 58581));
            }

            ColumnLayout layout = new ColumnLayout(GetTextBlocks(pageIndices[c])) {
                ColumnGapRatio = 4f, MergeAdjacentColumns = true
            };
            // BuildColumns must run before columns is read.
            layout.BuildColumns();
            foreach (BlockGroup group in layout.columns) {
                List<float> separators = new List<float>();
                // Each separator lies midway between the end of one range and the start of the
                // next: ranges [10, 50] and [70, 120] give 60. A group with one range gets an
                // empty array.
                for (int h = 1; h < group.Ranges.Count; h++) {
                    separators.Add((group.Ranges[h - 1].Max + group.Ranges[h].Min) / 2f);
                }

                result.Add(pageIndices[c], group.Bounds, separators.ToArray());
            }
        }

        // Sorting once after every page is added makes the output order follow
        // RegionCollection.Sort rather than the order of pageIndices.
        result.Sort();
        return result;
    }

    private List<TextBlock2> GetTextBlocks(int pageIndex) {
        List<TextBlock2> blocks = new List<TextBlock2>();
        ImageObject page = (ImageObject) Pages2[pageIndex];
        // OnPagePrepared runs before any area is applied to the page.
        OnPagePrepared(page);

        bool noArea = ExtractionArea == Rectangle.Empty;
        if (!noArea) {
            ApplyAreaToPage(page, ExtractionArea);
        } else {
            // Without an extraction area, the whole clip box is used: width ClipRight minus
            // ClipLeft and height ClipBottom minus ClipTop, starting at the origin.
            RectangleF fullPage = new RectangleF(0f, 0f, (float) (page.ClipRight - page.ClipLeft), (float) (page.ClipBottom - page.ClipTop));
            ApplyAreaToPage(page, fullPage);
        }

        if (HasExtractionArea()) {
            page.FilterByClip = true;
        }

        // ComputeLayout must run before ColumnCount, GetRowCount and FindNode are used.
        page.ComputeLayout(false);
        int columnCount = page.ColumnCount;
        for (int i = 0; i < columnCount; i++) {
            int rowCount = page.GetRowCount(i);
            for (int k = 0; k < rowCount; k++) {
                CellRenderItem item = page.FindNode(i, k);
                // A null line text becomes empty before Trim, and a cell is skipped when its item
                // is null, when its Segment reports IsText, or when its trimmed text is empty.
                string text = page.BuildLineText(item, false, false) ?? string.Empty;
                text = text.Trim();
                if (item == null || item.Segment.IsText || text.Length == 0) {
                    continue;
                }

                BoundingBox box = item.RenderingCell;
                double left = box.Left;
                double top = box.Top;
                // These offsets move the cell position from clip-relative to page coordinates.
                // With an area, left also gains the area X, and top is adjusted only when
                // BoxHeight is non-negative. Without an area, the top formula depends on the sign
                // of BoxHeight.
                if (ExtractionArea != RectangleF.Empty) {
                    left = left + ExtractionArea.X + page.BoxLeft - page.ClipLeft;
                    if (page.BoxHeight >= 0d) {
                        top = top + ExtractionArea.Y - page.BoxHeight + page.ClipBottom - page.RotatedHeight;
                    }
                } else {
                    left = left + page.BoxLeft - page.ClipLeft;
                    if (page.BoxHeight < 0d) {
                        top = top + page.RotatedHeight + page.BoxHeight - page.ClipTop;
                    } else {
                        top = top + page.BoxHeight - page.ClipTop;
                    }
                }

                // Only the origin is shifted; the width and height are kept from the rendering
                // cell.
                double width = box.Width;
                double height = box.Height;
                TextBlock2 block = new TextBlock2 {Text = text, Bounds = new RectangleF((float) left, (float) top, (float) width, (float) height)};
                blocks.Add(block);
            }
        }

        return blocks;
    }

    /// <summary>
    /// Each Text method runs the matching Extract method and serializes its result, so the same
    /// exceptions apply.
    /// </summary>
    public string GetPageText(int pageIndex = -1) {
        return SerializeRegions(ExtractPages(pageIndex));
    }

    public string GetPageRangeText(int startPageIndex, int endPageIndex) {
        return SerializeRegions(ExtractPageRange(startPageIndex, endPageIndex));
    }

    public string GetPageSpecText(string pageSpec) {
        return SerializeRegions(ExtractPagesFromSpec(pageSpec));
    }

    [ComVisible(false)]
    public string GetPageListText(IList<int> pageIndices) {
        return SerializeRegions(ExtractPageList(pageIndices));
    }

    /// <summary>
    /// Wraps the regions as an array under one named property of a root object and writes it as
    /// indented JSON, with the resolver set to exclude one property name.
    /// </summary>
    private string SerializeRegions(RegionCollection regions) {
        Newtonsoft.Json.Linq.JObject root = new Newtonsoft.Json.Linq.JObject();
        root.Add(new Newtonsoft.Json.Linq.JProperty(ResourceStrings.DecodeString("", 63388), Newtonsoft.Json.Linq.JArray.FromObject(regions)));
        Newtonsoft.Json.JsonSerializerSettings options = new Newtonsoft.Json.JsonSerializerSettings();
        options.Formatting = Newtonsoft.Json.Formatting.Indented;
        options.ContractResolver = new ExcludedPropertyResolver(new[] {ResourceStrings.DecodeString("", 62989)});
        return Newtonsoft.Json.JsonConvert.SerializeObject(root, options);
    }

    private class ExcludedPropertyResolver : Newtonsoft.Json.Serialization.DefaultContractResolver {
        private readonly HashSet<string> excludedNames;

        public ExcludedPropertyResolver(IEnumerable<string> names) {
            excludedNames = new HashSet<string>(names);
        }

        /// <summary>
        /// Any property whose name is in the set gets ShouldSerialize returning false, so it is
        /// left out while every other property is kept. The names are matched by the set's default
        /// comparer, which is exact and case-sensitive.
        /// </summary>
        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization options) {
            Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, options);
            if (excludedNames.Contains(property.PropertyName)) {
                property.ShouldSerialize = value => false;
            }

            return property;
        }
    } // class ExcludedPropertyResolver
} // class PageLoader
