/*
 * Gathers the outcome of a barcode scan: one entry per recognized barcode with its symbology,
 * confidence and duration, plus elapsed and scan time totals; results from separate scans can be
 * merged with the + operator.
 */
using Bytescout.BarCodeReader;
using System;
using System.Collections.Generic;

internal class ScanResults
{
    public class BarcodeResult
    {
        public SymbologyType Symbology { get; set; }
        public float Confidence { get; set; }
        public TimeSpan Duration { get; set; }

        internal BarcodeResult(SymbologyType symbology, float confidence, TimeSpan duration)
        {
            Symbology = symbology;
            Confidence = confidence;
            Duration = duration;
        }
    }

    /// <summary>
    /// Recognized barcodes
    /// </summary>
    public List<BarcodeResult> Barcodes { get; internal set; }
    /// <summary>
    /// Total elapsed time
    /// </summary>
    public TimeSpan ElapsedTime { get; internal set; }

    /// <summary>
    /// Total time spent on barcode recognition
    /// </summary>
    public TimeSpan ScanTime { get; internal set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    public ScanResults()
    {
        ElapsedTime = new TimeSpan(0);
        Barcodes = new List<BarcodeResult>();
    }

    /// <summary>
    /// Clears ElapsedTime and the barcode list but leaves ScanTime as it was; the list is cleared
    /// under a lock on the list object itself.
    /// </summary>
    public void Reset()
    {
        ElapsedTime = new TimeSpan(0);
        lock (Barcodes)
        {
            Barcodes.Clear();
        }
    }

    /// <summary>
    /// Builds a new instance and leaves both operands unchanged; the barcode entries are shared by
    /// reference, not copied, and a null operand throws NullReferenceException.
    /// </summary>
    public static ScanResults operator +(ScanResults a, ScanResults b)
    {
        ScanResults ap = new ScanResults();
        ap.ElapsedTime = a.ElapsedTime + b.ElapsedTime;
        ap.ScanTime = a.ScanTime + b.ScanTime;
        ap.Barcodes.AddRange(a.Barcodes);
        ap.Barcodes.AddRange(b.Barcodes);
        return ap;
    }
}
