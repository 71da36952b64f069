using System;


/// <summary>
/// Dynamic list of ushort values
/// </summary>
internal class UShortList
    {

    /// <summary>
    /// Creates a new instance of the dynamic ushort array
    /// </summary>
    public UShortList() { }





    /// <summary>
    /// Retrieve or define a ushort value at data[index] where index is a non-negative number, less than Count
    /// </summary>
    public ushort this[int index]
      {
      get
        {
        if (index<count)
          return items[index];

        throw new IndexOutOfRangeException();
        }
      set
        {
        if (index<count)
          items[index]=value;
        else
          throw new IndexOutOfRangeException();
        }
      }


    public virtual int IndexOf(ushort value)
      {
      return System.Array.IndexOf(items, value, 0, count);
      }

    /// <summary>
    /// Returns the actual number of items added
    /// </summary>
    public int Count
      {
      get{ return count; }
      }


    /// <summary>
    /// Returns the current count of the array cells allocated, or resets the size of the array which may free up some memory.
    /// </summary>
    public int Capacity
      {
      get{ return items.Length; }
      set
        {
        ushort [] newby=new ushort[value];

        if (value>items.Length || value>count)
          System.Array.Copy(items, 0, newby, 0, count);
        else
        if (value>0)
          System.Array.Copy(items, 0, newby, 0, value);
        else
          newby=new ushort[InitialSize];

        items=newby;
        }
      }



    /// <summary>
    /// Adds an item to array, returns its index
    /// </summary>
    public int Add(ushort item)
      {
      int fidx=count;
      if (fidx==items.Length)
        EnsureCapacity(count+1);

      items[count]=item;
      return count++;
      }


    /// <summary>
    /// Returns an array of items (not capacity!)
    /// </summary>
    public ushort[] ToArray()
      {
      ushort[] buffer = new ushort[count];
      System.Array.Copy(items, 0, buffer, 0, count);
      return buffer;
      }

    private void EnsureCapacity(int newsz)
      {
      const int k_min_size = InitialSize;

      if (items.Length >= newsz) return;

      int newcap = items.Length;
      newcap = (newcap!=0) ? (newcap* 2) : k_min_size;
      if (newcap < newsz) newcap = newsz;
      Capacity = newcap;
      }

    /// <summary>
    /// Item storage
    /// </summary>
    private ushort[] items = new ushort[InitialSize];

    private const int InitialSize = 10;
    private int count;
    }
