/*
 * Typed ArrayList wrapper for ValueRecord2 items, with indexed get and set and append; the
 * capacity constructor only presizes the list, and a bad index throws ArgumentOutOfRangeException.
 */
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class ValueRecord2List{private System.Collections.ArrayList items;public ValueRecord2List(){items=new System.Collections.ArrayList();}

public ValueRecord2List(int capacity){items=new System.Collections.ArrayList(capacity);}

public ValueRecord2 this[int index]{get{return(ValueRecord2)items[index];}set{items[index]= value; }}

public int Count{get{return(items.Count);}}

public void Add(ValueRecord2 item){items.Add(item);}}
