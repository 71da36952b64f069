/*
 * Typed ArrayList wrapper for TextRecord items with indexed get and set, append, clear and a
 * Capacity passed straight to the ArrayList, which throws ArgumentOutOfRangeException if set below
 * Count.
 */
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class TextRecordList{private System.Collections.ArrayList items=new System.Collections.ArrayList();

 public TextRecord this[int index]{get{return(TextRecord)items[index];}set{items[index]= value; }}

 public int Capacity{get{return items.Capacity;}set{items.Capacity=value;}}

 public int Count{get{return(items.Count);}}

public void Add(TextRecord item){items.Add(item);}

 public void Clear(){items.Clear();}}
