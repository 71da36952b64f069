/// <summary>
/// Finds shape segments in BitMatrix by scanning every ScanStep-th row with a level-table searcher,
/// grouping matching runs into path candidates that grow across rows, and turning each candidate
/// into a segment. For each candidate it traces the run's edge, checks the slope and the clear
/// space beside it, then tries the three CreateSegment overloads in turn, tracking along or across
/// the edge when a tracker exists. The segments list, visited quads and knownRegions are per-pass
/// state, reset in BuildShapes. Each result is labeled by the concrete subclass, and results
/// overlapping one known region are reduced to the most confident one.
/// </summary>
internal abstract class SegmentTracer : ShapeProvider {
    #region Условия проверки

    /// <summary>
    /// Использовать ли быстрый режим поиска.
    /// </summary>
    protected bool useFastPath = true;

    /// <summary>
    /// Получить, задать значение, включающее быстрый режим поиска.
    /// </summary>
    public bool UseFastPath {
        get { return this.useFastPath; }
        set { this.useFastPath = value; }
    }

    /// <summary>
    /// Допускать ли перекрытие элементов.
    /// </summary>
    protected bool allowOverlap;

    /// <summary>
    /// Получить, задать значение, допускающее перекрытие элементов.
    /// </summary>
    public bool AllowOverlap {
        get { return this.allowOverlap; }
        set { this.allowOverlap = value; }
    }

    /// <summary>
    /// Проверять ли свободное пространство по краям полосы.
    /// </summary>
    protected bool checkBounds = true;

    /// <summary>
    /// Получить, задать значение, включающее проверку свободного пространства по краям полосы.
    /// </summary>
    public bool CheckBounds {
        get { return this.checkBounds; }
        set { this.checkBounds = value; }
    }

    /// <summary>
    /// Сбрасывать ли начальный уровень найденных элементов в ноль.
    /// </summary>
    protected bool zeroStartIndex;

    /// <summary>
    /// Получить, задать значение, сбрасывающее начальный уровень найденных элементов в ноль.
    /// </summary>
    public bool ZeroStartIndex {
        get { return this.zeroStartIndex; }
        set { this.zeroStartIndex = value; }
    }

    /// <summary>
    /// Минимальный разрыв между оценкой кандидата и его запасом,
    /// при котором кандидат еще рассматривается.
    /// </summary>
    protected int minSpan = 2;

    /// <summary>
    /// Минимальный косинус угла наклона полосы.
    /// </summary>
    protected float minCosine = 0.7f;

    /// <summary>
    /// Множитель предельной длины проверки для направления с неположительной X-составляющей.
    /// </summary>
    protected float narrowScale = 4f;

    /// <summary>
    /// Множитель предельной длины проверки для направления с положительной X-составляющей.
    /// </summary>
    protected float wideScale = 7f;

    #endregion

    #region Прочие параметры

    /// <summary>
    /// Доли положения средней точки при подборе параллельной линии.
    /// </summary>
    protected float[] midpointSteps = new float[] {0.5f, 0.25f, 0.75f, 0.12f, 0.37f, 0.62f, 0.87f}; 

    /// <summary>
    /// Повороты направления при подборе параллельной линии.
    /// </summary>
    protected float[] lateralSteps = new float[] { 0, 0.2f, -0.2f };

    /// <summary>
    /// Допуск на параллельность исходного и найденного краев.
    /// </summary>
    protected float parallelTolerance = 0.2f;

    /// <summary>
    /// Допуск на отношение длин исходного и найденного краев.
    /// </summary>
    protected float ratioTolerance = 0.4f;

    /// <summary>
    /// Множитель смещения начала поиска.
    /// </summary>
    protected int samplingOffset;

    /// <summary>
    /// Множитель конечной точки поиска; отрицательное значение задает поиск по направлению.
    /// </summary>
    protected int preferredSide = -1;

    /// <summary>
    /// Множитель удлинения найденного сегмента.
    /// </summary>
    protected float extension = 1.5f;

    /// <summary>
    /// Таблицы уровней для построчного поиска.
    /// </summary>
    protected int[][] levelTables;

    /// <summary>
    /// Таблицы уровней для отслеживания поперечных линий.
    /// </summary>
    protected int[][] trackTables;

    /// <summary>
    /// When true, BuildShapes uses LegacySearcher with only the first level table instead of
    /// SplitSearcher.
    /// </summary>
    private bool isFinished;

    /// <summary>
    /// Получить, задать значение, выбирающее упрощенный построчный поиск.
    /// </summary>
    public bool IsFinished {
        get { return this.isFinished; }
        set { this.isFinished = value; }
    }

    /// <summary>
    /// Passed unchanged to SplitSearcher and PathTracker whenever BuildShapes rebuilds them, so a
    /// change takes effect on the next pass.
    /// </summary>
    private int thickness = 2;

    /// <summary>
    /// Получить, задать толщину, передаваемую поисковым объектам.
    /// </summary>
    public int Thickness {
        get { return this.thickness; }
        set { this.thickness = value; }
    }

    #endregion

    #region Переменные состояния

    /// <summary>
    /// Анализатор текущего изображения.
    /// </summary>
    protected BitmapAnalyzer analyzer;

    /// <summary>
    /// Row searcher, recreated on each BuildShapes pass and restarted for every sampled row.
    /// </summary>
    private IDrawTarget searcher;

    /// <summary>
    /// Cross-line tracker. ProcessCandidate skips its tracking stage when this is null.
    /// </summary>
    private PathTracker tracker;

    /// <summary>
    /// Найденные сегменты.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> segments = 
        new System.Collections.Generic.LinkedList<Quad>();
    
    /// <summary>
    /// Известные области, по которым объединяются результаты.
    /// </summary>
    protected System.Collections.Generic.LinkedList<Quad> knownRegions = 
        new System.Collections.Generic.LinkedList<Quad>();

    /// <summary>
    /// Уже проверенные сегменты.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> visited;
    
    #endregion

    /// <summary>
    /// Создать сегмент по двум точкам полосы. По умолчанию сегмент не создается.
    /// </summary>
    /// <param name="source">Анализатор изображения.</param>
    /// <param name="level">Индекс уровня.</param>
    /// <param name="start">Точка на основной линии.</param>
    /// <param name="end">Точка на смежной линии.</param>
    /// <param name="owner">Кандидат, который тестируется.</param>
    /// <returns>Результат</returns>
    protected virtual Quad CreateSegment(BitmapAnalyzer source, int level, GridPoint start, GridPoint end, Candidate2 owner) {
        // Used by the tracking stage of ProcessCandidate with the candidate's start point and the
        // tracker's end point.
        return null;
    }

    /// <summary>
    /// Создать сегмент по четырехугольнику. По умолчанию сегмент не создается.
    /// </summary>
    /// <param name="source">Анализатор изображения.</param>
    /// <param name="level">Индекс уровня.</param>
    /// <param name="region">Четырехугольник, который тестируется.</param>
    /// <param name="owner">Кандидат, который тестируется.</param>
    /// <returns>Результат</returns>
    protected virtual Quad CreateSegment(BitmapAnalyzer source, int level, Quad region, Candidate2 owner) {
        // Called with the projected quad when trackTables is null, and by SearchAlongEdge for each
        // new quad.
        return null;
    }

    /// <summary>
    /// Создать сегмент по средней точке и направлению. По умолчанию сегмент не создается.
    /// </summary>
    /// <param name="source">Анализатор изображения.</param>
    /// <param name="level">Индекс уровня.</param>
    /// <param name="center">Средняя точка полосы.</param>
    /// <param name="direction">Направление полосы.</param>
    /// <param name="owner">Кандидат, который тестируется.</param>
    /// <returns>Результат</returns>
    protected virtual Quad CreateSegment(BitmapAnalyzer source, int level, GridPoint center, Direction2 direction, Candidate2 owner) {
        // Tried after the quad-based attempts, with the midpoint of the traced edge and the across
        // direction.
        return null;
    }
        
    /// <summary>
    /// Rebuilds the analyzer, searcher and tracker for the current BitMatrix, so settings changed
    /// since the last call take effect here. Rows are sampled every ScanStep lines, and each result
    /// is then labeled with a kind and merged by known region.
    /// </summary>
    protected override DecodeResult[] BuildShapes() {
        // Clearing here means merging only uses regions known during this pass.
        this.knownRegions.Clear();

        this.analyzer = new BitmapAnalyzer(this.BitMatrix);
        
        // LegacySearcher receives levelTables[0] alone, so any further tables only matter on the
        // SplitSearcher path.
        if (this.isFinished) {
            this.searcher = new LegacySearcher(this.levelTables[0]);
        } else {
            this.searcher = new SplitSearcher(this.levelTables, this.allowOverlap, this.useFastPath, Thickness, 1.6f, -1f);
        }

        if (this.trackTables != null) {
            this.tracker = new PathTracker(this.BitMatrix, this.trackTables, this.useFastPath, Thickness);
        }

        System.Collections.Generic.LinkedList<Candidate3> candidates = new System.Collections.Generic.LinkedList<Candidate3>();
        // visited is new for each pass, so SearchAlongEdge only skips quads already seen in this
        // pass.
        this.visited = new System.Collections.Generic.LinkedList<Quad>();

        if (this.IsCancelled()) {
            throw new CancelledException2();
        }

        this.segments.Clear();

        // Example: Height 100 with ScanStep 4 samples rows 0, 4, ..., 96.
        for (int row = 0; row < BitMatrix.Height; row += ScanStep) {
            BitRow bitRow = this.BitMatrix.GetColumn(row);

            if (this.IsCancelled()) {
                throw new CancelledException2();
            }

            this.searcher.Start(bitRow);

            Candidate2 canvas;

            while ((canvas = this.searcher.GetCanvas()) != null) {
                // With checkBounds on, any match the searcher does not report as exact is skipped.
                if (this.checkBounds && !this.searcher.IsExact) {
                    continue;
                }

                GridPoint left = new GridPoint(this.searcher.StartIndex, row);
                GridPoint right = new GridPoint(this.searcher.EndIndex, row);

                if (this.zeroStartIndex) {
                    canvas.Index = 0;
                }

                Candidate3 probe = new Candidate3(canvas, left.X, right.X, row);

                // Find relies on Candidate3 equality to locate a candidate that this run
                // continues. A candidate whose Score already equals this row is not extended a
                // second time.
                System.Collections.Generic.LinkedListNode<Candidate3> node = candidates.Find(probe);

                if (node != null) {
                    if (node.Value.Score != row) {
                        ((PathCandidate) node.Value).Extend(left.X, right.X, row);
                    }
                } else {
                    // Otherwise the run starts a new PathCandidate. Every entry added to
                    // candidates is a PathCandidate, which the casts below depend on.
                    PathCandidate created = new PathCandidate(canvas, left.X, right.X, row);
                    candidates.AddLast(created);
                }

                // When Enabled is true, only the first accepted match of each row is taken.
                if (this.Enabled) {
                    break;
                }
            }

            if (this.IsCancelled()) {
                throw new CancelledException2();
            }

            // Candidates returned by TakeRecent for this row are processed at once, stopping early
            // when MaxResults is reached.
            foreach (Candidate3 recent in Candidate3.TakeRecent(candidates, row)) {
                if (this.IsCancelled()) {
                    throw new CancelledException2();
                }

                this.ProcessCandidate((PathCandidate)recent);

                if (this.HasEnoughResults()) {
                    break;
                }
            }

            if (this.HasEnoughResults()) {
                break;
            }
        }

        // After the scan, every candidate still in the list is processed, even when the row loop
        // stopped because there were enough results.
        foreach (PathCandidate remaining in candidates) {
            this.ProcessCandidate(remaining);
            if (this.IsCancelled()) {
                throw new CancelledException2();
            }
        }

        if (this.IsCancelled()) {
            throw new CancelledException2();
        }

        DecodeResult[] results = new DecodeResult[this.segments.Count];
        int index = 0;

        foreach (Quad segment in this.segments) {
            DecodeResult result = new DecodeResult();
            result.Shape = segment;

            // The kind comes from the concrete subclass; any other subclass supplies it through
            // GetIterator.
            if (this is RectangleTool) {
                result.Kind = Token.EAN13;
            } else if (this is EllipseTool) {
                result.Kind = Token.UPCA;
            } else if (this is LineTool) {
                result.Kind = Token.Code128;
            } else if (this is PolygonTool) {
                result.Kind = Token.Code39;
            } else if (this is CurveTool) {
                result.Kind = Token.Codabar;
            } else if (this is FreehandTool) {
                result.Kind = Token.Code93;
            } else if (this is TextTool) {
                result.Kind = Token.Code128B;
            } else if (this is PictureTool) {
                result.Kind = Token.RecognitionFail;
            } else if (this is MarkerTool) {
                result.Kind = Token.MSI;
            } else if (this is PatternLocator) {
                result.Kind = Token.C2of5;
            } else {
                result.Kind = GetIterator();
            }

            // Five points, with TopLeft repeated, close the outline. Point type 0 starts the
            // figure and 1 draws lines, and Bounds is the rounded box of that path.
            result.Points = new System.Drawing.Point[] {
                (System.Drawing.Point)segment.TopLeft, (System.Drawing.Point)segment.TopRight,
                (System.Drawing.Point)segment.BottomRight, (System.Drawing.Point)segment.BottomLeft,
                (System.Drawing.Point)segment.TopLeft
            };

            result.Color = System.Drawing.Color.Blue;

            byte[] pointTypes = new byte[] {0, 1, 1, 1, 1};
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath(result.Points, pointTypes);
            result.Bounds = System.Drawing.Rectangle.Round(graphicsPath.GetBounds());

            // Text is the first entry of Values, or empty when Values is null. Confidence copies
            // the segment's Score.
            result.Text = ((segment.Values != null) ? segment.Values[0].ToString() : "");
            result.Confidence = segment.Score;

            results[index++] = result;
        }

        if (this.IsCancelled()) {
            throw new CancelledException2();
        }

        return this.MergeByRegion(results);
    }

    /// <summary>
    /// Each result is assigned to the first known region its shape overlaps with tolerance 10.
    /// Results with no region pass through, and each region keeps only its highest Confidence, the
    /// earlier result on ties. Example: 0.4 then 0.7 in one region keeps 0.7. Unmatched results
    /// come first in the output, followed by one result per region.
    /// </summary>
    private DecodeResult[] MergeByRegion(DecodeResult[] results) {
        System.Collections.Generic.Dictionary<Quad, DecodeResult> byRegion = new System.Collections.Generic.Dictionary<Quad, DecodeResult>();
        System.Collections.Generic.List<DecodeResult> merged = new System.Collections.Generic.List<DecodeResult>();
        for (int i = 0; i < results.Length; i++) {
            DecodeResult result = results[i];
            Quad region = null;

            foreach (Quad known in this.knownRegions) {
                if (known.Overlaps(result.Shape, 10f)) {
                    region = known;
                    break;
                }
            }

            if (region == null) {
                merged.Add(result);
                continue;
            }

            DecodeResult existing;
            if (!byRegion.TryGetValue(region, out existing)) {
                byRegion.Add(region, result);
                continue;
            }

            if (existing.Confidence >= result.Confidence) continue;
            byRegion[region] = result;
        }

        foreach (DecodeResult value in byRegion.Values) {
            merged.Add(value);
        }

        return merged.ToArray();
    }

    /// <summary>
    /// Проверить, достигло ли количество найденных сегментов требуемого
    /// (задается параметром MaxResults).
    /// </summary>
    /// <returns>Истина или ложь.</returns>
    private bool HasEnoughResults() {
        if (this.IsCancelled()) {
            throw new CancelledException2();
        }
        // A MaxResults of zero or less means no limit. The cancellation check here also ends the
        // scan loops that call this method.
        return this.MaxResults > 0 && this.segments.Count >= this.MaxResults;
    }
    
    /// <summary>
    /// Проверить наличие свободного пространства за краем штриха в заданном направлении.
    /// </summary>
    /// <param name="start">Координаты точки на краю штриха.</param>
    /// <param name="direction">Направление проверки.</param>
    /// <param name="width">Толщина штриха.</param>
    /// <returns>Истина или ложь.</returns>
    protected bool IsClearPath(GridPoint start, Direction2 direction, float width) {
        // Starts at the pixel center and first steps over the run of pixels for which Overlaps is
        // true around the start point.
        LineStepper stepper = new LineStepper(new FloatPoint(0.5f, 0.5f) + (FloatPoint)start, direction);

        while (this.analyzer.Contains(stepper.Current) && this.analyzer.Overlaps(stepper.Current)) {
            stepper.Advance();
        }

        // remaining is the number of further such pixels that makes the path blocked. Math.Round
        // rounds halves to even, so width 3 gives 2 and width 5 also gives 2, with a minimum of 1.
        int remaining = (int)System.Math.Round((double)(width * 0.5f));

        if (remaining < 1) {
            remaining = 1;
        }

        // Example: width 3 gives a limit of 21 steps when direction.X is positive and 12 steps
        // otherwise.
        int limit = (int)System.Math.Ceiling((double)(width * ((direction.X > 0f) ? this.wideScale : this.narrowScale)));

        while (remaining > 0 && this.analyzer.Contains(stepper.Current) && limit > 0) {
            if (this.analyzer.Overlaps(stepper.Current)) {
                remaining--;
            }

            stepper.Advance();
            limit--;
        }

        // Leaving the image or running out of steps before meeting remaining pixels counts as
        // clear.
        return remaining > 0;
    }

    /// <summary>
    /// Traces from first with offset (-1, 0) and returns the tracer's forward and backward samples
    /// as the two ends of the edge.
    /// </summary>
    protected virtual void TraceEdge(GridPoint first, GridPoint second, float width, out FloatPoint forward, out FloatPoint backward) {
        PathTracer2 tracer = new PathTracer2(this.analyzer);
        LineFit fit = tracer.TraceCurve(first, new Offset(-1, 0), width, true);

        forward = tracer.GetForwardSample();
        backward = tracer.GetBackwardSample();
    }

    /// <summary>
    /// Returns false when the candidate is rejected and true otherwise, whether or not a segment
    /// was added; callers in this class ignore the value.
    /// </summary>
    private bool ProcessCandidate(PathCandidate candidate) {
        int[] levels = this.levelTables[candidate.OwnerId];

        int total = 0;

        for (int i = 0; i < levels.Length; i++) {
            total += levels[i];
        }

        // unit is the run length per level unit. Example: levels summing to 11 with an average run
        // length of 33 give 3.
        float unit = (float)candidate.AverageLength() / total;

        // Example: Score 5 and Slack 3 differ by 2, which is not above the default minSpan of 2,
        // so the candidate is dropped.
        if (candidate.Score - candidate.Slack <= this.minSpan) {
            return false;
        }

        GridPoint first;
        GridPoint second;
        candidate.GetMedianPair(out first, out second);

        // If a point one run length to the right of the first median point already lies inside a
        // found segment, the candidate is treated as covered and true is returned without adding
        // anything.
        GridPoint probe = first;
        probe.X += (int)candidate.AverageLength();

        foreach (Quad segment in this.segments) {
            if (segment.Contains(probe)) {
                return true;
            }
        }

        FloatPoint edgeStart;
        FloatPoint edgeEnd;
        this.TraceEdge(first, second, unit, out edgeStart, out edgeEnd);

        // along runs from the backward sample to the forward sample, and across is perpendicular
        // to it.
        Direction2 along = edgeStart - edgeEnd;
        along = along.Normalized;

        Direction2 across = new Direction2(-along.Y, along.X);

        // Slopes whose across direction has a cosine below minCosine are rejected; the default 0.7
        // allows about 45.6 degrees.
        float cosine = (float)System.Math.Cos((double)across.Angle);

        if (cosine < this.minCosine) {
            return false;
        }

        // Width and length shrink by the squared cosine. Example: unit 3 and cosine 0.9 give width
        // 2.43.
        float width = unit * cosine * cosine;
        float length = candidate.AverageLength() * cosine * cosine;

        // Requires clear space on the side opposite across, starting from the first median point.
        if (this.checkBounds && !this.IsClearPath(first, -across, width)) {
            return false;
        }

        // Stores the corrected width on the owner; the later tracking steps scale their offsets by
        // Owner.ModuleAngle.
        candidate.Owner.ModuleAngle = width;

        Quad result = null;

        // Without track tables, the subclass gets a quad spanning the traced edge and the same
        // edge moved length units along across.
        if (this.trackTables == null) {
            Quad segment = this.CreateSegment(this.analyzer,
                (candidate.Owner == null) ? candidate.OwnerId : candidate.Owner.Index,
                new Quad(edgeStart, edgeStart + across * length, edgeEnd + across * length, edgeEnd), candidate.Owner);

            if (segment != null) {
                this.segments.AddLast(segment);
                return true;
            }
        } else {
            // With track tables, SearchAlongEdge is tried, and its result is kept only if it
            // carries at least one value.
            result = this.SearchAlongEdge((candidate.Owner == null) ? candidate.OwnerId : candidate.Owner.Index, edgeStart, edgeEnd, across, along, candidate.Owner);

            if (result != null && result.Values != null && result.Values.Length > 0) {
                this.segments.AddLast(result);
                return true;
            }
        }

        // Next fallback: the subclass gets the midpoint of the traced edge and the across
        // direction.
        result = this.CreateSegment(this.analyzer,
            (candidate.Owner == null) ? candidate.OwnerId : candidate.Owner.Index,
            (GridPoint)(edgeStart * 0.5f + edgeEnd * 0.5f), across, candidate.Owner);

        if (result != null) {
            this.segments.AddLast(result);
            return true;
        }

        bool preferForward = (this.preferredSide >= 0);

        // The tracking stage needs a tracker; without one the candidate counts as handled.
        if (this.tracker == null) {
            return true;
        }

        // Each start point is tracked along across and at two small turns of it.
        foreach (GridPoint start in candidate.StartPoints) {
            float[] turns = new float[] {0f, 0.1f, -0.1f};

            for (int i = 0; i < turns.Length; i++) {
                float turn = turns[i];

                Direction2 turnedAcross = across.Rotate(turn);
                Direction2 turnedAlong = along.Rotate(turn);
                // With the default samplingOffset of 0, the origin is the start point itself.
                FloatPoint origin = (FloatPoint)start + turnedAcross * candidate.Owner.ModuleAngle * samplingOffset * 0.7f;

                LineStepper stepper;

                // A negative preferredSide steps from the origin along the direction. Otherwise it
                // steps toward a target preferredSide * 1.3 times Owner.ModuleAngle away.
                if (this.preferredSide < 0) {
                    stepper = new LineStepper(origin, turnedAcross);
                } else {
                    FloatPoint target = (FloatPoint)start + turnedAcross * candidate.Owner.ModuleAngle * preferredSide * 1.3f;
                    stepper = new LineStepper((GridPoint)origin, (GridPoint)target);
                }

                this.tracker.BeginAt(stepper, preferForward, -1);

                // A tracked end point is accepted only when clear space is found from points two
                // units along the edge on either side of it.
                while (this.tracker.Next() != -1) {
                    if (this.IsClearPath((GridPoint)((FloatPoint)this.tracker.CurrentEnd + turnedAlong * unit * 2f), turnedAcross, width) &&
                        this.IsClearPath((GridPoint)((FloatPoint)this.tracker.CurrentEnd - turnedAlong * unit * 2f), turnedAcross, width)) {
                        Quad found = this.CreateSegment(this.analyzer, candidate.Owner.Index, start, this.tracker.CurrentEnd, candidate.Owner);
                        if (found != null) {
                            if (result != null) {
                                result.Values = found.Values;
                                this.segments.AddLast(result);
                            } else {
                                this.segments.AddLast(found);
                            }
                            return true;
                        }
                    }
                }
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Scans from points along the edge first-second in the across direction and its turns; with
    /// the defaults, 3 turns times 7 fractions give 21 scan lines. Each scan line keeps its latest
    /// candidate, and across scan lines the one with the longer top edge wins.
    /// </summary>
    protected Quad SearchAlongEdge(int level, FloatPoint first, FloatPoint second, Direction2 across, Direction2 along, Candidate2 owner) {
        bool preferForward = (this.preferredSide >= 0);
        Quad best = null;

        float[] turns = this.lateralSteps;
        for (int i = 0; i < turns.Length; i++) {
            float turn = turns[i];
            Direction2 direction = across.Rotate(turn);

            float[] fractions = this.midpointSteps;
            for (int j = 0; j < fractions.Length; j++) {
                float fraction = fractions[j];
                // Fraction 0.5 is the midpoint; fraction 0.25 lies a quarter of the way from
                // second to first.
                FloatPoint middle = first * fraction + second * (1f - fraction);
                GridPoint origin = (GridPoint) (middle + direction * owner.ModuleAngle * samplingOffset * 0.7f);
                LineStepper stepper;

                if (this.preferredSide < 0) {
                    stepper = new LineStepper((FloatPoint)origin, direction);
                } else {
                    FloatPoint target = middle + direction * owner.ModuleAngle * preferredSide * 1.3f;
                    stepper = new LineStepper(origin, (GridPoint)target);
                }

                Quad candidate = null;
                this.tracker.BeginAt(stepper, preferForward, -1);

                while (this.tracker.Next() != -1) {
                    // Hits that start at the origin itself are skipped.
                    if (!(this.tracker.CurrentStart == origin)) {

                        GridPoint end = this.tracker.CurrentEnd;

                        // A hit counts as clear if clear space is found from its end, or from one
                        // unit to either side of it along the edge.
                        bool clear = this.IsClearPath(end, direction, owner.ModuleAngle) ||
                                     this.IsClearPath((GridPoint)((FloatPoint)end + along), direction, owner.ModuleAngle) ||
                                     this.IsClearPath((GridPoint)((FloatPoint)end - along), direction, owner.ModuleAngle);
                        // With checkBounds off, hits that are not clear still go on, but then need
                        // more than five tracked steps and an error below 1.
                        if (clear || (!this.checkBounds)) {
                            if (this.tracker.CurrentIndex > 5 && this.tracker.CurrentError < 1f || clear) {

                                FloatPoint forward = FloatPoint.Empty;
                                FloatPoint backward = FloatPoint.Empty;

                                PathTracer2 tracer = new PathTracer2(this.analyzer);

                                try {
                                    tracer.TraceCurve(end, new Offset(-1, 0), owner.ModuleAngle, false);

                                    forward = tracer.GetForwardSample();
                                    backward = tracer.GetBackwardSample();
                                } catch (System.Exception) {
                                    break;
                                }

                                if (!forward.IsEmpty && !backward.IsEmpty) {
                                    Direction2 edgeDirection = (first - second).Normalized;
                                    Direction2 traceDirection = (forward - backward).Normalized;

                                    // The traced edge must be nearly parallel to the original: the
                                    // dot product of their unit directions is compared with 1
                                    // using parallelTolerance.
                                    if (VectorMath.IsWithin(edgeDirection * traceDirection, 1f, this.parallelTolerance)) {
                                        float edgeLength = (first - second).Length;
                                        float traceLength = (forward - backward).Length;

                                        Quad quad = null;

                                        // If the lengths are similar, the quad runs from the
                                        // original edge to the traced samples pushed out by
                                        // ModuleAngle * extension. Otherwise both ends are clipped
                                        // to the shorter span on each side of middle and end.
                                        if (VectorMath.IsWithin(edgeLength / traceLength, 1f, this.ratioTolerance)) {
                                            quad = new Quad(first, forward + direction * owner.ModuleAngle * this.extension,
                                                backward + direction * owner.ModuleAngle * this.extension,
                                                second);
                                        } else {
                                            float firstSpan = (first - middle).Length;
                                            float secondSpan = (second - middle).Length;
                                            float forwardSpan = (forward - (FloatPoint)end).Length;
                                            float backwardSpan = (backward - (FloatPoint)end).Length;

                                            float upper = (firstSpan > forwardSpan) ? forwardSpan : firstSpan;
                                            float lower = (secondSpan > backwardSpan) ? backwardSpan : secondSpan;

                                            Direction2 traceNormal = (forward - backward).Normalized;

                                            quad = new Quad(middle + along * upper,
                                                (FloatPoint)end + traceNormal * upper,
                                                (FloatPoint)end - traceNormal * lower, middle - along * lower);
                                        }

                                        quad.Level = level;

                                        bool seen = false;

                                        // visited keeps every quad tried in this pass, so a
                                        // matching quad is never handed to CreateSegment twice.
                                        foreach (Quad known in this.visited) {
                                            if (known.Matches(quad)) {
                                                seen = true;
                                            }
                                        }

                                        // A repeat reached through a clear hit ends the whole
                                        // search and returns the best result found so far.
                                        if (seen) {
                                            if (clear) {
                                                return best;
                                            }
                                        } else {
                                            this.visited.AddLast(quad);

                                            Quad segment = this.CreateSegment(this.analyzer, level, quad, owner);

                                            if (segment != null) {
                                                // A segment from a clear hit is returned at once.
                                                // Otherwise it becomes this scan line's candidate
                                                // and tracking continues.
                                                if (clear) {
                                                    return segment;
                                                }

                                                candidate = segment;
                                            } else {
                                                // Without a segment the raw quad is kept, unless a
                                                // candidate that has values is already held.
                                                if (candidate == null || candidate.Values == null) {
                                                    candidate = quad;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (candidate != null) {
                    if (best == null) {
                        best = candidate;
                    } else {
                        // On equal top-edge lengths the earlier best is kept.
                        if ((best.TopRight - best.TopLeft).Length < (candidate.TopRight - candidate.TopLeft).Length) {
                            best = candidate;
                        }
                    }
                }
            }
        }
        
        return best;
    }
}
