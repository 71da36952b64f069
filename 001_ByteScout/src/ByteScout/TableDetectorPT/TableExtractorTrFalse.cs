using System.Drawing.Imaging;
using System;
using Bytescout.TableDetectorPT;

internal class SegmentTreeDemo
{
    public void RunDemo()
    {
        Segment1 s1 = new Segment1(20, 60),
                s2 = new Segment1(10, 50),
                s3 = new Segment1(40, 70);
        var t = new IntervalTree<Segment1, float>(new[] { s1, s2, s3 }, new Segment1Selector());
        t.Query(0);
        t.Query(10);
        t.Query(15);
        t.Query(20);
        t.Query(30);
        t.Query(40);
        t.Query(45);
        t.Query(50);
        t.Query(55);
        t.Query(60);
        t.Query(65);
        t.Query(70);
        t.Query(75);

        t.Query(new Segment1(15, 25));
    }
}

namespace Bytescout.TableDetectorPT
{
    /// <summary>
    /// sегмент
    /// </summary>
    [Serializable]
    internal class Segment1
    {
        private Segment1()
        {
        }

        public Segment1(int low, int hi)
        {
            if (low > hi)
                throw new ArgumentOutOfRangeException("low > hi");

            Low = low;
            High = hi;
        }

        /// <summary>
        /// Левая граница
        /// </summary>
        public float Low { get; private set; }

        /// <summary>
        /// Правая граница
        /// </summary>
        public float High { get; private set; }

        /// <summary>
        /// Отображение интервала в строковом виде
        /// </summary>
        /// <returns>Строковое представление</returns>
        public override string ToString()
        {
            return string.Format("[{0}; {1}] {2}", Low, High, MutableData);
        }

        /// <summary>
        /// Изменяемые данные
        /// </summary>
        public object MutableData { get; set; }
    }

    /// <summary>
    /// Селектор концов сегмента
    /// </summary>
    [Serializable]
    internal class Segment1Selector : IIntervalSelector<Segment1, float>
    {
        #region IIntervalSelector<Segment1,float> Members

        /// <summary>
        /// Получение нижней границы
        /// </summary>
        /// <param name="interval">Интервал</param>
        /// <returns>Нижняя граница интервала</returns>
        public float GetStart(Segment1 interval)
        {
            return interval.Low;
        }

        /// <summary>
        /// Получение верхней границы
        /// </summary>
        /// <param name="interval">Интервал</param>
        /// <returns>Верхняя граница интервала</returns>
        public float GetEnd(Segment1 interval)
        {
            return interval.High;
        }

        #endregion IIntervalSelector<Segment1,float> Members
    }
}
