/*
 * Ordered list of Worksheet objects over an ArrayList, which it enumerates, searches with
 * Contains, edits by position and copies out as a typed array.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class WorksheetList:System.Collections.IEnumerable{private System.Collections.ArrayList items=new System.Collections.ArrayList();

/// <summary>
/// The enumerator is the ArrayList's, so changing the list while enumerating throws
/// InvalidOperationException.
/// </summary>
public System.Collections.IEnumerator GetEnumerator(){return(items.GetEnumerator());}

 public Worksheet this[int index]{get{return(Worksheet)items[index];}}

 public int Count{get{return(items.Count);}}

 public WorksheetList(){items=new System.Collections.ArrayList();}

 public WorksheetList(int capacity){items=new System.Collections.ArrayList(capacity);}

 /// <summary>
 /// The array's elements are copied into a new ArrayList, so later changes to the array do not
 /// reach the list.
 /// </summary>
 public WorksheetList(Worksheet[] worksheets){items=new System.Collections.ArrayList(worksheets);}

 public void Add(Worksheet item){items.Add(item);}

 public void Clear(){items.Clear();}

 public bool Contains(Worksheet worksheet){return(items.Contains(worksheet));}

 public void Insert(int index,Worksheet worksheet){items.Insert(index, worksheet);}

 public void RemoveAt(int index){items.RemoveAt(index);}

 public Worksheet[] ToArray(){return((Worksheet[])(items.ToArray(typeof(Worksheet))));}}
