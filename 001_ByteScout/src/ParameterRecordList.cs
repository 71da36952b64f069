/*
 * Typed wrapper over an ArrayList of ParameterRecord items, with indexed get and set, append,
 * insert and removal by position. Every call goes straight to the ArrayList, so a bad index throws
 * ArgumentOutOfRangeException.
 */
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class ParameterRecordList{private System.Collections.ArrayList items;

public ParameterRecordList(){items=new System.Collections.ArrayList();}

public ParameterRecordList(int capacity){items=new System.Collections.ArrayList(capacity);}

public ParameterRecord this[int index]{get{return(ParameterRecord)items[index];}
  set{items[index]= value; }}

public int Count{get{return(items.Count);}}

public void Add(ParameterRecord item){items.Add(item);}

     public void Insert(int index,ParameterRecord record){items.Insert(index, record);}

     public void RemoveAt(int index){items.RemoveAt(index);}

}
