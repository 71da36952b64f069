using System;

#pragma warning disable 1591
#pragma warning disable 1587

/// <summary>
/// Класс для хранения привязок.
/// </summary>
internal class ItemCollection
{
    #region __Поля

    /// <summary>
    /// Список, содержащий привязки.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    #endregion // __Поля


    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    internal ItemCollection()
    {
        this.items = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="capacity">Вместимость.</param>
    internal ItemCollection(int capacity)
    {
        this.items = new System.Collections.ArrayList(capacity);
    }

    #endregion // Конструкторы


    #region __Свойства

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая привязка.</returns>
    [System.Runtime.CompilerServices.IndexerName("AnchorItem")]
    internal Anchor3 this[int index]
    {
        get { return (Anchor3)this.items[index]; }
        set { this.items[index] = value; }
    }

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }

    #endregion // Свойства


    #region __Методы

    /// <summary>
    /// Добавляет привязку.
    /// </summary>
    /// <param name="item">Привязка.</param>
    internal void Add(Anchor3 item)
    {
        this.items.Add(item);
    }

    /// <summary>
    /// Слияние списков.
    /// </summary>
    /// <param name="list">Список.</param>
    internal void AddRange(ItemCollection list)
    {
        this.items.AddRange(list.items);
    }
    #endregion
}


/// <summary>
/// Класс для хранения привязок строк.
/// </summary>
internal class ByteRangeList : ItemCollection
{
    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    internal ByteRangeList()
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="capacity">Вместимость.</param>
    internal ByteRangeList(int capacity)
        : base(capacity)
    {
    }

    #endregion // __Конструкторы


    #region __Свойства

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая привязка.</returns>
    [System.Runtime.CompilerServices.IndexerName("RowAnchorItem")]
    public RowAnchor this[int index]
    {
        get
        {
            return (RowAnchor)base[index];
        }
    }
    #endregion // __Свойства


    /// <summary>
    /// Добавляет привязку по диапазону.
    /// </summary>
    /// <param name="range">Диапазон.</param>
    /// <returns>Добавленная привязка.</returns>
    public RowAnchor Add(CellRange range)
    {
        RowAnchor index = new RowAnchor((ushort)range.FirstColumn, 0, 255);
        this.Add(index);
        return index;
    }

    #pragma warning restore 1591

    /// <summary>
    /// Добавляет привязку по диапазону.
    /// </summary>
    /// <param name="range">Диапазон.</param>
    /// <returns>Добавленная привязка.</returns>
    public RowAnchor Add(CellRange2 range)
    {
        RowAnchor index = new RowAnchor((ushort)range.FirstColumn, 0, 255);
        this.Add(index);
        return index;
    }
}


/// <summary>
/// Класс для хранения привязок столбцов.
/// </summary>
internal class WordRangeList : ItemCollection
{
    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    internal WordRangeList()
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="capacity">Вместимость.</param>
    internal WordRangeList(int capacity)
        : base(capacity)
    {
    }

    #endregion // __Конструкторы


    #region __Свойства

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая привязка.</returns>
    [System.Runtime.CompilerServices.IndexerName("ColumnAnchorItem")]
    public ColumnAnchor this[int index]
    {
        get
        {
            return (ColumnAnchor)base[index];
        }
    }
    #endregion // __Свойства

    #pragma warning restore 1591

    /// <summary>
    /// Добавляет привязку по диапазону.
    /// </summary>
    /// <param name="range">Диапазон.</param>
    /// <returns>Добавленная привязка.</returns>
    public ColumnAnchor Add(CellRange range)
    {
        ColumnAnchor index = new ColumnAnchor((ushort)range.FirstRow, 0, 65535);
        this.Add(index);
        return index;
    }


    #pragma warning disable 1591

    /// <summary>
    /// Добавляет привязку по диапазону.
    /// </summary>
    /// <param name="range">Диапазон.</param>
    /// <returns>Добавленная привязка.</returns>
    public ColumnAnchor Add(CellRange2 range)
    {
        ColumnAnchor index = new ColumnAnchor((ushort)range.FirstRow, 0, 65535);
        this.Add(index);
        return index;
    }

    #pragma warning restore 1591
}


/// <summary>
/// Класс для хранения палитры цветов.
/// </summary>
internal class ColorPalette2
{
    #region __Поля

    /// <summary>
    /// Массив цветов.
    /// </summary>
    private System.Drawing.Color[] colors;

    /// <summary>
    /// Таблица индексов цветов по хэш-коду.
    /// </summary>
    private System.Collections.Hashtable indexes;

    #endregion // __Поля


    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="a">Массив цветов.</param>
    public ColorPalette2(System.Drawing.Color[] a)
    {
        this.colors = a;
        this.indexes = new System.Collections.Hashtable(this.colors.Length);

        for (int i = 0; i < this.colors.Length; i++)
        {
            if (!this.indexes.ContainsKey(this.colors[i].GetHashCode()))
            {
                this.indexes.Add(this.colors[i].GetHashCode(), i);
            }
        }
    }

    #endregion // Конструкторы


    #region __Индексаторы

    #pragma warning restore 1591

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="i">Индекс цвета.</param>
    /// <returns>Цвет.</returns>
    [System.Runtime.CompilerServices.IndexerName("PaletteColor")]
    public System.Drawing.Color this[int i]
    {
        get
        {
            return this.colors[i];
        }
    }
    #endregion // __Индексаторы


    #region __Методы

    /// <summary>
    /// Метод, возвращающий индекс цвета в палитре.
    /// </summary>
    /// <param name="a">Цвет.</param>
    /// <returns>Индекс цвета или -1.</returns>
    public int IndexOfColor(System.Drawing.Color a)
    {
        int hash = a.GetHashCode();
        if (this.indexes.ContainsKey(hash))
        {
            return (int)(this.indexes[hash]);
        }
        return -1;
    }
    #endregion

    #pragma warning disable 1591

    #region __Свойства

    /// <summary>
    /// Свойство возвращающее количество самих элементов класса.
    /// </summary>
    public int Length
    {
        get
        {
            return this.colors.Length;
        }
    }


    /// <summary>
    /// Свойство возвращающее массив элементов класса.
    /// </summary>
    public System.Drawing.Color[] Colors
    {
        get
        {
            return this.colors;
        }
    }

    #endregion // __Свойства
}


/// <summary>
/// Класс для хранения изображений листа.
/// </summary>
internal class ImageCollection : IItemCollection, System.Collections.IEnumerable
{
    #region __Поля

    /// <summary>
    /// Лист.
    /// </summary>
    private Worksheet worksheet;
    
    
    /// <summary>
    /// Список изображений.
    /// </summary>
    private System.Collections.ArrayList images = new System.Collections.ArrayList();

    #endregion // __Поля


    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="a">Лист.</param>
    public ImageCollection(Worksheet a)
    {
        this.worksheet = a;
    }

    #endregion // __Конструкторы


    #region __Методы

    /// <summary>
    /// Метод, перебирающий элементы списка.
    /// </summary>
    /// <returns>Перечислитель.</returns>
    public System.Collections.IEnumerator GetEnumerator()
    {
        return images.GetEnumerator();
    }

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс изображения.</param>
    /// <returns>Изображение.</returns>
    [System.Runtime.CompilerServices.IndexerName("ImageItem")]
    public ChartImage this[int index]
    {
        get { return (ChartImage)images[index]; }
    }


    /// <summary>
    /// Количество элементов коллекции.
    /// </summary>
    public int Count
    {
        get { return this.images.Count; }
    }

    #pragma warning restore 1591

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage Add(int topRow, int leftColumn, string ImageFileName)
    {
        System.Drawing.Image a = System.Drawing.Image.FromFile(ImageFileName);
        return this.Add(topRow, leftColumn, a);
    }

    #pragma warning disable 1591
    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="image">Изображение.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage Add(int topRow, int leftColumn, System.Drawing.Image image)
    {
        return this.Add(topRow, leftColumn, image, image.Width, image.Height);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <param name="width">Ширина.</param>
    /// <param name="height">Высота.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage Add(int topRow, int leftColumn, string ImageFileName, int width, int height)
    {
        System.Drawing.Image a = System.Drawing.Image.FromFile(ImageFileName);
        return this.Add(topRow, leftColumn, a, width, height);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="image">Изображение.</param>
    /// <param name="width">Ширина.</param>
    /// <param name="height">Высота.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage Add(int topRow, int leftColumn, System.Drawing.Image image, int width, int height)
    {
        ChartImage a = new ChartImage(image, this.worksheet);
        a.ColumnIndex = topRow;
        a.RowIndex = leftColumn;
        a.EndColumnIndex = topRow;

        uint rowY = this.worksheet.Rows[topRow].RowSpan;
        while (height > rowY)
        {
            a.EndColumnIndex++;
            rowY += this.worksheet.Rows[a.EndColumnIndex].RowSpan;
        }
        a.RightFraction = (ushort)((ushort)(this.worksheet.Rows[a.EndColumnIndex].RowSpan - rowY + height)
            / (double)this.worksheet.Rows[a.EndColumnIndex].RowSpan * 255d);
        a.EndRowIndex = leftColumn;

        uint colX = this.worksheet.Columns[leftColumn].WidthInPixels;
        while (width > colX)
        {
            a.EndRowIndex++;
            colX += this.worksheet.Columns[a.EndRowIndex].WidthInPixels;
        }
        a.BottomFraction = (ushort)((ushort)(this.worksheet.Columns[a.EndRowIndex].WidthInPixels - colX + width)
            / (double)this.worksheet.Columns[a.EndRowIndex].WidthInPixels * 1023d);

        a.Description = "EmbeddedImage" + images.Count;
        images.Add(a);
        return a;
    }


    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="bottomRow">Нижняя строка.</param>
    /// <param name="rightColumn">Правый столбец.</param>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage AddFromCellsFile(int topRow, int leftColumn, int bottomRow, int rightColumn, string ImageFileName)
    {
        System.Drawing.Image image = System.Drawing.Image.FromFile(ImageFileName);
        return this.AddByCells(topRow, leftColumn, bottomRow, rightColumn, image);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="topRow">Верхняя строка.</param>
    /// <param name="leftColumn">Левый столбец.</param>
    /// <param name="bottomRow">Нижняя строка.</param>
    /// <param name="rightColumn">Правый столбец.</param>
    /// <param name="image">Изображение.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage AddByCells(int topRow, int leftColumn, int bottomRow, int rightColumn, System.Drawing.Image image)
    {
        if(topRow > bottomRow)
        {
            throw new System.ArgumentException("topRow bigger than bottomRow!");
        }
        if(leftColumn > rightColumn)
        {
            throw new System.ArgumentException("leftColumn bigger than rightColumn!");
        }
        ChartImage xc=new ChartImage(image, this.worksheet);
        xc.ColumnIndex=topRow;
        xc.RowIndex=leftColumn;
        xc.EndColumnIndex=bottomRow+1;
        xc.EndRowIndex=rightColumn+1;
        xc.Description="EmbeddedImage"+images.Count.ToString();
        images.Add(xc);
        return xc;
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage Add(string ImageFileName, int left, int top)
    {
        System.Drawing.Image image = System.Drawing.Image.FromFile(ImageFileName);
        return this.Add(image, left, top);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="image">Изображение.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage Add(System.Drawing.Image image, int left, int top)
    {
        return this.Add(image, left, top, image.Width, image.Height);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="width">Ширина.</param>
    /// <param name="height">Высота.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage Add(string ImageFileName, int left, int top, int width, int height)
    {
        System.Drawing.Image image = System.Drawing.Image.FromFile(ImageFileName);
        return this.Add(image, left, top, width, height);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="image">Изображение.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="width">Ширина.</param>
    /// <param name="height">Высота.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage Add(System.Drawing.Image image, int left, int top, int width, int height)
    {
        ChartImage a = new ChartImage(image, this.worksheet);
        a.ColumnIndex = 0;

        uint rowY = this.worksheet.Rows[0].RowSpan;
        while (top > rowY)
        {
            a.ColumnIndex = a.ColumnIndex + 1;
            rowY += this.worksheet.Rows[a.ColumnIndex].RowSpan;
        }
        a.LeftFraction = (ushort)Math.Round((ushort)(this.worksheet.Rows[a.ColumnIndex].RowSpan - rowY + top)
            / (double)this.worksheet.Rows[a.ColumnIndex].RowSpan * 255d);
        a.EndColumnIndex = a.ColumnIndex;
        rowY = this.worksheet.Rows[a.EndColumnIndex].RowSpan - (uint)Math.Round(this.worksheet.Rows[a.EndColumnIndex].RowSpan / 255d * a.LeftFraction);
        while (height > rowY)
        {
            a.EndColumnIndex++;
            rowY += this.worksheet.Rows[a.EndColumnIndex].RowSpan;
        }
        a.RightFraction = (ushort)Math.Round((ushort)(this.worksheet.Rows[a.EndColumnIndex].RowSpan - rowY + height)
            / (double)this.worksheet.Rows[a.EndColumnIndex].RowSpan * 255d);

        a.RowIndex = 0;


        uint colX = this.worksheet.Columns[0].WidthInPixels;
        while (left > colX)
        {
            a.RowIndex++;
            colX += this.worksheet.Columns[a.RowIndex].WidthInPixels;
        }
        a.TopFraction = (ushort)Math.Round((ushort)(this.worksheet.Columns[a.RowIndex].WidthInPixels - colX + left)
            / (double)this.worksheet.Columns[a.RowIndex].WidthInPixels * 1023d);

        a.EndRowIndex = a.RowIndex;
        colX = this.worksheet.Columns[a.EndRowIndex].WidthInPixels - (uint)Math.Round(this.worksheet.Columns[a.EndRowIndex].WidthInPixels / 1023d * a.TopFraction);
        while (width > colX)
        {
            a.EndRowIndex++;
            colX += this.worksheet.Columns[a.EndRowIndex].WidthInPixels;
        }
        a.BottomFraction = (ushort)Math.Round((ushort)(this.worksheet.Columns[a.EndRowIndex].WidthInPixels - colX + width)
            / (double)this.worksheet.Columns[a.EndRowIndex].WidthInPixels * 1023d);

        a.Description = "EmbeddedImage" + images.Count;
        images.Add(a);
        return a;
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="ImageFileName">Имя файла изображения.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage Add(double left, double top, string ImageFileName)
    {
        System.Drawing.Image a = System.Drawing.Image.FromFile(ImageFileName);
        return this.Add(left, top, a);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="left">Левая координата.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="image">Изображение.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage Add(double left, double top, System.Drawing.Image image)
    {
        return this.Add(image, (int)Math.Round(left * 20d / this.worksheet.Workbook.HorizontalScale), (int)Math.Round(top * 20d / this.worksheet.Workbook.VerticalScale), image.Width, image.Height);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="ImageFileName">Имя файла.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="bottom">Нижняя координата.</param>
    /// <param name="right">Правая координата.</param>
    /// <returns>Добавленное изображение.</returns>
    public ChartImage AddFromFileScaled(string ImageFileName, double top, double left, double bottom, double right)
    {
        System.Drawing.Image image = System.Drawing.Image.FromFile(ImageFileName);
        return this.AddScaled(image, top, left, bottom, right);
    }

    /// <summary>
    /// Добавляет изображение на лист.
    /// </summary>
    /// <param name="image">Изображение.</param>
    /// <param name="top">Верхняя координата.</param>
    /// <param name="left">Левая координата.</param>
    /// <param name="bottom">Нижняя координата.</param>
    /// <param name="right">Правая координата.</param>
    /// <returns>Добавленное изображение.</returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public ChartImage AddScaled(System.Drawing.Image image, double top, double left, double bottom, double right)
    {
        if (top > bottom)
        {
            throw new System.ArgumentException("top bigger than bottom!");
        }
        if(left > right)
        {
            throw new System.ArgumentException("left bigger than right!");
        }
        return this.Add(image, (int)Math.Round(left * 20d / this.worksheet.Workbook.HorizontalScale),
            (int)Math.Round(top * 20d / this.worksheet.Workbook.VerticalScale), (int)Math.Round((right - left) * 20d / this.worksheet.Workbook.HorizontalScale),
            (int)Math.Round((bottom - top) * 20d / this.worksheet.Workbook.VerticalScale));
    }

    internal ChartImage Add(System.Drawing.Image image)
    {
        ChartImage a = new ChartImage(image, this.worksheet);
        images.Add(a);
        return a;
    }


    #pragma warning restore 1591

    #endregion // __Методы
}
#pragma warning restore 1591


/// <summary>
/// Класс для хранения записей.
/// </summary>
internal class EntryList
{
    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая запись.</returns>
    [System.Runtime.CompilerServices.IndexerName("RecordItem")]
    public Record this[int index]
    {
        get { return (Record)this.items[index]; }
        set { this.items[index] = value; }
    }
    #endregion

    #pragma warning disable 1591

    #region __Свойства

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }

    #pragma warning restore 1591
    #endregion // __Свойства


    #region ___Методы

    /// <summary>
    /// Добавляет переменную.
    /// </summary>
    /// <param name="item">Переменная.</param>
    public void Add(Record item)
    {
        this.items.Add(item);
    }

    /// <summary>
    /// Слияние с другим списком.
    /// </summary>
    /// <param name="list">Другой список.</param>
    public void AddRange(EntryList list)
    {
        this.items.AddRange(list.items);
    }

    /// <summary>
    /// Возвращает индекс переменной.
    /// </summary>
    /// <param name="item">Переменная.</param>
    /// <returns>Индекс переменной.</returns>
    public int IndexOf(Record item)
    {
        return this.items.IndexOf(item);
    }

    /// <summary>
    /// Вставляет переменную.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <param name="item">Переменная.</param>
    public void Insert(int index, Record item)
    {
        this.items.Insert(index, item);
    }

    /// <summary>
    /// Удаляет переменную.
    /// </summary>
    /// <param name="index">Индекс.</param>
    public void RemoveAt(int index)
    {
        this.items.RemoveAt(index);
    }

    /// <summary>
    /// Очищает список.
    /// </summary>
    public void Clear()
    {
        this.items.Clear();
    }

    #endregion // __Методы


    #region __Поля

    /// <summary>
    /// Список записей.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения диапазонов.
/// </summary>
internal class ObjectList
{
    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемый диапазон.</returns>
    [System.Runtime.CompilerServices.IndexerName("RangeItem")]
    public StyledRange this[int index]
    {
        get { return (StyledRange)this.items[index]; }
        set { this.items[index] = value; }
    }
    #endregion

    #pragma warning disable 1591

    #region __Свойства

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }

    #pragma warning restore 1591
    #endregion // __Свойства


    #region ___Методы

    /// <summary>
    /// Добавляет переменную.
    /// </summary>
    /// <param name="item">Переменная.</param>
    public void Add(StyledRange item)
    {
        this.items.Add(item);
    }

    /// <summary>
    /// Добавляет переменную, если её ещё нет в списке.
    /// </summary>
    /// <param name="item">Переменная.</param>
    public void AddIfMissing(StyledRange item)
    {
        if (this.items.IndexOf(item) < 0)
        {
            this.items.Add(item);
        }
    }

    /// <summary>
    /// Вставляет переменную.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <param name="item">Переменная.</param>
    public void Insert(int index, StyledRange item)
    {
        this.items.Insert(index, item);
    }

    /// <summary>
    /// Удаляет переменную.
    /// </summary>
    /// <param name="index">Индекс.</param>
    public void RemoveAt(int index)
    {
        this.items.RemoveAt(index);
    }

    /// <summary>
    /// Метод сортируюий элементы списка.
    /// </summary>
    /// <param name="a">Начало.</param>
    /// <param name="b">Количество.</param>
    /// <param name="c">Интерфейс реализует метод сравнения двух объектов.</param>
    public virtual void SortRange(int a, int b, System.Collections.IComparer c)
    {
        this.items.Sort(a, b, c);
    }
    #endregion // __Методы


    #region __Поля

    /// <summary>
    /// Список диапазонов.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения записей данных.
/// </summary>
internal class TokenList
{
    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая запись.</returns>
    [System.Runtime.CompilerServices.IndexerName("DataRecordItem")]
    public DataRecord this[int index]
    {
        get { return (DataRecord)this.items[index]; }
        set { this.items[index] = value; }
    }
    #endregion

    #pragma warning disable 1591

    #region __Свойства

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }
    #pragma warning restore 1591

    #endregion // __Свойства


    #region ___Методы

    /// <summary>
    /// Добавляет элемент.
    /// </summary>
    /// <param name="item">Переменная.</param>
    public void Add(DataRecord item)
    {
        this.items.Add(item);
    }
    #endregion // __Методы


    #region __Поля

    /// <summary>
    /// Список записей.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения шрифтов с индексом.
/// </summary>
internal class NodeIndex : System.Collections.IEnumerable
{
    #region __Поля

    /// <summary>
    /// Список шрифтов.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    /// <summary>
    /// Таблица индексов шрифтов.
    /// </summary>
    private System.Collections.Hashtable indexes = new System.Collections.Hashtable();

    #endregion // __Поля


    #region __Методы

    /// <summary>
    /// Метод, перебирающий элементы списка.
    /// </summary>
    /// <returns>Перечислитель.</returns>
    public System.Collections.IEnumerator GetEnumerator()
    {
        return this.items.GetEnumerator();
    }


    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемый шрифт.</returns>
    [System.Runtime.CompilerServices.IndexerName("FontItem")]
    public Font2 this[int index]
    {
        get { return (Font2)this.items[index]; }
    }
    #endregion

    /// <summary>
    /// Возвращает индекс переменной.
    /// </summary>
    /// <param name="value">Переменная.</param>
    /// <returns>Индекс переменной.</returns>
    public virtual int GetId(Font2 value)
    {
        int result = -1;
        if (indexes.ContainsKey(value))
        {
            result = (int)indexes[value];
        }
        return result;
    }

    /// <summary>
    /// Добавляет переменную.
    /// </summary>
    /// <param name="value">Переменная.</param>
    /// <returns>Значение.</returns>
    public virtual int Add(Font2 value)
    {
        if (indexes.ContainsKey(value))
        {
            return (int)indexes[value];
        }

        int result = items.Add(value);
        indexes.Add(value, result);
        return result;
    }

    /// <summary>
    /// Добавляет переменную без проверки.
    /// </summary>
    /// <param name="value">Переменная.</param>
    /// <returns>Значение.</returns>
    internal virtual int AddUnchecked(Font2 value)
    {
        return items.Add(value);
    }

    #pragma warning disable 1591

    /// <summary>
    /// Свойство возвращающее количество самих элементов класса.
    /// </summary>
    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    /// <summary>
    /// Очищает список.
    /// </summary>
    public void Clear()
    {
        items.Clear();
        indexes.Clear();
    }
    #endregion // __Методы
}


/// <summary>
/// Класс для хранения стека шрифтов.
/// </summary>
internal class NodeStack
{
    #region __Поля

    /// <summary>
    /// Стек шрифтов.
    /// </summary>
    private System.Collections.Stack stack = new System.Collections.Stack();

    #endregion // __Поля

    #pragma warning disable 1591

    #region __Методы

    /// <summary>
    /// Свойство, возвращающее количество элементов в стеке.
    /// </summary>
    public int Count
    {
        get
        {
            return this.stack.Count;
        }
    }

    /// <summary>
    /// Добавляет объект в вершину стека.
    /// </summary>
    /// <param name="a">Шрифт.</param>
    public void Push(Font2 a)
    {
        this.stack.Push(a);
    }

    /// <summary>
    /// Возвращает объект из вершины стека,
    /// не удаляя его.
    /// </summary>
    /// <returns>Шрифт.</returns>
    public Font2 Peek()
    {
        return (Font2)this.stack.Peek();
    }

    /// <summary>
    /// Возвращает объект из вершины стека,
    /// удаляя его.
    /// </summary>
    /// <returns>Шрифт.</returns>
    public Font2 Pop()
    {
        return (Font2)this.stack.Pop();
    }

    #endregion // __Методы
}


/// <summary>
/// Класс для хранения массивов байтов по ключу.
/// </summary>
internal class ByteTable
{
    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns>Требуемый массив.</returns>
    [System.Runtime.CompilerServices.IndexerName("BytesItem")]
    public byte[] this[string key]
    {
        get { return (byte[])this.table[key]; }
    }
    #endregion

    /// <summary>
    /// Добавляет переменную.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <param name="value">Переменная.</param>
    public void Add(string key, byte[] value)
    {
        this.table.Add(key, value);
    }

    #pragma warning restore 1591

    /// <summary>
    /// Флаг, показваюший существет ли данный объект в коллекции.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns>true - существует.</returns>
    public bool ContainsKey(string key)
    {
        return this.table.ContainsKey(key);
    }

    #region __Поля

    /// <summary>
    /// Таблица массивов байтов.
    /// </summary>
    private System.Collections.Hashtable table = new System.Collections.Hashtable();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения строк.
/// </summary>
internal class StringList : System.Collections.IEnumerable
{
    #region __Поля

    /// <summary>
    /// Список строк.
    /// </summary>
    private System.Collections.ArrayList items;

    #endregion // __Поля

    #region __Конструкторы

    /// <summary>
    /// Конструктор.
    /// </summary>
    public StringList()
    {
        this.items = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="capacity">Вместимость.</param>
    public StringList(int capacity)
    {
        this.items = new System.Collections.ArrayList(capacity);
    }
    #endregion

    #region __Методы

    /// <summary>
    /// Метод, перебирающий элементы списка.
    /// </summary>
    /// <returns>Перечислитель.</returns>
    public System.Collections.IEnumerator GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    #pragma warning restore 1591

    /// <summary>
    /// Метод изменяющий порядок следования элементов массива.
    /// </summary>
    public void Reverse()
    {
        this.items.Reverse();
    }
    #pragma warning disable 1591

    #endregion // __Методы


    #region __Свойства

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемая строка.</returns>
    [System.Runtime.CompilerServices.IndexerName("StringItem")]
    public string this[int index]
    {
        get { return (string)this.items[index]; }
        set { this.items[index] = value; }
    }

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }
    #endregion // __Свойства


    #region ___Методы

    /// <summary>
    /// Добавляет строку.
    /// </summary>
    /// <param name="item">Строка.</param>
    public void Add(string item)
    {
        this.items.Add(item);
    }

    /// <summary>
    /// Метод возвращаюший индекс объекта.
    /// </summary>
    /// <param name="str">Строка.</param>
    /// <returns>Индекс объекта.</returns>
    public int IndexOf(string str)
    {
        return this.items.IndexOf(str);
    }

    /// <summary>
    /// Метод возвращаюший копию списка в массиве.
    /// </summary>
    /// <returns>Массив.</returns>
    public virtual string[] ToArray()
    {
        return (string[])this.items.ToArray(typeof(string));
    }

    /// <summary>
    /// Метод удаляющий все элементы массива.
    /// </summary>
    public void Clear()
    {
        this.items.Clear();
    }

    #endregion // __Методы
}


/// <summary>
/// Класс для хранения строк по числовому ключу.
/// </summary>
internal class UintStringMap
{
    #region __Поля

    /// <summary>
    /// Упорядоченная таблица строк.
    /// </summary>
    private System.Collections.SortedList table = new System.Collections.SortedList();

    #endregion // __Поля


    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns>Требуемая строка.</returns>
    [System.Runtime.CompilerServices.IndexerName("ValueItem")]
    public string this[uint key]
    {
        get { return (string)this.table[key]; }
    }
    #endregion

    #pragma warning restore 1591

    /// <summary>
    /// Добавляет переменную.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <param name="value">Переменная.</param>
    public void Add(uint key, string value)
    {
        this.table.Add(key, value);
    }

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get { return this.table.Count; }
    }

    #region __Методы

    /// <summary>
    /// Флаг, показваюший существет ли данный объект в коллекции.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns>true - существует.</returns>
    public bool ContainsKey(uint key)
    {
        return this.table.ContainsKey(key);
    }

    /// <summary>
    /// Метод возвращаюший значение объекта.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Строковое представление значения объекта.</returns>
    public string GetValueAt(int index)
    {
        return (string)this.table.GetByIndex(index);
    }

    /// <summary>
    /// Метод возвращаюший ключ объекта.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Ключ объекта.</returns>
    public uint GetKeyAt(int index)
    {
        return (uint)this.table.GetKey(index);
    }
    #endregion // __Методы
}


/// <summary>
/// Класс для хранения лексем.
/// </summary>
internal class CloneableList
{
    #region __Индексаторы

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс объекта.</param>
    /// <returns>Требуемый объект.</returns>
    [System.Runtime.CompilerServices.IndexerName("TokenItem")]
    public Token3 this[int index]
    {
        get { return (Token3)items[index]; }
        set { items[index] = value; }
    }
    #endregion

    /// <summary>
    /// Метод, создающий копию списка.
    /// </summary>
    /// <returns>Клон данного экземпляра.</returns>
    public CloneableList Clone()
    {
        CloneableList ret = new CloneableList();
        ret.items = (System.Collections.ArrayList)this.items.Clone();
        return ret;
    }

    #pragma warning disable 1591

    #region __Свойства

    /// <summary>
    /// Количество элементов списка.
    /// </summary>
    public int Count
    {
        get { return this.items.Count; }
    }

    /// <summary>
    /// Размер списка.
    /// </summary>
    public int Size
    {
        get { return this.items.Count; }
    }

    #pragma warning restore 1591
    #endregion // Свойства


    #region __Методы

    /// <summary>
    /// Добавляет элемент.
    /// </summary>
    /// <param name="item">Элемент.</param>
    public void Add(Token3 item)
    {
        this.items.Add(item);
    }
    #endregion // __Методы


    #region __Поля

    /// <summary>
    /// Cписок лексем.
    /// </summary>
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения стека записей.
/// </summary>
internal class FrameStack
{
    #region __Свойства

    /// <summary>
    /// Количество элементов в коллекции.
    /// </summary>
    public int Count
    {
        get { return frames.Count; }
    }
    #endregion // __Свойства


    #region __Методы

    /// <summary>
    /// Проверка существует ли объект в коллекции.
    /// </summary>
    /// <param name="obj">Проверяемый объект.</param>
    /// <returns>Истина - если существует.</returns>
    public bool ContainsTarget(Key obj)
    {
        foreach (SizedRecord a in frames.ToArray())
        {
            if (obj == a.RecordKind)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Добавляет элемент.
    /// </summary>
    /// <param name="item">Элемент.</param>
    public void Push(SizedRecord item)
    {
        this.frames.Push(item);
    }

    /// <summary>
    /// Возвращает объект находящийся на вершине коллекции.
    /// </summary>
    /// <returns>Требуемый объект.</returns>
    public SizedRecord Peek()
    {
        return (SizedRecord)frames.Peek();
    }

    /// <summary>
    /// Возвращает объект находящийся на вершине коллекции, удаляя его из коллекции.
    /// </summary>
    /// <returns>Требуемый объект.</returns>
    public SizedRecord Pop()
    {
        return (SizedRecord)frames.Pop();
    }
    #endregion // __Методы


    #region __Поля

    /// <summary>
    /// Стек записей.
    /// </summary>
    private System.Collections.Stack frames = new System.Collections.Stack();

    #endregion // __Поля
}


/// <summary>
/// Класс для хранения набора беззнаковых чисел.
/// </summary>
internal class UintBuffer
{
    /// <summary>
    /// Начальный размер.
    /// </summary>
    private const int InitialCapacity = 10;

    /// <summary>
    /// Количество элементов.
    /// </summary>
    private int count;

    /// <summary>
    /// Массив элементов.
    /// </summary>
    private uint[] items = new uint[InitialCapacity];
    

    /// <summary>
    /// Конструктор.
    /// </summary>
    public UintBuffer()
    {
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="capacity">Вместимость.</param>
    public UintBuffer(int capacity)
    {
        this.Capacity = capacity;
    }

    #region __Свойства

    #pragma warning disable 1591

    /// <summary>
    /// Индексатор.
    /// </summary>
    /// <param name="index">Индекс.</param>
    /// <returns>Требуемый объект.</returns>
    [System.Runtime.CompilerServices.IndexerName("ValueItem")]
    public uint this[int index]
    {
        get
        {
            if (index >= this.count)
            {
                throw new System.IndexOutOfRangeException();
            }

            return this.items[index];
        }
        set
        {
            if (index >= this.count)
            {
                throw new System.IndexOutOfRangeException();
            }

            this.items[index] = value;
        }
    }

    /// <summary>
    /// Вместимость.
    /// </summary>
    public int Capacity
    {
        get
        {
            return this.items.Length;
        }

        set
        {
            uint[] newHandle = new uint[value];
            if (value > this.items.Length || value > this.count)
            {
                System.Array.Copy(this.items, 0, newHandle, 0, this.count);
                this.items = newHandle;
                return;
            }

            if (value > 0)
            {
                System.Array.Copy(this.items, 0, newHandle, 0, value);
                this.items = newHandle;
                return;
            }

            this.items = new uint[InitialCapacity]; // Сбрасываем размерность массива
        }
    }

    /// <summary>
    /// Количество элементов.
    /// </summary>
    public int Count
    {
        get
        {
            return this.count;
        }
    }
    #pragma warning restore 1591

    #endregion // __Свойства


    #region __Методы

    /// <summary>
    /// Добавление элемента.
    /// </summary>
    /// <param name="item">Добавляемый элемент.</param>
    /// <returns>Позиция добавленного элемента.</returns>
    public int Add(uint item)
    {
        if (this.count == this.items.Length)
        {
            // Увеличиваем размер
            this.EnsureCapacity(this.count + 1);
        }

        this.items[this.count] = item;
        return this.count++;
    }

    /// <summary>
    /// Очистка списка.
    /// </summary>
    public void Clear()
    {
        System.Array.Clear(this.items, 0, this.count);
        this.count = 0;
    }

    /// <summary>
    /// Преобразование списка в массив.
    /// </summary>
    /// <returns>Массив.</returns>
    public uint[] ToArray()
    {
        uint[] newHandle = new uint[this.count];
        System.Array.Copy(this.items, 0, newHandle, 0, this.count);
        return newHandle;
    }

    /// <summary>
    /// Метод, регулирующий потенциальный размер массива.
    /// </summary>
    /// <param name="num">Требуемый размер.</param>
    private void EnsureCapacity(int num)
    {
        if (this.items.Length < num)
        {
            int num2 = (this.items.Length == 0) ? InitialCapacity : this.items.Length * 2;
            if (num2 < num)
            {
                // Потенциальный размер меньше требуемого
                num2 = num;
            }

            this.Capacity = num2;
        }
    }
    #endregion // __Методы
}
#pragma warning restore 1591
#pragma warning restore 1587
