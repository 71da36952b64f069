/*
 * Keeps Symbol2 items without repeats: items holds them in order and the indexes Hashtable maps
 * each one to its position, so the two must always change together.
 */
using System.Collections;
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;


class UniqueItemList2{protected System.Collections.ArrayList items=new System.Collections.ArrayList();

 protected System.Collections.Hashtable indexes=new System.Collections.Hashtable();

 public Symbol2 this[int index]{get{return(Symbol2)items[index];}}

 public int Count{get{return(items.Count);}}

 public int IndexOf(Symbol2 symbol){if(indexes.ContainsKey(symbol))return(int)indexes[symbol];else return-1;}

 /// <summary>
 /// Returns the existing position when an equal symbol is already held, otherwise appends it and
 /// returns the new last index.
 /// </summary>
 public virtual int AddUnique(Symbol2 symbol){int idx=IndexOf(symbol);

   if(idx!=-1)return idx;

   indexes.Add(symbol, items.Count);

   items.Add(symbol);

   return items.Count-1;}}
